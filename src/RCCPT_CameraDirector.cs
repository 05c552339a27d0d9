/*
 * Runs the garage camera for one vehicle at a time. TakeOver picks the assigned scene camera or
 * spawns one, deactivates the gameplay camera rig, optionally disables other screen cameras and
 * audio listeners, and starts on the Overview shot; Release undoes each of those steps.
 * SetCategory and SetShot switch shots through the library and start a blend from the pose
 * currently on screen, while FeedOrbit and FeedZoom add user offsets clamped to the current shot's
 * ranges. Each LateUpdate turns shot, anchors and offsets into a target pose via ComputeShotPose,
 * then eases toward it during a blend and chases it exponentially afterwards. The static
 * ActiveDirector points at the director holding the camera between TakeOver and Release.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Garage camera. It uses a static scene Camera with its authored clear
    /// flags, culling mask and post processing, or spawns a runtime camera as
    /// the fallback. While the garage is open it takes over from the gameplay
    /// camera, which is disabled and restored on the way out. Shots come from
    /// a Shot Library ScriptableObject; user orbit and zoom are applied on top.
    /// </summary>
    public class RCCPT_CameraDirector : MonoBehaviour
    {
        /// <summary>
        /// Set at the end of TakeOver and cleared by Release only when this instance holds it, so a
        /// second director releasing does not clear the first.
        /// </summary>
        private static RCCPT_CameraDirector activeDirector;
        public static RCCPT_CameraDirector ActiveDirector { get { return activeDirector; } }
        /// <summary>
        /// Runs on subsystem registration so the static reference does not carry over between play
        /// sessions when domain reload is disabled.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() { activeDirector = null; }

        /// <summary>
        /// Null before TakeOver and after Release.
        /// </summary>
        public Camera GarageCamera { get { return garageCamera; } }

        [Header("Scene Camera (empty = spawned at runtime)")]
        [Tooltip("Pre-placed garage camera. Author its clear flags, culling mask, post processing etc. directly on the Camera component; the director keeps it disabled until the garage opens and disables it again on close. Empty = a camera is spawned at runtime, copying the gameplay camera's settings.")]
        public Camera sceneCamera;
        [Tooltip("When a scene camera is assigned, still copy the gameplay camera's settings over it on takeover. Off (default) = the scene camera keeps its authored settings.")]
        public bool copyGameplayCameraSettings = false;

        [Header("User Input")]
        [Tooltip("Orbit degrees per pixel of pointer drag.")]
        public float orbitSensitivity = 0.25f;
        [Tooltip("Zoom fraction applied per scroll step / pinch unit.")]
        public float zoomSensitivity = 0.08f;
        [Tooltip("Seconds without input before shots flagged with idle auto-orbit start rotating.")]
        public float idleSecondsBeforeAutoOrbit = 6f;

        [Tooltip("How quickly the camera chases its target pose after blending (higher = snappier, lower = floatier).")]
        [Range(1f, 30f)] public float followResponsiveness = 12f;

        [Header("Field Of View")]
        [Tooltip("Use one fixed field of view for every shot. Off = each shot in the Shot Library uses its own FOV value.")]
        public bool overrideFieldOfView = false;
        [Tooltip("Field of view used for all shots while Override Field Of View is enabled.")]
        [Range(20f, 100f)] public float fieldOfView = 55f;

        [Tooltip("While the garage is open, disable every OTHER screen-rendering camera and audio listener in the scene, then restore them on close. Cameras rendering to a Render Texture (mirrors, minimaps) are left alone. Turn off only if your scene deliberately draws another camera on top of the garage.")]
        public bool suppressOtherCameras = true;

        private RCCP_CarController vehicle;
        private RCCPT_ShotLibrary library;
        private readonly RCCPT_VehicleAnchors anchors = new RCCPT_VehicleAnchors();
        private Camera garageCamera;
        /// <summary>
        /// Decides what Release does: a spawned camera is destroyed, a scene camera is only
        /// deactivated.
        /// </summary>
        private bool garageCameraWasSpawned;
        /// <summary>
        /// TakeOver overwrites the scene camera's tag with MainCamera; this holds the previous tag
        /// for Release.
        /// </summary>
        private string sceneCameraPriorTag;
        /// <summary>
        /// Root object of the gameplay camera rig deactivated during the garage session; null when
        /// no gameplay camera was found.
        /// </summary>
        private GameObject sourceRigRoot;
        /// <summary>
        /// The rig's own activeSelf at takeover, so Release returns it to exactly that state rather
        /// than forcing it on.
        /// </summary>
        private bool sourceRigWasActive;

        /// <summary>
        /// May be a fresh default shot when no library was passed; LateUpdate, FeedOrbit and
        /// FeedZoom do nothing while it is null.
        /// </summary>
        private RCCPT_CameraShot currentShot;

        // Pose blend toward the current shot:
        private Vector3 blendFromPos;
        private Quaternion blendFromRot;
        private float blendFromFov;
        /// <summary>
        /// 1 means no blend is running; SeedBlendFromCurrentPose resets it to 0 and LateUpdate
        /// advances it back to 1.
        /// </summary>
        private float blendT = 1f;

        // Live user deltas above the shot's base values:
        private float orbitYawOffset;
        private float orbitPitchOffset;
        /// <summary>
        /// Multiplier on the shot distance, kept inside the shot's zoomRange; below 1 moves the
        /// camera closer.
        /// </summary>
        private float zoom = 1f;
        private float lastInputTime;   // stamped by FeedOrbit/FeedZoom with Time.unscaledTime
        /// <summary>
        /// Holds only the cameras and listeners this director itself disabled, so Release
        /// re-enables those and nothing else.
        /// </summary>
        private readonly List<Behaviour> suppressedBehaviours = new List<Behaviour>();

        /// <summary>
        /// Skipped once a takeover is active, so the scene camera is parked only while unused.
        /// </summary>
        void Awake()
        {
            // Scene camera borrowed at takeover: park it until then.
            if (sceneCamera != null && garageCamera == null) sceneCamera.gameObject.SetActive(false);
        }

        /// <summary>
        /// Use the dedicated scene Camera when one is assigned; otherwise spawn a
        /// tagged runtime camera. Either one is activated only while the garage
        /// is open and released on close.
        /// </summary>
        public void TakeOver(RCCP_CarController target, RCCPT_ShotLibrary shotLibrary)
        {
            // A second TakeOver while a camera is held is ignored; Release must run first to
            // switch vehicles. A null target is ignored too.
            if (garageCamera != null || target == null) return;
            vehicle = target;
            library = shotLibrary;
            // Binding computes the bounds now, because the first ComputeShotPose reads them in the
            // next LateUpdate.
            anchors.Bind(vehicle);

            Camera source = null;
            sourceRigRoot = null;
            // Prefers the RCCP scene manager's active player camera: its actualCamera supplies
            // settings, while the whole RCCP_Camera object becomes the rig root to deactivate.
            if (RCCP_SceneManager.Instance != null && RCCP_SceneManager.Instance.activePlayerCamera != null)
            {
                RCCP_Camera rccpCamera = RCCP_SceneManager.Instance.activePlayerCamera;
                source = rccpCamera.actualCamera;
                sourceRigRoot = rccpCamera.gameObject;
            }
            // Fallback to Camera.main, whose own GameObject then doubles as the rig root.
            if (source == null)
            {
                source = Camera.main;
                sourceRigRoot = source != null ? source.gameObject : null;
            }

            GameObject cameraObject;
            if (sceneCamera != null)
            {
                garageCamera = sceneCamera;
                garageCameraWasSpawned = false;
                cameraObject = garageCamera.gameObject;
                // Only with the opt-in flag does CopyFrom replace the scene camera's authored
                // settings with the gameplay camera's.
                if (copyGameplayCameraSettings && source != null) garageCamera.CopyFrom(source);
                // Captured before the MainCamera tag is written below.
                sceneCameraPriorTag = cameraObject.tag;
                cameraObject.SetActive(true);
                garageCamera.enabled = true;
                // The garage camera needs a listener because other listeners may be disabled
                // below; an existing one is reused.
                if (cameraObject.GetComponent<AudioListener>() == null) cameraObject.AddComponent<AudioListener>();
            }
            else
            {
                // Parented to the director without keeping world position, so it starts at the
                // director's transform until positioned below.
                cameraObject = new GameObject("RCCPT_GarageCamera");
                cameraObject.transform.SetParent(transform, false);
                garageCamera = cameraObject.AddComponent<Camera>();
                garageCameraWasSpawned = true;

                // Copy the gameplay camera (CopyFrom) so the garage renders with
                // its clear flags, layers, depth and post processing.
                if (source != null)
                {
                    garageCamera.CopyFrom(source);
                    cameraObject.transform.SetPositionAndRotation(source.transform.position, source.transform.rotation);
                }
                else if (vehicle != null)
                {
                    // No gameplay camera to copy from: place it 8 m behind the vehicle and 3 m up,
                    // looking at the pivot. A vehicle at the origin facing +Z gives a camera at
                    // (0, 3, -8).
                    cameraObject.transform.position = vehicle.transform.position - vehicle.transform.forward * 8f + Vector3.up * 3f;
                    cameraObject.transform.LookAt(vehicle.transform.position);
                }
                cameraObject.AddComponent<AudioListener>();
                // Lens flare never comes along in CopyFrom.
                cameraObject.AddComponent<FlareLayer>();
            }

            // Tagging MainCamera makes Camera.main resolve to the garage camera for the session.
            cameraObject.tag = "MainCamera";

            if (sourceRigRoot != null)
            {
                // Deactivating the rig before suppression means its cameras are no longer found as
                // active by the scan and come back with the rig on Release.
                sourceRigWasActive = sourceRigRoot.activeSelf;
                sourceRigRoot.SetActive(false);
            }

            // Runs after the garage camera is active and enabled, so it is recognised and excluded
            // from the scan.
            if (suppressOtherCameras) SuppressForeignCamerasAndListeners();

            // Every session opens on the Overview shot; without a library the inspector defaults
            // of a new shot are used.
            currentShot = library != null ? library.GetShot(RCCPT_ShotKind.Overview) : new RCCPT_CameraShot();
            orbitYawOffset = orbitPitchOffset = 0f;
            // Starts at zoom 1 unless the range excludes it: a range of (1.2, 2) starts at 1.2.
            zoom = Mathf.Clamp(1f, currentShot.zoomRange.x, currentShot.zoomRange.y);
            // The idle time counts from the open, not from the start of the game.
            lastInputTime = Time.unscaledTime;
            // The first blend runs from wherever the camera stands now, the gameplay camera's spot
            // or the fallback position, into the Overview pose.
            SeedBlendFromCurrentPose();
            // Published last, once every field of the session is set up.
            activeDirector = this;
        }

        /// <summary>
        /// Reverses TakeOver step by step. Called without a prior TakeOver it only clears the
        /// suppressed list and vehicle; library and currentShot keep their last values.
        /// </summary>
        public void Release()
        {
            if (garageCamera != null)
            {
                // Destroying the spawned object also removes its listener and flare layer; a scene
                // camera keeps its added listener and is deactivated with its tag restored, or set
                // to Untagged when none was saved.
                if (garageCameraWasSpawned) Destroy(garageCamera.gameObject);
                else
                {
                    garageCamera.gameObject.tag = string.IsNullOrEmpty(sceneCameraPriorTag) ? "Untagged" : sceneCameraPriorTag;
                    garageCamera.gameObject.SetActive(false);
                }
                garageCamera = null;
            }
            if (sourceRigRoot != null)
            {
                // Restores the rig's saved active state, then forgets the rig so a repeat Release
                // does nothing.
                sourceRigRoot.SetActive(sourceRigWasActive);
                sourceRigRoot = null;
            }
            // Entries destroyed during the session come back as null and are skipped. Setting
            // enabled to true matches their prior state because only enabled ones were recorded.
            for (int i = 0; i < suppressedBehaviours.Count; i++)
            {
                if (suppressedBehaviours[i] != null) suppressedBehaviours[i].enabled = true;
            }
            suppressedBehaviours.Clear();
            if (activeDirector == this) activeDirector = null;
            vehicle = null;
        }

        private void SuppressForeignCamerasAndListeners()
        {
            // Cleared first so a list from a previous session is never replayed.
            suppressedBehaviours.Clear();
            if (garageCamera == null) return;

            Camera[] cameras = FindObjectsByType<Camera>(FindObjectsSortMode.None);
            for (int i = 0; i < cameras.Length; i++)
            {
                Camera cam = cameras[i];
                // Already-disabled cameras are skipped, so Release never turns on something that
                // was off before the garage opened.
                if (cam == null || cam == garageCamera || !cam.enabled) continue;
                if (cam.targetTexture != null) continue;                    // keep RT cams (mirrors, minimaps) active
                if (cam.transform.IsChildOf(garageCamera.transform)) continue; // never suppress ourselves
                cam.enabled = false;
                suppressedBehaviours.Add(cam);
            }

            // The garage camera's own listener is excluded by reference; every other enabled
            // listener is disabled and recorded.
            AudioListener ownListener = garageCamera.GetComponent<AudioListener>();
            AudioListener[] listeners = FindObjectsByType<AudioListener>(FindObjectsSortMode.None);
            for (int i = 0; i < listeners.Length; i++)
            {
                AudioListener listener = listeners[i];
                if (listener == null || listener == ownListener || !listener.enabled) continue;
                listener.enabled = false;
                suppressedBehaviours.Add(listener);
            }
        }

        /// <summary>
        /// Routes through the library's category map, where unmapped categories give Overview, then
        /// SetShot.
        /// </summary>
        public void SetCategory(RCCPT_Category category)
        {
            if (library != null) SetShot(library.GetForCategory(category));
        }

        public void SetShot(RCCPT_ShotKind kind)
        {
            // Ignored before TakeOver or without a library.
            if (library == null || garageCamera == null) return;
            RCCPT_CameraShot next = library.GetShot(kind);
            // Reselecting the same shot object keeps the user's orbit and zoom. Kinds without an
            // authored shot resolve to the Overview entry, so moving between two such kinds is
            // also a no-op.
            if (ReferenceEquals(next, currentShot)) return;

            // Bounds are refreshed so the new pose uses the renderers active now.
            anchors.RecomputeBounds();
            // Seeded before currentShot changes, so the blend starts from the pose on screen
            // rather than the new shot's pose.
            SeedBlendFromCurrentPose();
            currentShot = next;
            // Orbit offsets and zoom do not carry between shots; zoom restarts at 1 clamped into
            // the new range.
            orbitYawOffset = orbitPitchOffset = 0f;
            zoom = Mathf.Clamp(1f, next.zoomRange.x, next.zoomRange.y);
        }

        public void FeedOrbit(Vector2 pointerDelta)
        {
            if (currentShot == null) return;
            // Yaw and pitch are clamped here, pitch so that shot pitch + offset stays in the range
            // ComputeShotPose clamps to; a long vertical drag then moves back at once.
            orbitYawOffset = Mathf.Clamp(orbitYawOffset + pointerDelta.x * orbitSensitivity, currentShot.orbitYawRange.x, currentShot.orbitYawRange.y);
            // Pointer y is subtracted, so a drag upward lowers the pitch. With pitchDeg 12 and
            // orbitPitchRange (-5, 45) the offset stays in -17..33; a 100 px horizontal drag at
            // sensitivity 0.25 adds 25 degrees of yaw.
            orbitPitchOffset = Mathf.Clamp(orbitPitchOffset - pointerDelta.y * orbitSensitivity,
                currentShot.orbitPitchRange.x - currentShot.pitchDeg, currentShot.orbitPitchRange.y - currentShot.pitchDeg);
            // Any orbit input restarts the idle countdown before auto-orbit.
            lastInputTime = Time.unscaledTime;
        }

        public void FeedZoom(float scrollDelta)
        {
            if (currentShot == null) return;
            // Multiplicative zoom: at zoom 1 and sensitivity 0.08, a scroll of +1 gives 0.92
            // (closer) and -1 gives 1.08, each clamped to the shot's zoomRange.
            zoom = Mathf.Clamp(zoom * (1f - scrollDelta * zoomSensitivity), currentShot.zoomRange.x, currentShot.zoomRange.y);
            lastInputTime = Time.unscaledTime;
        }

        /// <summary>
        /// Uses unscaled time throughout, so the camera still moves while Time.timeScale is 0.
        /// </summary>
        private void LateUpdate()
        {
            // Nothing runs before TakeOver or after Release, as both leave garageCamera or vehicle
            // null.
            if (garageCamera == null || vehicle == null || currentShot == null) return;
            float dt = Time.unscaledDeltaTime;

            // Idle auto-orbit after stillness, wrapped to -180..180 and held in the shot's yaw
            // range so the next drag's clamp does not jump:
            if (currentShot.idleAutoOrbit && Time.unscaledTime - lastInputTime > idleSecondsBeforeAutoOrbit)
            {
                // At 4 deg/s and dt 0.5, an offset of 179 becomes 181 and wraps to -179; with a
                // narrower yaw range the orbit stops at its edge.
                orbitYawOffset = Mathf.Clamp(Mathf.DeltaAngle(0f, orbitYawOffset + currentShot.autoOrbitSpeed * dt),
                    currentShot.orbitYawRange.x, currentShot.orbitYawRange.y);
            }

            ComputeShotPose(out Vector3 pos, out Quaternion rot, out float fov);

            // During a blend the pose is interpolated from the seeded start instead of chased from
            // the current transform.
            if (blendT < 1f)
            {
                // blendDuration 0.8 with dt 0.016 adds 0.02 per frame, about 50 frames; a duration
                // at or below 0.001 finishes in one frame.
                blendT = Mathf.Min(1f, blendT + (currentShot.blendDuration > 0.001f ? dt / currentShot.blendDuration : 1f));
                // SmoothStep eases the start and end of the blend while blendT itself advances
                // linearly.
                float eased = Mathf.SmoothStep(0f, 1f, blendT);
                garageCamera.transform.SetPositionAndRotation(
                    Vector3.Lerp(blendFromPos, pos, eased),
                    Quaternion.Slerp(blendFromRot, rot, eased));
                garageCamera.fieldOfView = Mathf.Lerp(blendFromFov, fov, eased);
            }
            else
            {
                // Steady-state frame-rate-independent chase:
                float chaseT = 1f - Mathf.Exp(-followResponsiveness * dt);
                // With followResponsiveness 12 and dt 1/60, chaseT is 1 - e^-0.2, about 0.18 of
                // the remaining gap per frame; the share covered per second stays the same at any
                // frame rate.
                garageCamera.transform.position = Vector3.Lerp(garageCamera.transform.position, pos, chaseT);
                garageCamera.transform.rotation = Quaternion.Slerp(garageCamera.transform.rotation, rot, chaseT);
                garageCamera.fieldOfView = Mathf.Lerp(garageCamera.fieldOfView, fov, chaseT);
            }
        }

        private void ComputeShotPose(out Vector3 pos, out Quaternion rot, out float fov)
        {
            // An authored override transform wins here; otherwise the anchors derive the point
            // from bounds, wheels or spoiler.
            Vector3 focus = anchors.Focus(currentShot.kind);
            float extent = anchors.BoundsExtent;

            // Yaw 0 frames the vehicle's FRONT; negative yaw values move the
            // camera around its LEFT side.
            float yaw = vehicle.transform.eulerAngles.y + 180f + currentShot.yawDeg + orbitYawOffset;
            // Clamps the total pitch, so the shot's orbitPitchRange limits base pitch and user
            // offset together.
            float pitch = Mathf.Clamp(currentShot.pitchDeg + orbitPitchOffset, currentShot.orbitPitchRange.x, currentShot.orbitPitchRange.y);
            // Extent 4.5, distanceMul 2.75 and zoom 1 give 12.375 m from the focus.
            float distance = extent * currentShot.distanceMul * zoom;

            // Rotating Vector3.back by pitch and yaw places the camera on a sphere around the
            // focus; positive pitch lifts it, so it looks down.
            Vector3 offset = Quaternion.Euler(pitch, yaw, 0f) * (Vector3.back * distance);
            // The camera is raised by extent × heightMul × 0.35 while still aiming at the unraised
            // focus: 4.5 × 0.65 × 0.35 is about 1.02 m.
            pos = focus
                + offset
                + Vector3.up * (extent * currentShot.heightMul * 0.35f);

            // Keeps the camera 8 cm above the lowest bounds point; the rotation is computed after
            // this clamp so the camera still aims at the focus.
            float floorMin = anchors.FloorY + 0.08f;
            if (pos.y < floorMin) pos.y = floorMin;

            rot = Quaternion.LookRotation(focus - pos, Vector3.up);
            // The director-wide override replaces each shot's own FOV.
            fov = overrideFieldOfView ? fieldOfView : currentShot.fov;
        }

        /// <summary>
        /// Captures the pose currently on screen as the blend start and restarts the blend; does
        /// nothing when no camera is held.
        /// </summary>
        private void SeedBlendFromCurrentPose()
        {
            if (garageCamera == null) return;
            blendFromPos = garageCamera.transform.position;
            blendFromRot = garageCamera.transform.rotation;
            blendFromFov = garageCamera.fieldOfView;
            blendT = 0f;
        }
    }
}
