using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// Builds the room from its walls. Wall i runs from point i to the next point (the last one
    /// back to the first): an object tagged "Wall" at its start point, turned so that its x runs
    /// along the wall, a box the ceiling's height. Its child, the back wall, is the same box
    /// tagged "BackWall": the wall as the 2D editor picks it, with the decor saved on the wall as
    /// children, their local x the distance from the wall's start. The floor and the ceiling span
    /// the walls. Each surface takes its finish as a RoomSurface.
    /// </summary>
    public class MeshCreator : MonoBehaviour
    {
        public static MeshCreator instance;

        public float ceilingHeight = 2.75f;
        public float wallThickness = 0.15f;
        public Material surfaceMaterial;
        /// <summary>
        /// The decor that can be placed; saved decor is found by its name.
        /// </summary>
        public List<GameObject> wallDecorPrefabs = new List<GameObject>();

        /// <summary>
        /// The room's walls, shared with the room definition being edited.
        /// </summary>
        public List<WallProperties> wallProperties { get; private set; } = new List<WallProperties>();
        /// <summary>
        /// The back walls, by wall index.
        /// </summary>
        public List<GameObject> walls { get; } = new List<GameObject>();
        private RoomSurface floor;
        private RoomSurface ceiling;
        private bool backWallColliders;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Builds the room; its walls are the ones edited from then on.
        /// </summary>
        public void LoadRoom(RoomDefinition room)
        {
            wallProperties = room.wallProperties;
            ceilingHeight = room.ceilingHeight;
            wallThickness = room.wallThickness;
            CreateRoom(true, true);
            ShowFinish(floor, room.floorMat, floor.assignedColor);
            ShowFinish(ceiling, room.ceilingMat, room.ceilingColor);
        }

        /// <summary>
        /// rebuild makes the walls anew, with their decor, as after a corner is added or removed;
        /// otherwise the walls there are moved to their points, as during a drag. placeCamera puts
        /// the room's camera in the middle of the room at eye height.
        /// </summary>
        public void CreateRoom(bool rebuild, bool placeCamera)
        {
            if (rebuild || floor == null)
            {
                foreach (GameObject wall in walls)
                {
                    Remove(wall.transform.parent.gameObject);
                }
                walls.Clear();
                for (int i = 0; i < wallProperties.Count; i++)
                {
                    GameObject wall = Surface("Wall " + i, "Wall", RoomSurface.surface.wall);
                    // The wall shows the finish saved in its divisions: the first one's tile, else its colour.
                    if (wallProperties[i].divisionMatIds.Count > 0)
                    {
                        ShowFinish(wall.GetComponent<RoomSurface>(), UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(wallProperties[i].divisionMatIds[0]), wallProperties[i].divisionColor[0]);
                    }
                    wall.AddComponent<MeshFilter>().sharedMesh = new Mesh();
                    GameObject backWall = new GameObject("BackWall");
                    backWall.tag = "BackWall";
                    backWall.transform.SetParent(wall.transform, false);
                    backWall.AddComponent<BoxCollider>();
                    backWall.AddComponent<MeshRenderer>().sharedMaterial = surfaceMaterial;
                    walls.Add(backWall);
                    for (int j = 0; j < wallProperties[i].wallDecorTypes.Count; j++)
                    {
                        GameObject decor = Instantiate(wallDecorPrefabs.Find(p => p.name == wallProperties[i].wallDecorTypes[j]), walls[i].transform);
                        decor.transform.localPosition = wallProperties[i].wallDecorLocalPos[j];
                    }
                }
                if (floor == null)
                {
                    floor = Surface("Floor", "Floor", RoomSurface.surface.floor).GetComponent<RoomSurface>();
                    ceiling = Surface("Ceiling", "Ceiling", RoomSurface.surface.ceiling).GetComponent<RoomSurface>();
                }
            }

            for (int i = 0; i < walls.Count; i++)
            {
                (Vector2 a, Vector2 b) = GetWallPoints(walls[i]);
                Vector2 dir = b - a;
                Transform wall = walls[i].transform.parent;
                wall.position = new Vector3(a.x, 0, a.y);
                wall.rotation = Quaternion.LookRotation(Vector3.Cross(new Vector3(dir.x, 0, dir.y), Vector3.up));
                Bounds box = new Bounds(new Vector3(dir.magnitude / 2, ceilingHeight / 2, 0), new Vector3(dir.magnitude, ceilingHeight, wallThickness));
                wall.GetComponent<MeshFilter>().sharedMesh.bounds = box;
                foreach (BoxCollider collider in new[] { wall.GetComponent<BoxCollider>(), walls[i].GetComponent<BoxCollider>() })
                {
                    collider.center = box.center;
                    collider.size = box.size;
                }
            }

            Bounds bounds = new Bounds(wallProperties.Count > 0 ? wallProperties[0].wallPoints : Vector3.zero, Vector3.zero);
            wallProperties.ForEach(w => bounds.Encapsulate(w.wallPoints));
            floor.transform.position = new Vector3(bounds.center.x, -0.05f, bounds.center.z);
            ceiling.transform.position = new Vector3(bounds.center.x, ceilingHeight + 0.05f, bounds.center.z);
            floor.GetComponent<BoxCollider>().size = ceiling.GetComponent<BoxCollider>().size = new Vector3(bounds.size.x, 0.1f, bounds.size.z);
            if (placeCamera)
            {
                RoomManager.Instance.mainCamera.transform.position = new Vector3(bounds.center.x, 1.6f, bounds.center.z);
            }
            BackWallColliders(backWallColliders);
        }

        /// <summary>
        /// On, the back walls take the clicks (those of the 2D editor, which looks down on the
        /// room) and the walls and the ceiling take none; off, the other way round.
        /// </summary>
        public void BackWallColliders(bool enable)
        {
            backWallColliders = enable;
            foreach (GameObject backWall in walls)
            {
                backWall.GetComponent<BoxCollider>().enabled = enable;
                backWall.transform.parent.GetComponent<BoxCollider>().enabled = !enable;
            }
            if (ceiling != null)
            {
                ceiling.GetComponent<BoxCollider>().enabled = !enable;
            }
        }

        /// <summary>
        /// The wall's start and end points on the floor (x, z).
        /// </summary>
        public (Vector2, Vector2) GetWallPoints(GameObject wall)
        {
            int i = walls.IndexOf(wall);
            Vector3 a = wallProperties[i].wallPoints;
            Vector3 b = wallProperties[(i + 1) % wallProperties.Count].wallPoints;
            return (new Vector2(a.x, a.z), new Vector2(b.x, b.z));
        }

        public void UpdateWallPointLocation(int id, Vector3 position)
        {
            wallProperties[id].wallPoints = new Vector3(position.x, 0, position.z);
        }

        /// <summary>
        /// Records the decor on the wall it is a child of, where it sits now, and saves the room.
        /// </summary>
        public void AddWallDecor(GameObject wallDecor)
        {
            WallProperties wall = wallProperties[walls.IndexOf(wallDecor.transform.parent.gameObject)];
            wall.wallDecorTypes.Add(DecorType(wallDecor));
            wall.wallDecorLocalPos.Add(wallDecor.transform.localPosition);
            RoomManager.Instance.SaveRoomConfig(false);
        }

        /// <summary>
        /// Forgets the decor's record: the one of its type where it sits.
        /// </summary>
        public void RemoveWallDecor(GameObject wallDecor)
        {
            WallProperties wall = wallProperties[walls.IndexOf(wallDecor.transform.parent.gameObject)];
            for (int i = 0; i < wall.wallDecorTypes.Count; i++)
            {
                if (wall.wallDecorTypes[i] == DecorType(wallDecor) && wall.wallDecorLocalPos[i] == wallDecor.transform.localPosition)
                {
                    wall.wallDecorTypes.RemoveAt(i);
                    wall.wallDecorLocalPos.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// The wall's division heights as shares of the ceiling height (they are kept in metres).
        /// </summary>
        public List<float> GetWallDivisions(Transform wall)
        {
            return wallProperties[walls.IndexOf(wall.gameObject)].division.Select(d => d / ceilingHeight).ToList();
        }

        /// <summary>
        /// Stores the divisions, given as shares of the ceiling height, and saves the room. The colour
        /// and material of each division are kept by position; a new one is white with no material (-1).
        /// </summary>
        public void SetWallDivision(List<float> divisions, Transform wall)
        {
            WallProperties properties = wallProperties[walls.IndexOf(wall.gameObject)];
            properties.division = divisions.Select(d => d * ceilingHeight).ToList();
            Fit(properties.divisionColor, divisions.Count, Color.white);
            Fit(properties.divisionMatIds, divisions.Count, -1);
            RoomManager.Instance.SaveRoomConfig(false);
        }

        /// <summary>
        /// Writes the finish chosen for the wall into each of its divisions: a tile's id, or -1
        /// with the paint's colour.
        /// </summary>
        public void SetWallFinish(RoomSurface wall, int materialId, Color colour)
        {
            WallProperties properties = wallProperties[walls.FindIndex(w => w.transform.parent == wall.transform)];
            for (int i = 0; i < properties.divisionMatIds.Count; i++)
            {
                properties.divisionMatIds[i] = materialId;
                properties.divisionColor[i] = colour;
            }
        }

        // The surface shows its tile's colour, or without a tile its own colour.
        private static void ShowFinish(RoomSurface surface, MaterialTileObject tile, Color colour)
        {
            surface.assignedMaterial = tile;
            surface.assignedColor = colour;
            surface.GetComponent<Renderer>().material.color = tile != null ? tile.color : colour;
        }

        private static void Fit<T>(List<T> list, int count, T added)
        {
            while (list.Count > count)
            {
                list.RemoveAt(list.Count - 1);
            }
            while (list.Count < count)
            {
                list.Add(added);
            }
        }

        private static string DecorType(GameObject wallDecor)
        {
            return wallDecor.name.Replace("(Clone)", "");
        }

        private GameObject Surface(string name, string tag, RoomSurface.surface type)
        {
            GameObject surface = new GameObject(name);
            surface.tag = tag;
            surface.transform.SetParent(transform, false);
            surface.AddComponent<BoxCollider>();
            surface.AddComponent<MeshRenderer>().sharedMaterial = surfaceMaterial;
            surface.AddComponent<RoomSurface>().assignedSurface = type;
            return surface;
        }

        // Out of the rays at once; gone at the end of the frame.
        private static void Remove(GameObject gameObject)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }
}
