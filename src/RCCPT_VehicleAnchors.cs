/*
 * Computes world-space focus points for a bound vehicle. Bind finds an optional override component
 * and computes bounds over the active MeshRenderers, from which the largest extent and floor
 * height follow; RecomputeBounds refreshes them later. Focus returns an authored override
 * transform when one exists for the kind, otherwise a point from wheel models, the active spoiler,
 * or fixed fractions of the bounds along the vehicle's forward axis. The camera director uses
 * BoundsExtent for distance, FloorY for its floor clamp and Focus as the look target.
 */
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Resolves per-vehicle world-space focus points from what is already on
    /// the prefab. Bounds are derived from every active MeshRenderer under the
    /// vehicle.
    /// </summary>
    public class RCCPT_VehicleAnchors
    {
        private RCCP_CarController vehicle;
        private RCCPT_CameraAnchorOverride overrides;
        private Bounds worldBounds;
        /// <summary>
        /// 3 until the first RecomputeBounds; afterwards never below 1.
        /// </summary>
        private float maxExtent = 3f;

        /// <summary>Characteristic size in metres for distance scaling.</summary>
        public float BoundsExtent { get { return maxExtent; } }
        public float FloorY { get { return worldBounds.min.y; } }
        /// <summary>Bounds size along the car's forward axis, so a car facing world X still measures its length.</summary>
        private float Length { get { return Vector3.Scale(worldBounds.size, vehicle.transform.forward).magnitude; } }

        public void Bind(RCCP_CarController target)
        {
            vehicle = target;
            // Looked up once per Bind, including inactive children; an override added later is not
            // seen until the next Bind.
            overrides = vehicle != null ? vehicle.GetComponentInChildren<RCCPT_CameraAnchorOverride>(true) : null;
            RecomputeBounds();
        }

        public void RecomputeBounds()
        {
            if (vehicle == null) return;
            // Only MeshRenderer components on active objects count, so hidden parts do not enlarge
            // the bounds.
            MeshRenderer[] renderers = vehicle.GetComponentsInChildren<MeshRenderer>(false);
            bool seeded = false;
            for (int i = 0; i < renderers.Length; i++)
            {
                MeshRenderer r = renderers[i];
                if (r == null) continue;
                // The first renderer seeds the bounds so the default zero-sized box at the origin
                // is never encapsulated.
                if (!seeded)
                {
                    worldBounds = r.bounds;
                    seeded = true;
                }
                else
                {
                    worldBounds.Encapsulate(r.bounds);
                }
            }
            if (!seeded)
            {
                // No renderer found: fall back to a 4 m box around the pivot.
                worldBounds = new Bounds(vehicle.transform.position, Vector3.one * 4f);
            }
            // Largest axis, floored at 1 m: bounds of 4.5 × 1.4 × 2 give 4.5, while a 0.5 m object
            // gives 1.
            maxExtent = Mathf.Max(worldBounds.size.x, Mathf.Max(worldBounds.size.y, worldBounds.size.z));
            maxExtent = Mathf.Max(1f, maxExtent);
        }

        /// <summary>Focus point for a shot kind.</summary>
        public Vector3 Focus(RCCPT_ShotKind kind)
        {
            // Unbound anchors return the world origin.
            if (vehicle == null) return Vector3.zero;
            if (overrides != null)
            {
                Transform authored = overrides.GetOverride(kind);
                if (authored != null) return authored.position;
            }

            Vector3 center = worldBounds.center;
            Vector3 forward = vehicle.transform.forward;

            switch (kind)
            {
                case RCCPT_ShotKind.Front:
                    // For a 4.5 m long car the front focus lies 1.71 m ahead of the bounds centre.
                    return center + forward * (Length * 0.38f);
                case RCCPT_ShotKind.Rear:
                    return center - forward * (Length * 0.38f);
                case RCCPT_ShotKind.FrontWheel:
                    return WheelFocus(true);
                case RCCPT_ShotKind.RearWheel:
                    return WheelFocus(false);
                case RCCPT_ShotKind.Spoiler:
                    return SpoilerFocus();
                case RCCPT_ShotKind.Underglow:
                    // Centre of the footprint, 15 cm above the lowest bounds point.
                    return new Vector3(center.x, FloorY + 0.15f, center.z);
                case RCCPT_ShotKind.Hood:
                    // 25% of the length forward and 20% of the height up from the centre.
                    return center + forward * (Length * 0.25f) + Vector3.up * (worldBounds.size.y * 0.2f);
                case RCCPT_ShotKind.Overview:
                default:
                    return center;
            }
        }

        // Uses the axle's left (else right) wheel model; when neither is
        // assigned the focus falls back to a spot derived from the bounds.
        private Vector3 WheelFocus(bool front)
        {
            // The left wheel model is tried first, then the right; without either the point comes
            // from the bounds.
            RCCP_Axle axle = front ? vehicle.FrontAxle : vehicle.RearAxle;
            if (axle != null)
            {
                if (axle.leftWheelCollider != null && axle.leftWheelCollider.wheelModel != null) return axle.leftWheelCollider.wheelModel.position;
                if (axle.rightWheelCollider != null && axle.rightWheelCollider.wheelModel != null) return axle.rightWheelCollider.wheelModel.position;
            }
            Vector3 center = worldBounds.center;
            float sign = front ? 1f : -1f;
            float forwardOffset = Length * 0.32f * sign;
            // For a 4.5 m long, 1.4 m tall car the front fallback is 1.44 m ahead of the centre
            // and 0.42 m below it.
            return center + vehicle.transform.forward * forwardOffset + Vector3.down * (worldBounds.size.y * 0.3f);
        }

        private Vector3 SpoilerFocus()
        {
            RCCP_Customizer customizer = vehicle.Customizer;
            if (customizer != null && customizer.SpoilerManager != null)
            {
                RCCP_VehicleUpgrade_SpoilerManager spoilerManager = customizer.SpoilerManager;
                // The current spoiler index is range-checked before it is read, so an unset index
                // uses the fallback.
                if (spoilerManager.spoilers != null && spoilerManager.spoilerIndex >= 0 && spoilerManager.spoilerIndex < spoilerManager.spoilers.Length && spoilerManager.spoilers[spoilerManager.spoilerIndex] != null)
                    return spoilerManager.spoilers[spoilerManager.spoilerIndex].transform.position;
            }
            // Fallback is the rear focus raised by 30% of the bounds height, or the override's
            // Rear transform when one is authored.
            return Focus(RCCPT_ShotKind.Rear) + Vector3.up * (worldBounds.size.y * 0.3f);
        }
    }
}
