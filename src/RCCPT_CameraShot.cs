/*
 * Defines one authored camera shot as plain serialised data and a ScriptableObject library that
 * looks shots up by kind and maps garage categories to shot kinds. The camera director reads a
 * shot's fields each frame to build its pose, limits and blend, and calls the library whenever a
 * shot or category changes. Lookups that find nothing fall back to Overview.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// One authored camera shot.
    /// </summary>
    [System.Serializable]
    public class RCCPT_CameraShot
    {
        [Tooltip("Which auto-resolved anchor this shot frames.")]
        public RCCPT_ShotKind kind = RCCPT_ShotKind.Overview;

        [Tooltip("Slowly auto-orbit after a few idle seconds.")]
        public bool idleAutoOrbit = false;

        /// <summary>
        /// Multiplied by the vehicle's largest bounds extent and the user zoom: extent 4 with 2.75
        /// puts the camera 11 m away at zoom 1.
        /// </summary>
        [Tooltip("Camera distance as a multiple of the vehicle's max bounds extent.")]
        public float distanceMul = 2.75f;

        /// <summary>
        /// The director lifts the camera position, not the look target, by extent × this value ×
        /// 0.35.
        /// </summary>
        [Tooltip("Focus height offset as a multiple of the vehicle's max bounds extent.")]
        public float heightMul = 0.65f;

        /// <summary>
        /// Added to the vehicle's own yaw, so the shot turns with the vehicle.
        /// </summary>
        [Tooltip("Base yaw in degrees around the vehicle. 0 frames the FRONT of the car, +/-180 the rear; negative values move the camera to the car's left side.")]
        public float yawDeg = -35f;

        [Tooltip("Base pitch in degrees (positive looks down).")]
        public float pitchDeg = 12f;

        [Tooltip("Camera field of view for this shot.")]
        public float fov = 55f;

        /// <summary>
        /// Limits the user's offset only, around yawDeg; idle auto-orbit is held to it as well.
        /// </summary>
        [Tooltip("User orbit yaw range around the base yaw (x = min, y = max).")]
        public Vector2 orbitYawRange   = new Vector2(-180f, 180f);

        /// <summary>
        /// Unlike the yaw range, this bounds the total pitch of base value plus user offset.
        /// </summary>
        [Tooltip("User orbit pitch range (x = min, y = max).")]
        public Vector2 orbitPitchRange = new Vector2(-5f, 45f);

        /// <summary>
        /// Each shot opens at zoom 1 clamped into this range.
        /// </summary>
        [Tooltip("User zoom multiplier range on the shot distance (x = min, y = max).")]
        public Vector2 zoomRange = new Vector2(0.6f, 1.6f);

        [Tooltip("Blend duration into this shot, seconds (unscaled time).")]
        public float blendDuration = 0.8f;

        /// <summary>
        /// Sign gives the direction; at 4 deg/s a full circle takes 90 s when the yaw range allows
        /// it.
        /// </summary>
        [Tooltip("Idle auto-orbit speed, degrees per second.")]
        public float autoOrbitSpeed = 4f;
    }

    /// <summary>
    /// Authored catalogue of shots and category routing.
    /// </summary>
    [CreateAssetMenu(fileName = "RCCPT_ShotLibrary", menuName = "ValvoLor Games/RCCP Tuner/Shot Library", order = 3)]
    public class RCCPT_ShotLibrary : ScriptableObject
    {
        [Tooltip("All authored shots. Kinds missing here fall back to Overview.")]
        public List<RCCPT_CameraShot> shots = new List<RCCPT_CameraShot>();

        [Tooltip("Category → shot routing. Categories missing here use Overview.")]
        public List<CategoryMap> categoryMap = new List<CategoryMap>();

        /// <summary>
        /// The first matching entry wins and later duplicates are ignored. With no Overview either,
        /// each call returns a different new instance, so the director's same-shot check never
        /// matches and every SetShot starts a blend.
        /// </summary>
        public RCCPT_CameraShot GetShot(RCCPT_ShotKind kind)
        {
            for (int i = 0; i < shots.Count; i++) if (shots[i] != null && shots[i].kind == kind) return shots[i];
            if (kind != RCCPT_ShotKind.Overview) return GetShot(RCCPT_ShotKind.Overview);
            // Nothing authored at all: inspector defaults, never cached on the asset.
            return new RCCPT_CameraShot();
        }

        public RCCPT_ShotKind GetForCategory(RCCPT_Category category)
        {
            // The first matching row wins; an unmapped category gives Overview.
            for (int i = 0; i < categoryMap.Count; i++) if (categoryMap[i] != null && categoryMap[i].category == category) return categoryMap[i].shot;
            return RCCPT_ShotKind.Overview;
        }

        [System.Serializable]
        public class CategoryMap
        {
            [Tooltip("Garage category this routing applies to.")]
            public RCCPT_Category category;
            [Tooltip("Shot framed while that category is open.")]
            public RCCPT_ShotKind shot = RCCPT_ShotKind.Overview;
        }
    }
}
