/*
 * Tags an object as a wall, floor or ceiling surface, holds its tiling, material and colour
 * settings, and hides or shows it by switching layers. Awake records the object's starting layer
 * and ensures it has a GlowObjectCmd component. Show then moves this object and the hierarchies
 * under childObjects either onto Layer.TransferMesh or back to their own layers. IsVisible reads
 * that layer back, so Awake must run before Show(true) for the restore to use the recorded value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC
{
    //============================================================================================================//
    [System.Serializable]
    public class RoomSurface : MonoBehaviour
    {
        //========================================================================================================//
        [System.Serializable]
        public enum surface
        {
            wall,floor,ceiling
        }

        //========================================================================================================//
        public surface assignedSurface;

        public Vector2 tilingScale;
        public MaterialTileObject assignedMaterial;

        public Color assignedColor = Color.white;

        public List<Transform> childObjects = new List<Transform>();

        private Layer originalLayer;

        //========================================================================================================//
        void Awake()
        {
            // Captured before any Show call changes the layer, so it holds the layer the object
            // had when it loaded.
            originalLayer = (Layer)this.gameObject.layer;

            this.gameObject.GetOrAddComponent<GlowObjectCmd>();
            // Runs on every Awake, so any tiling value set in the Inspector is replaced with 1x1.
            tilingScale = new Vector2(1, 1);
        }

        //========================================================================================================//
        public void Show(bool show)
        {
            // Hiding keeps the object active and only moves it to Layer.TransferMesh, which is why
            // IsVisible can read the state from the layer alone.
            this.gameObject.layer = show ? (int)originalLayer : (int)Layer.TransferMesh;

            foreach (Transform childObj in childObjects)
            {
                // GetComponentsInChildren also returns childObj's own Transform, so each listed
                // object is switched along with its descendants.
                foreach (Transform childObject in childObj.GetComponentsInChildren<Transform>())
                {
                    if (show)
                    {
                        // Nested surfaces go back to the layer they recorded in their own Awake,
                        // not to this surface's layer.
                        RoomSurface childSurface = childObject.GetComponent<RoomSurface>();

                        //if cannot find, means this is something not part of construction, must be furniture, return to default layer
                        if (childSurface != null)
                        {
                            childObject.gameObject.layer = (int)childSurface.originalLayer;                        
                        }
                        else
                        {
                            childObject.gameObject.layer = (int)Layer.Default ;
                        }
                    }
                    else
                    {
                        childObject.gameObject.layer = (int)Layer.TransferMesh;  
                    }             
                }
            }            
        }

        public bool IsVisible()
        {
            // Visibility depends only on the layer, so an object put on TransferMesh by any other
            // code also reports as hidden.
            return !(this.gameObject.layer == (int)Layer.TransferMesh);
        }
        
        public string SurfaceTypeToString()
        {
            // An enum value with no matching case skips the switch and returns this empty string.
            string typeStr = "";
            switch (assignedSurface)
            {
                case surface.wall:
                    typeStr = "Wall";
                    break;
			    case surface.floor:
                    typeStr = "Floor";
                    break;
			    case surface.ceiling:
                    typeStr = "Ceiling";
                    break;						
            }

            return typeStr;
        }
    }

}
