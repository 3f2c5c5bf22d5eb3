/*
 * Places a drawing at a requested point, then adjusts it to the surface under the pointer. Height
 * comes from the main product's mount offset, and a wall hit turns the drawing to face out of the
 * wall. The position is then clamped so the product's collider bounds stay within the renderer
 * bounds of the hit wall or product. The working position lives in the pos field: each placement
 * resets it and the helpers rewrite it in turn. So ApplyMountRules must run before
 * KeepPositionInsideWorld, and the drawing takes pos only at the end.
 */
using UnityEngine;

namespace DORRATEC
{
    public class WorldPlacementRulesEngine : MonoBehaviour
    {
        /// <summary>
        /// This is overwritten with the hit element's renderer bounds at each clamp, so it holds
        /// the last surface clamped against.
        /// </summary>
        public Bounds worldElementBounds;

        private Vector3 pos = Vector3.zero;

        public void PlaceDrawingInWorld(DrawingObject drawing, Vector3 newPos, RayHitMetadata rayHitMetadata = null)
        {
            pos = newPos;
            
            // Without metadata the placement goes ahead with no clamping. Metadata that is not a
            // world hit leaves the drawing where it was, though pos is still updated.
            if (rayHitMetadata == null || (rayHitMetadata != null && rayHitMetadata.isWorldHit))
            {
                // This is set before the main-product check, so a drawing without a main product
                // still moves to newPos, unadjusted.
                drawing.transform.position = newPos;

                if (drawing.mainProduct == null)
                {
                    Debug.LogWarning("The drawing " + drawing.gameObject.name + " with id " + drawing.drawing.id + " has no main product");
                    return;
                }
                
                ProductObject product = drawing.mainProduct;

                // With metadata, x and z are replaced by the hit point; y is replaced in every
                // case.
                ApplyMountRules(product, rayHitMetadata);

                if(rayHitMetadata != null && rayHitMetadata.worldTag == "Wall")
                {
                    Vector3 wallForward = rayHitMetadata.worldElementHit.transform.forward;
                    // The hit normal points out of the wall, so the drawing faces away from it.
                    drawing.transform.forward = rayHitMetadata.worldHitInfo.normal;
                }

                KeepPositionInsideWorld(drawing, rayHitMetadata);

                drawing.transform.position = pos;
            }
        }
        
        private void ApplyMountRules(ProductObject product, RayHitMetadata rayHitMetadata)
        {
            if (rayHitMetadata != null)
            {
                pos.x = rayHitMetadata.worldHitPosition.x;
                pos.z = rayHitMetadata.worldHitPosition.z;
            }

            // The product's offset height is in inches, so 36 gives 0.9144 m. No later step clamps
            // this y.
            pos.y = Utils.InchToMetre(product.GetCurrentOffsetHeightValue());
        }

        private void KeepPositionInsideWorld(DrawingObject drawing, RayHitMetadata rayHitMetadata)
        {
            if(rayHitMetadata == null)
            {
                // Without metadata there is no surface to clamp against.
                return;
            }

            var cols = drawing.mainProduct.colliders;

            Bounds productColliderBounds = default;

            // Starting from the first collider's bounds matters. A default Bounds sits at the
            // origin with zero size, and encapsulating into it would stretch the union to include
            // the origin.
            if(cols != null && cols.Length > 0)
            {
                productColliderBounds = cols[0].bounds;
            }
            else
            {
                Debug.LogWarning("No box colliders on main product!");

                return;
            }
    
            // Every collider is combined into one world-space box whose extents are the product's
            // half-size on each axis.
            for(int i = 1; i < cols.Length; i++)
            {
                productColliderBounds.Encapsulate(cols[i].bounds);
            }

            // Only the "Wall" and "Product" tags clamp. Any other tag leaves pos as
            // ApplyMountRules set it.
            if(rayHitMetadata.worldTag == "Wall")
            {
                KeepPositionInsideWorldOnWallDrag(productColliderBounds, rayHitMetadata);
            }
            else if (rayHitMetadata.worldTag == "Product")
            {
                KeepPositionInsideWorldOnFloorDrag(productColliderBounds, rayHitMetadata);
            }
        }

        private void KeepPositionInsideWorldOnWallDrag(Bounds bounds, RayHitMetadata rayHitMetadata)
        {
            // The hit object needs a MeshRenderer, since its bounds are read directly.
            worldElementBounds = rayHitMetadata.worldElementHit.GetComponent<MeshRenderer>().bounds;

            bool front, left, rear, right;

            // A side is chosen only when the normal lies within about 8 degrees of an axis (dot
            // above 0.99). A slanted normal matches no side and leaves pos unclamped. Front means
            // a normal toward -z, left toward +x, rear toward +z and right toward -x.
            front = Vector3.Dot(Vector3.back, rayHitMetadata.worldHitInfo.normal) > 0.99f;
            left = Vector3.Dot(Vector3.right, rayHitMetadata.worldHitInfo.normal) > 0.99f;
            rear = Vector3.Dot(Vector3.forward, rayHitMetadata.worldHitInfo.normal) > 0.99f;
            right = Vector3.Dot(Vector3.left, rayHitMetadata.worldHitInfo.normal) > 0.99f;

            if (front)
            {
                // Front and rear walls run along x, so only x is clamped. With the wall spanning
                // -2 to 2 and a product half-width of 0.5, pos.x 1.8 becomes 2 - 0.5 = 1.5.
                if (pos.x - bounds.extents.x < worldElementBounds.center.x - worldElementBounds.extents.x)
                {
                    pos.x = worldElementBounds.center.x - worldElementBounds.extents.x + bounds.extents.x;
                }
                else if (pos.x + bounds.extents.x > worldElementBounds.center.x + worldElementBounds.extents.x)
                {
                    pos.x = worldElementBounds.center.x + worldElementBounds.extents.x - bounds.extents.x;
                }
            }
            else if (left)
            {
                // Left and right walls run along z, so x takes the hit point and z is clamped to
                // the wall's extent.
                pos.x = rayHitMetadata.worldHitPosition.x;

                if (pos.z + bounds.extents.z > worldElementBounds.center.z + worldElementBounds.extents.z)
                {
                    pos.z = worldElementBounds.center.z + worldElementBounds.extents.z - bounds.extents.z;
                }
                else if (pos.z - bounds.extents.z < worldElementBounds.center.z - worldElementBounds.extents.z)
                {
                    pos.z = worldElementBounds.center.z - worldElementBounds.extents.z + bounds.extents.z;
                }
            }
            else if (rear)
            {
                if (pos.x - bounds.extents.x < worldElementBounds.center.x - worldElementBounds.extents.x)
                {
                    pos.x = worldElementBounds.center.x - worldElementBounds.extents.x + bounds.extents.x;
                }
                else if (pos.x + bounds.extents.x > worldElementBounds.center.x + worldElementBounds.extents.x)
                {
                    pos.x = worldElementBounds.center.x + worldElementBounds.extents.x - bounds.extents.x;
                }
            }
            else if (right)
            {
                pos.x = rayHitMetadata.worldHitPosition.x;
                if (pos.z + bounds.extents.z > worldElementBounds.center.z + worldElementBounds.extents.z)
                {
                    pos.z = worldElementBounds.center.z + worldElementBounds.extents.z - bounds.extents.z;
                }
                else if (pos.z - bounds.extents.z < worldElementBounds.center.z - worldElementBounds.extents.z)
                {
                    pos.z = worldElementBounds.center.z - worldElementBounds.extents.z + bounds.extents.z;
                }
            }
        }

        private void KeepPositionInsideWorldOnFloorDrag(Bounds bounds, RayHitMetadata rayHitMetadata)
        {
            // A floor drag clamps both x and z so the whole box stays over the hit element's
            // renderer bounds. The z test checks the far edge first, the reverse of the x test,
            // which matters only when the product is larger than the element and both tests could
            // pass.
            worldElementBounds = rayHitMetadata.worldElementHit.GetComponent<MeshRenderer>().bounds;

            // barriers on x direction
            if (pos.x - bounds.extents.x < worldElementBounds.center.x - worldElementBounds.extents.x)
            {
                pos.x = worldElementBounds.center.x - worldElementBounds.extents.x + bounds.extents.x;
            }
            else if (pos.x + bounds.extents.x > worldElementBounds.center.x + worldElementBounds.extents.x)
            {
                pos.x = worldElementBounds.center.x + worldElementBounds.extents.x - bounds.extents.x;
            }

            // barriers on z direction
            if (pos.z + bounds.extents.z > worldElementBounds.center.z + worldElementBounds.extents.z)
            {
                pos.z = worldElementBounds.center.z + worldElementBounds.extents.z - bounds.extents.z;
            }
            else if (pos.z - bounds.extents.z < worldElementBounds.center.z - worldElementBounds.extents.z)
            {
                pos.z = worldElementBounds.center.z - worldElementBounds.extents.z + bounds.extents.z;
            }
        }

    }


}
