using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// The 2D room editor: the room seen from above through its camera, a handle on each corner
    /// point, each wall's length, and the options of the wall, point or decor selected.
    /// </summary>
    public class UIRoomEditor : MonoBehaviour
    {
        public static UIRoomEditor instance;

        public Camera roomEditorCamera;
        public Canvas mainCanvas;
        public UIWallEditorFloating wallOptions;
        public UIDeleteWallDecor deleteWallDecorOption;
        public UIDeletePoint deletePointOption;
        /// <summary>
        /// Half the size of the area the room is edited in, in metres; also half the height the
        /// camera sees.
        /// </summary>
        public float dimensions = 5f;
        public GameObject wallPointPrefab;
        public GameObject wallDragPrefab;
        public GameObject wallScalePrefab;

        private List<UIFollowPoint> markers = new List<UIFollowPoint>();
        private List<TextMeshProUGUI> wallScales = new List<TextMeshProUGUI>();
        private WallDrag wallDrag;
        private int wallDragIndex;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Opens the room in the editor: the camera above its middle, the walls taking clicks, the
        /// handles and the lengths drawn, nothing selected.
        /// </summary>
        public void Init()
        {
            Bounds bounds = new Bounds(MeshCreator.instance.wallProperties[0].wallPoints, Vector3.zero);
            MeshCreator.instance.wallProperties.ForEach(w => bounds.Encapsulate(w.wallPoints));
            roomEditorCamera.transform.position = bounds.center + Vector3.up * 10;
            roomEditorCamera.orthographicSize = dimensions;
            MeshCreator.instance.BackWallColliders(true);
            HideWallOption();
            HideDeletePointOption();
            HideDeleteWallDecorOption();
            DestroyWallDragPoint();
            RemoveMarkers();
            CreateMarkers();
            ResetUI();
            StateManager.Instance.EnterStateTrigger(VSBState.RoomEdit2D);
        }

        /// <summary>
        /// Redraws the walls' lengths, in the units of the settings.
        /// </summary>
        public void ResetUI()
        {
            RemoveWallScales();
            CreateWallScales();
        }

        public void HideDeletePointOption()
        {
            deletePointOption.DeselectPoint();
        }

        public void HideDeleteWallDecorOption()
        {
            deleteWallDecorOption.SetPosition(new Vector3(-1000, -1000, 0), null);
        }

        public void HideWallOption()
        {
            wallOptions.DeselectWall();
        }

        /// <summary>
        /// A handle in the middle of the wall that moves it with its two points.
        /// </summary>
        public void CreateWallDragPoint(Transform wall)
        {
            DestroyWallDragPoint();
            wallDragIndex = MeshCreator.instance.walls.IndexOf(wall.gameObject);
            wallDrag = Instantiate(wallDragPrefab, transform).GetComponent<WallDrag>();
            LinkWallDrag();
            wallDrag.Init(roomEditorCamera, mainCanvas, dimensions, markers.Count);
        }

        public void DestroyWallDragPoint()
        {
            if (wallDrag != null)
            {
                Destroy(wallDrag.gameObject);
            }
            wallDrag = null;
        }

        public void CreateMarkers()
        {
            List<WallProperties> walls = MeshCreator.instance.wallProperties;
            for (int i = 0; i < walls.Count; i++)
            {
                UIFollowPoint marker = Instantiate(wallPointPrefab, transform).GetComponent<UIFollowPoint>();
                marker.name = "Point " + i;
                marker.id = i;
                marker.target = walls[i].wallPoints;
                marker.mainCam = roomEditorCamera;
                marker.myCanvas = mainCanvas;
                marker.dimensionValue = dimensions;
                marker.rt.position = roomEditorCamera.WorldToScreenPoint(marker.target);
                markers.Add(marker);
            }
            if (wallDrag != null)
            {
                LinkWallDrag();
            }
        }

        public void RemoveMarkers()
        {
            markers.ForEach(m => Destroy(m.gameObject));
            markers.Clear();
        }

        /// <summary>
        /// Each wall's length at its middle, in metres to the millimetre or in feet and inches.
        /// </summary>
        public void CreateWallScales()
        {
            foreach (GameObject wall in MeshCreator.instance.walls)
            {
                (Vector2 a, Vector2 b) = MeshCreator.instance.GetWallPoints(wall);
                float length = (b - a).magnitude;
                TextMeshProUGUI scale = Instantiate(wallScalePrefab, transform).GetComponent<TextMeshProUGUI>();
                scale.name = "Scale " + wallScales.Count;
                Vector2 middle = (a + b) / 2;
                scale.transform.position = roomEditorCamera.WorldToScreenPoint(new Vector3(middle.x, 0, middle.y));
                if (UISettingsManager.isMetric)
                {
                    scale.text = string.Format("{0}m", Mathf.Round(length * 1000) / 1000);
                }
                else
                {
                    Utils.MetreToFootAndInch(length, out int inches, out int feet);
                    scale.text = string.Format("{0}' {1}\"", feet, inches);
                }
                wallScales.Add(scale);
            }
        }

        public void RemoveWallScales()
        {
            wallScales.ForEach(s => Destroy(s.gameObject));
            wallScales.Clear();
        }

        // The handle moves the wall's start and end points.
        private void LinkWallDrag()
        {
            wallDrag.SetLinkedWallPoints(new List<UIFollowPoint> { markers[wallDragIndex], markers[(wallDragIndex + 1) % markers.Count] });
        }
    }
}
