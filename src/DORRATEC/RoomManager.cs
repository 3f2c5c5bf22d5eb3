using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DORRATEC.NetworkService;
using UnityEngine;
using UnityEngine.EventSystems;
using VSBCommon.Remote.Types;

namespace DORRATEC
{
    /// <summary>
    /// The room of the open spec: its room templates and those of its project, the room being
    /// edited, and the finishes of its surfaces. Changes to the templates are saved to the
    /// spec's (or the project's) room config.
    /// </summary>
    public class RoomManager : MonoBehaviour
    {
        public static RoomManager Instance;

        public Camera mainCamera;
        public List<RoomDefinition> specRoomDefinitions = new List<RoomDefinition>();
        public List<RoomDefinition> projectRoomDefinitions = new List<RoomDefinition>();
        /// <summary>
        /// The room being edited: a copy of currentRoomTemplate, the template it was loaded from.
        /// </summary>
        public RoomDefinition currentRoomDefinition;
        public RoomDefinition currentRoomTemplate;

        private void Awake()
        {
            Instance = this;
        }

        private void OnEnable()
        {
            UITabsMaterialManager.OnMaterialTileSelected += ApplyMaterialTile;
            UITabsMaterialManager.OnPaintTileSelected += ApplyPaint;
        }

        private void OnDisable()
        {
            UITabsMaterialManager.OnMaterialTileSelected -= ApplyMaterialTile;
            UITabsMaterialManager.OnPaintTileSelected -= ApplyPaint;
        }

        /// <summary>
        /// In the 3D room a click on a wall, the floor or the ceiling opens the finishes for it,
        /// unless the click is for a drawing being placed.
        /// </summary>
        private void Update()
        {
            RaycastHit hit;
            if (StateManager.Instance.isCurrentState(VSBState.RoomEdit3D) && Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject(-1)
                && !DrawingPlacer.Instance.IsHoldingDrawing()
                && Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit) && hit.transform.GetComponent<RoomSurface>() != null)
            {
                UITabsMaterialManager materials = UIManager.Instance.uiTabsMaterialManager;
                materials.currentSurface = hit.transform.GetComponent<RoomSurface>();
                materials.gameObject.SetActive(true);
                materials.ShowHighlightedTile();
            }
        }

        /// <summary>
        /// Takes the templates of the spec and of its project and builds the spec's room: the one
        /// saved, else its current template, else the first template of the spec or the project,
        /// else the first of the floor plans that ship with the program.
        /// </summary>
        public void LoadRoomDefinitions(SpecSceneModel spec, ProjectSceneModel project)
        {
            specRoomDefinitions = (spec.roomTemplate?.roomDefinition ?? new RoomDefinitionJson[0]).Select(ToRoomDefinition).ToList();
            projectRoomDefinitions = (project?.roomDefinition ?? new RoomDefinitionJson[0]).Select(ToRoomDefinition).ToList();
            RoomDefinitionJson room = spec.currentRoomDefinition?.wallProperties.Length > 0 ? spec.currentRoomDefinition
                : spec.roomTemplate?.roomDefinition?.FirstOrDefault(r => r.roomId == spec.roomTemplate.currentRoomId) ?? spec.roomTemplate?.roomDefinition?.FirstOrDefault()
                ?? project?.roomDefinition?.FirstOrDefault() ?? UICreateMySpace.LoadFloorPlans().vsbConfigs[0].config.roomTemplate.roomDefinition[0];
            SetCurrentRoomTemplate(ToRoomDefinition(room));
            UIManager.Instance.uIRoomTemplatesManager.PopulateContainerWithRoomTemplates();
        }

        /// <summary>
        /// Builds a copy of the room, which becomes the room edited.
        /// </summary>
        public void SetCurrentRoomTemplate(RoomDefinition roomDefinition)
        {
            currentRoomTemplate = roomDefinition;
            currentRoomDefinition = ToRoomDefinition(new RoomDefinitionJson(roomDefinition));
            MeshCreator.instance.LoadRoom(currentRoomDefinition);
        }

        /// <summary>
        /// Keeps the room as it is now as a new template of the spec, named "Room" and its new id;
        /// the room is now that template.
        /// </summary>
        public async void CreateNewRoomDefinition()
        {
            SpecSceneModel.RoomModel model = SpecBuilder.Instance.sceneModel.roomTemplate;
            // The spec's templates and the project's share the ids, as a card is deleted by its id.
            model.lastRoomId = System.Math.Max(model.lastRoomId, ProjectConfigManager.Instance.projectConfig?.lastRoomId ?? 0) + 1;
            currentRoomDefinition.roomId = model.lastRoomId.ToString();
            currentRoomDefinition.roomName = "Room " + currentRoomDefinition.roomId;
            currentRoomTemplate = ToRoomDefinition(new RoomDefinitionJson(currentRoomDefinition));
            specRoomDefinitions.Add(currentRoomTemplate);
            UIManager.Instance.uIRoomTemplatesManager.PopulateContainerWithRoomTemplates();
            await SaveRoomConfig(false);
        }

        /// <summary>
        /// Deletes the spec's template of that id, or else the project's. The room stays.
        /// </summary>
        public async void DeleteRoomDefinition(string roomId)
        {
            bool fromProject = specRoomDefinitions.RemoveAll(r => r.roomId == roomId) == 0;
            if (fromProject && projectRoomDefinitions.RemoveAll(r => r.roomId == roomId) == 0)
            {
                return;
            }
            UIManager.Instance.uIRoomTemplatesManager.PopulateContainerWithRoomTemplates();
            await SaveRoomConfig(fromProject);
        }

        /// <summary>
        /// A copy of the room with a thumbnail. The thumbnail is the room's render, which this build
        /// does not draw: a blank image named after the room.
        /// </summary>
        public Task<RoomDefinition> GetRoomDefinitionWithThumbnail(RoomDefinition roomDefinition)
        {
            Sprite thumbnail = Sprite.Create(new Texture2D(128, 128), new Rect(0, 0, 128, 128), new Vector2(0.5f, 0.5f));
            thumbnail.name = roomDefinition.roomName;
            return Task.FromResult(new RoomDefinition(roomDefinition, thumbnail));
        }

        /// <summary>
        /// Writes the spec's templates, its room and the drawings placed in it into the spec's room
        /// config, and the project's templates into the project's when asked, and saves them.
        /// </summary>
        public async Task SaveRoomConfig(bool project)
        {
            SpecSceneModel spec = SpecBuilder.Instance.sceneModel;
            spec.roomTemplate.roomDefinition = specRoomDefinitions.Select(r => new RoomDefinitionJson(r)).ToArray();
            spec.roomTemplate.currentRoomId = currentRoomDefinition.roomId;
            spec.currentRoomDefinition = new RoomDefinitionJson(currentRoomDefinition);
            List<DrawingObject> placed = SpecSceneManager.Instance.drawingsInScene;
            // An offline product (no drawing id) is saved by its prefab's name, the drawing's object's.
            spec.drawingsInstances = placed.Select((d, i) => new SpecSceneModel.DrawingInstanceModel
            {
                drawingId = d.drawing.id,
                drawingInstanceId = d.drawing.id + "-" + placed.Take(i + 1).Count(p => p.drawing.id == d.drawing.id),
                drawingPosition = d.transform.position,
                drawingRotation = d.transform.eulerAngles,
                mainProductOffsetHeight = d.mainProduct?.GetCurrentOffsetHeight(),
                mainProductOffsetHeightName = d.mainProduct?.GetCurrentOffsetHeight()?.heightName ?? OffsetHeight.HeightName.None,
                isOfflineDrawing = d.drawing.id == "",
                offlineProductName = d.drawing.id == "" ? d.name : ""
            }).ToArray();
            await RemoteDataService.Instance.SaveSpecVSBConfigAsync(SpecBuilder.Instance.currentSpec.id.ToString(), spec);
            if (project)
            {
                ProjectConfigManager.Instance.projectConfig.roomDefinition = projectRoomDefinitions.Select(r => new RoomDefinitionJson(r)).ToArray();
                await ProjectConfigManager.Instance.SaveProjectConfig();
            }
        }

        /// <summary>
        /// The room of a saved config, with the finishes its ids name.
        /// </summary>
        public static RoomDefinition ToRoomDefinition(RoomDefinitionJson json)
        {
            UITabsMaterialManager materials = UIManager.Instance.uiTabsMaterialManager;
            return new RoomDefinition(json.roomName, json.wallProperties.Select(w => new WallProperties(w)).ToList(), json.roomId, json.ceilingMat,
                materials.GetMaterialTile(json.ceilingMatId), json.ceilingMatId, materials.GetMaterialTile(json.floorMatId), json.floorMatId,
                json.wallThickness, json.ceilingHeight, json.snappingValue);
        }

        private void ApplyMaterialTile(MaterialTileObject tile)
        {
            RoomSurface surface = UIManager.Instance.uiTabsMaterialManager.currentSurface;
            surface.assignedMaterial = tile;
            surface.GetComponent<Renderer>().material.color = tile.color;
            if (surface.assignedSurface == RoomSurface.surface.floor)
            {
                currentRoomDefinition.floorMat = tile;
                currentRoomDefinition.floorMatId = tile.materialId;
            }
            else if (surface.assignedSurface == RoomSurface.surface.ceiling)
            {
                currentRoomDefinition.ceilingMat = tile;
                currentRoomDefinition.ceilingMatId = tile.materialId;
            }
            else
            {
                MeshCreator.instance.SetWallFinish(surface, tile.materialId, surface.assignedColor);
            }
            SaveRoomConfig(false);
        }

        private void ApplyPaint(Color colour)
        {
            RoomSurface surface = UIManager.Instance.uiTabsMaterialManager.currentSurface;
            surface.assignedMaterial = null;
            surface.assignedColor = colour;
            surface.GetComponent<Renderer>().material.color = colour;
            if (surface.assignedSurface == RoomSurface.surface.ceiling)
            {
                currentRoomDefinition.ceilingMat = null;
                currentRoomDefinition.ceilingMatId = -1;
                currentRoomDefinition.ceilingColor = colour;
            }
            else if (surface.assignedSurface == RoomSurface.surface.wall)
            {
                MeshCreator.instance.SetWallFinish(surface, -1, colour);
            }
            SaveRoomConfig(false);
        }
    }
}
