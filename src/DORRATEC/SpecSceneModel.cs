/*
 * Serializable data shapes for a saved spec: a room definition turned into plain copies of its
 * walls and materials, plus the spec's room template, drawing instances and screenshots.
 * RoomDefinitionJson's second constructor copies a live RoomDefinition field by field and turns
 * each WallProperties into a WallPropertiesJson with freshly copied lists. Later edits to those
 * source lists therefore do not reach the snapshot. SpecSceneModel's constructor gives a new spec
 * an id, an empty room template, a default room definition and empty drawing and screenshot
 * arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace DORRATEC
{
    [System.Serializable]
    public class RoomDefinitionJson
    {
        public string roomName;
        public WallPropertiesJson[] wallProperties;
        public string roomId;
        /// <summary>
        /// ceilingMat holds a Color, not an id; the material id is kept separately in ceilingMatId.
        /// </summary>
        public Color ceilingMat;
        public int ceilingMatId;
        public int floorMatId;
        public float wallThickness;
        public float ceilingHeight;
        public float snappingValue;

        /// <summary>
        /// Defaults for a fresh room: empty name, id and wall array, ceilingMatId -1, floorMatId 0,
        /// wallThickness 0.15, ceilingHeight 2.75 and snappingValue 0.1.
        /// </summary>
        public RoomDefinitionJson()
        {
            roomName = "";
            wallProperties = new WallPropertiesJson[0];
            roomId = "";
            ceilingMat = new Color();
            ceilingMatId = -1;
            floorMatId = 0;
            wallThickness = 0.15f;
            ceilingHeight = 2.75f;
            snappingValue = 0.1f;
        }

        /// <summary>
        /// The source's ceilingColor is stored here under ceilingMat; every other field keeps its
        /// own name.
        /// </summary>
        public RoomDefinitionJson(RoomDefinition roomDefinition)
        {
            roomName = roomDefinition.roomName;
            List<WallPropertiesJson> wallProp = new List<WallPropertiesJson>();
            // Walls are copied in the source's order, so entry i here matches wall i of the
            // RoomDefinition.
            foreach (WallProperties wp in roomDefinition.wallProperties)
            {
                wallProp.Add(new WallPropertiesJson(wp)); 
            }
            wallProperties = wallProp.ToArray();
            roomId = roomDefinition.roomId;
            ceilingMat = roomDefinition.ceilingColor;
            ceilingMatId = roomDefinition.ceilingMatId;
            floorMatId = roomDefinition.floorMatId;
            wallThickness = roomDefinition.wallThickness;
            ceilingHeight = roomDefinition.ceilingHeight;
            snappingValue = roomDefinition.snappingValue;
        }
    }

    [System.Serializable]
    public class WallPropertiesJson
    {
        [SerializeField]
        public Vector3 wallPoints;
        [SerializeField]
        public List<float> division;
        [SerializeField]
        public List<Color> divisionColor;
        [SerializeField]
        public List<int> divisionMatIds;
        [SerializeField]
        public List<string> wallDecorTypes;
        [SerializeField]
        public List<UnityEngine.Vector3> wallDecorLocalPos;

        /// <summary>
        /// Each new List copies the elements of the source collection, so adding or removing
        /// entries on the WallProperties afterwards leaves this object's lists as they were at
        /// construction.
        /// </summary>
        public WallPropertiesJson(WallProperties wallProperties)
        {
            this.wallPoints = wallProperties.wallPoints;
            division = new List<float>(wallProperties.division);
            divisionColor = new List<Color>(wallProperties.divisionColor);
            divisionMatIds = new List<int>(wallProperties.divisionMatIds);
            wallDecorTypes = new List<string>(wallProperties.wallDecorTypes);
            wallDecorLocalPos = new List<Vector3>(wallProperties.wallDecorLocalPos);
        }
    }

    [System.Serializable]
    public class SpecSceneModel
    {
        public string specId;
        public RoomModel roomTemplate;
        public RoomDefinitionJson currentRoomDefinition;
        public DrawingInstanceModel[] drawingsInstances;
        public ScreenShot[] screenShots;

        /// <summary>
        /// The arrays start empty rather than null, so code can loop over them on a new spec
        /// without a null check.
        /// </summary>
        public SpecSceneModel(string id)
        {
            specId = id;
            roomTemplate = new RoomModel();
            currentRoomDefinition = new RoomDefinitionJson();
            drawingsInstances = new DrawingInstanceModel[0];
            screenShots = new ScreenShot[0];
        }

        [System.Serializable]
        public class RoomModel
        {
            public string roomTitle;
            public string currentRoomId = "";
            public RoomDefinitionJson[] roomDefinition;
            public int lastRoomId;
            public RoomSurfaceMaterial[] roomSurfacesMaterials;
        }

        [System.Serializable]
        public class RoomSurfaceMaterial
        {
            public string roomSurfaceName;
            public WallElementMaterial material;
        }

        [System.Serializable]
        public class WallElementMaterial
        {
            public Color coloredMaterial;
            public string texturedMaterial;
        }

        [System.Serializable]
        public class DrawingInstanceModel
        {
            public string drawingId;
            public string drawingInstanceId;
            public Vector3 drawingPosition;
            public Vector3 drawingRotation;
            public OffsetHeight mainProductOffsetHeight;
            public OffsetHeight.HeightName mainProductOffsetHeightName;

            public bool isOfflineDrawing;
            public string offlineProductName;
        }

        [System.Serializable]
        public class ScreenShot
        {
            public string screenShotId;
            public string screenShotName;
        }
    }
}
