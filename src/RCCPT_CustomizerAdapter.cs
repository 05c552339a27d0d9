/*
 * Wraps one vehicle's RCCP_Customizer so a tuning UI can read the committed loadout, try changes
 * without persisting them, and commit changes that are saved. The usual order is Bind a vehicle,
 * then BeginPreviewSession (pauses autoSave and snapshots wheel radii), then any number of
 * Preview* calls that go to the managers' *WithoutSave methods, with Update called each frame so
 * throttled paint still lands. Commit* calls go to the saving manager methods and then
 * customizer.Save. RevertToLoadout re-previews the loadout's committed values, and
 * EndPreviewSession restores autoSave and, on cancel, the snapshotted radii. All methods share the
 * bound vehicle, the session flag, the paint throttle fields, the radius cache and the set of
 * warnings already logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Single owner of every call against RCCP_Customizer and its nested managers,
    /// retargeted at v3.0.0.
    ///
    /// Previews drive the customizer's *WithoutSave applies; commits drive the
    /// saving applies and then persist the loadout.
    ///
    /// Quirks the commit path works around:
    ///   * index -1 to a manager method does not remove the item - removal always
    ///     goes through DisableAll;
    ///   * Preview* must never rebase wheel radii - radius lives in controller
    ///     state the customizer keeps no record of.
    /// </summary>
    public class RCCPT_CustomizerAdapter
    {
        public const string VerifiedAgainstRCCPVersion = "V3.0.0";
        /// <summary>
        /// Upper bound for every upgrade level and the divisor for gauge fractions. Levels below it
        /// go through the manager's *WithoutSave upgrade methods, while this exact level is written
        /// on the upgrade component directly in SetUpgradeAbsolute.
        /// </summary>
        public const int MaxUpgradeLevel = 5;
        /// <summary>
        /// Floor for front and rear suspension distance in ApplyTuningFloat: a requested 0.01 is
        /// applied as 0.05, while 0.3 passes through unchanged.
        /// </summary>
        public const float MinSuspensionDistance = 0.05f;
        public const bool SupportsDecalRendering = true;

        /// <summary>
        /// Paint previews are throttled to one apply per interval because
        /// PaintWithoutSave is expensive.
        /// </summary>
        const float PaintThrottleInterval = 0.1f;

        /// <summary>
        /// Every customizer lookup goes through the Customizer property, which derives from this
        /// field, so rebinding moves all later calls to the new vehicle's customizer at once.
        /// </summary>
        RCCP_CarController boundVehicle;
        /// <summary>
        /// Guards BeginPreviewSession and EndPreviewSession so autoSave is captured only once per
        /// session and restored only once.
        /// </summary>
        bool previewSessionOpen;
        /// <summary>
        /// The customizer's autoSave value as it was when the session opened; EndPreviewSession
        /// writes it back.
        /// </summary>
        bool cachedAutoSave;
        /// <summary>
        /// Set when a PreviewPaint arrives inside the throttle interval; Update applies the stored
        /// colour once the interval has passed.
        /// </summary>
        bool paintPending;
        /// <summary>
        /// Latest colour passed to PreviewPaint, overwritten on every call, so only the newest
        /// colour in a burst is applied.
        /// </summary>
        Color pendingPaintColor;
        /// <summary>
        /// Starts at -10 so the first PreviewPaint is never throttled: unscaledTime minus -10 is at
        /// least 10, far above 0.1.
        /// </summary>
        float lastPaintApplyTime = -10f;
        /// <summary>
        /// Live wheel collider radii keyed by wheel component, filled by SnapshotWheelRadii and
        /// written back by RestoreWheelRadii.
        /// </summary>
        readonly Dictionary<RCCP_WheelCollider, float> cachedWheelRadii = new Dictionary<RCCP_WheelCollider, float>();
        /// <summary>
        /// Keys of warnings already logged; WarnOnce uses it so a repeated bad index logs once, and
        /// Bind clears it so each new vehicle can warn again.
        /// </summary>
        readonly HashSet<string> warnedOnce = new HashSet<string>();

        public RCCP_CarController BoundVehicle { get { return boundVehicle; } }

        public RCCP_Customizer Customizer
        {
            // Null when no vehicle is bound; nearly every method reads this first and returns
            // early, with a neutral value, on null.
            get { return boundVehicle != null ? boundVehicle.Customizer : null; }
        }

        /// <summary>
        /// True only when a vehicle is bound and that vehicle exposes a customizer.
        /// </summary>
        public bool IsValid { get { return boundVehicle != null && Customizer != null; } }

        // ------------------------------------------------------------------
        // Binding
        // ------------------------------------------------------------------

        public void Bind(RCCP_CarController vehicle)
        {
            // Ends an open session while Customizer still points at the old vehicle, so autoSave
            // is restored on the old customizer before the field is replaced; radii are left as
            // they are.
            if (previewSessionOpen)
                EndPreviewSession(false);

            boundVehicle = vehicle;
            // Clearing this keeps a throttled colour picked for the previous vehicle from being
            // applied by Update to the new one.
            warnedOnce.Clear();
            paintPending = false;
        }

        // ------------------------------------------------------------------
        // Capability
        // ------------------------------------------------------------------

        public bool Supports(RCCPT_Category category)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null)
                return false;

            // All four upgrade categories share one manager. Wheels, Spoiler and Siren also need
            // at least one option, so a manager with an empty list reports unsupported.
            switch (category)
            {
                case RCCPT_Category.Paint:
                    return customizer.PaintManager != null;
                case RCCPT_Category.Wheels:
                    // The wheel count comes from the RCCP_ChangableWheels singleton rather than
                    // from this vehicle's customizer, so the check depends on that singleton
                    // existing in the scene.
                    return customizer.WheelManager != null && GetWheelCount() > 0;
                case RCCPT_Category.Engine:
                case RCCPT_Category.Brake:
                case RCCPT_Category.Handling:
                case RCCPT_Category.Speed:
                    return customizer.UpgradeManager != null;
                case RCCPT_Category.Spoiler:
                    return customizer.SpoilerManager != null && GetSpoilerCount() > 0;
                case RCCPT_Category.Siren:
                    return customizer.SirenManager != null && GetSirenCount() > 0;
                case RCCPT_Category.Decal:
                    return customizer.DecalManager != null;
                case RCCPT_Category.Neon:
                    return customizer.NeonManager != null;
                case RCCPT_Category.Tuning:
                    return customizer.CustomizationManager != null;
                default:
                    return false;
            }
        }

        public int GetWheelCount()
        {
            // Returns 0 when the singleton or its wheels array is missing, which makes the Wheels
            // category unsupported and rejects every non-negative wheel index.
            RCCP_ChangableWheels changableWheels = RCCP_ChangableWheels.Instance;
            return changableWheels != null && changableWheels.wheels != null ? changableWheels.wheels.Length : 0;
        }

        public int GetSpoilerCount()
        {
            RCCP_Customizer customizer = Customizer;
            // Any missing link in the chain yields 0 rather than throwing, so the index checks in
            // the spoiler preview and commit reject every non-negative index.
            return customizer == null || customizer.SpoilerManager == null || customizer.SpoilerManager.spoilers == null
                ? 0
                : customizer.SpoilerManager.spoilers.Length;
        }

        public int GetSirenCount()
        {
            RCCP_Customizer customizer = Customizer;
            // Same zero-on-missing rule as the spoiler count, feeding the siren index checks.
            return customizer == null || customizer.SirenManager == null || customizer.SirenManager.sirens == null
                ? 0
                : customizer.SirenManager.sirens.Length;
        }

        public Material[] GetDecalMaterials()
        {
            RCCP_Customizer customizer = Customizer;
            // Returns an empty array instead of null so callers can index it or run Array.IndexOf
            // on it without checks. When the manager has decals, its own array reference is
            // returned, not a copy.
            return customizer == null || customizer.DecalManager == null || customizer.DecalManager.decals == null
                ? new Material[0]
                : customizer.DecalManager.decals;
        }

        public Material[] GetNeonMaterials()
        {
            RCCP_Customizer customizer = Customizer;
            // Same empty-array fallback as the decals, used by CommitNeon to reject materials the
            // vehicle doesn't list.
            return customizer == null || customizer.NeonManager == null || customizer.NeonManager.neons == null
                ? new Material[0]
                : customizer.NeonManager.neons;
        }

        // ------------------------------------------------------------------
        // Snapshot reads
        // ------------------------------------------------------------------

        /// <summary>Returned when no customizer is bound; a zero alpha means "no paint".</summary>
        public static readonly Color NoPaintSentinel = new Color(1f, 1f, 1f, 0f);

        public Color GetCurrentPaint()
        {
            RCCP_Customizer customizer = Customizer;
            // Reads the loadout, which holds the committed colour, so an uncommitted preview
            // colour is never reported here.
            return customizer != null ? customizer.GetLoadout().paint : NoPaintSentinel;
        }

        public bool HasPaint()
        {
            // Alpha above 0.01 counts as painted. The same threshold is used when repainting a new
            // spoiler and when reverting paint.
            return GetCurrentPaint().a > 0.01f;
        }

        public int GetCurrentWheel()
        {
            RCCP_Customizer customizer = Customizer;
            // -1 when nothing is bound. The preview and commit methods also treat negative indices
            // as no item or stock.
            return customizer != null ? customizer.GetLoadout().wheel : -1;
        }

        public int GetCurrentSpoiler()
        {
            RCCP_Customizer customizer = Customizer;
            return customizer != null ? customizer.GetLoadout().spoiler : -1;
        }

        public int GetCurrentSiren()
        {
            RCCP_Customizer customizer = Customizer;
            return customizer != null ? customizer.GetLoadout().siren : -1;
        }

        public Material GetCurrentDecal(RCCPT_DecalLocation location)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null)
                return null;

            // Called only after the null check above, because GetCommittedDecalIndex dereferences
            // Customizer without checking it.
            int index = GetCommittedDecalIndex(location);
            Material[] decals = GetDecalMaterials();
            // Sparse entries are legal data - never index and assume non-null.
            return index >= 0 && index < decals.Length ? decals[index] : null;
        }

        public Material GetCurrentNeon()
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null)
                return null;

            // The committed neon is stored as an index into the neons array; an out-of-range or
            // negative index reads as no neon.
            int index = customizer.GetLoadout().neonIndex;
            Material[] neons = GetNeonMaterials();
            return index >= 0 && index < neons.Length ? neons[index] : null;
        }

        // ------------------------------------------------------------------
        // Upgrades - a level is 0..5, not 0..1
        // ------------------------------------------------------------------

        public int GetUpgradeLevel(RCCPT_UpgradeKind kind)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null)
                return 0;

            // These are committed levels. Previews change the upgrade components but not the
            // loadout until CommitUpgrade calls UpdateLoadout.
            RCCP_CustomizationLoadout loadout = customizer.GetLoadout();
            switch (kind)
            {
                case RCCPT_UpgradeKind.Engine:
                    return loadout.engineLevel;
                case RCCPT_UpgradeKind.Brake:
                    return loadout.brakeLevel;
                case RCCPT_UpgradeKind.Handling:
                    return loadout.handlingLevel;
                case RCCPT_UpgradeKind.Speed:
                    return loadout.speedLevel;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The stat an upgrade gauge reads at a given level:
        /// Lerp(def, def * efficiency, level / 5f).
        /// </summary>
        public float GetStatAtLevel(RCCPT_UpgradeKind kind, int level)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.UpgradeManager == null || boundVehicle == null)
                return 0f;

            // Worked example: level 7 clamps to 5 and gives a lerp of 1. Level 2 gives 0.4, so
            // with defEngine 400 and efficiency 1.2 the result is Lerp(400, 480, 0.4) = 432.
            level = Mathf.Clamp(level, 0, MaxUpgradeLevel);
            float lerp = level / (float)MaxUpgradeLevel;

            switch (kind)
            {
                case RCCPT_UpgradeKind.Engine:
                {
                    RCCP_VehicleUpgrade_Engine engine = customizer.UpgradeManager.Engine;
                    if (engine == null || boundVehicle.Engine == null)
                        return 0f;
                    // A non-positive stored default falls back to the controller's current torque.
                    // The other three kinds below use the same rule with their own live fields.
                    float defEngine = engine.defEngine > 0f ? engine.defEngine : boundVehicle.Engine.maximumTorqueAsNM;
                    return Mathf.Lerp(defEngine, defEngine * engine.efficiency, lerp);
                }
                case RCCPT_UpgradeKind.Brake:
                {
                    RCCP_VehicleUpgrade_Brake brake = customizer.UpgradeManager.Brake;
                    if (brake == null || boundVehicle.FrontAxle == null)
                        return 0f;
                    float defBrake = brake.defBrake > 0f ? brake.defBrake : boundVehicle.FrontAxle.maxBrakeTorque;
                    return Mathf.Lerp(defBrake, defBrake * brake.efficiency, lerp);
                }
                case RCCPT_UpgradeKind.Handling:
                {
                    RCCP_VehicleUpgrade_Handling handling = customizer.UpgradeManager.Handling;
                    if (handling == null || boundVehicle.Stability == null)
                        return 0f;
                    float defHandling = handling.defHandling > 0f ? handling.defHandling : boundVehicle.Stability.tractionHelperStrength;
                    return Mathf.Lerp(defHandling, defHandling * handling.efficiency, lerp);
                }
                case RCCPT_UpgradeKind.Speed:
                {
                    RCCP_VehicleUpgrade_Speed speed = customizer.UpgradeManager.Speed;
                    if (speed == null || boundVehicle.Engine == null)
                        return 0f;
                    float defMaxSpeed = speed.defMaxSpeed > 0f ? speed.defMaxSpeed : boundVehicle.Engine.maximumSpeed;
                    return Mathf.Lerp(defMaxSpeed, defMaxSpeed * speed.efficiency, lerp);
                }
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Result is the level as a fraction of the maximum: 3 gives 0.6, 8 clamps to 1, and -1
        /// clamps to 0.
        /// </summary>
        public float GetStatNormalized(RCCPT_UpgradeKind kind, int level)
        {
            return Mathf.Clamp01(level / (float)MaxUpgradeLevel);
        }

        public bool SupportsStat(RCCPT_UpgradeKind kind)
        {
            RCCP_Customizer customizer = Customizer;
            // Reports per kind whether its upgrade component exists, since the upgrade manager can
            // be present with only some components set.
            if (customizer == null || customizer.UpgradeManager == null)
                return false;

            switch (kind)
            {
                case RCCPT_UpgradeKind.Engine:
                    return customizer.UpgradeManager.Engine != null;
                case RCCPT_UpgradeKind.Brake:
                    return customizer.UpgradeManager.Brake != null;
                case RCCPT_UpgradeKind.Handling:
                    return customizer.UpgradeManager.Handling != null;
                case RCCPT_UpgradeKind.Speed:
                    return customizer.UpgradeManager.Speed != null;
                default:
                    return false;
            }
        }

        // ------------------------------------------------------------------
        // Tuning - values live in customizationData, there is no custom-settings manager
        // ------------------------------------------------------------------

        public float GetTuningFloat(RCCPT_TuningFloatKind kind)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.CustomizationManager == null)
                return 0f;

            // Reads the manager's current data, so after a PreviewTuningFloat this reports the
            // previewed value, not necessarily the committed one.
            RCCP_CustomizationData data = customizer.CustomizationManager.customizationData;
            switch (kind)
            {
                case RCCPT_TuningFloatKind.FrontCamber: return data.cambersFront;
                case RCCPT_TuningFloatKind.RearCamber: return data.cambersRear;
                case RCCPT_TuningFloatKind.FrontSuspensionTarget: return data.suspensionTargetFront;
                case RCCPT_TuningFloatKind.RearSuspensionTarget: return data.suspensionTargetRear;
                case RCCPT_TuningFloatKind.FrontSuspensionDistance: return data.suspensionDistanceFront;
                case RCCPT_TuningFloatKind.RearSuspensionDistance: return data.suspensionDistanceRear;
                case RCCPT_TuningFloatKind.FrontSpringForce: return data.suspensionSpringForceFront;
                case RCCPT_TuningFloatKind.RearSpringForce: return data.suspensionSpringForceRear;
                case RCCPT_TuningFloatKind.FrontSpringDamper: return data.suspensionDamperFront;
                case RCCPT_TuningFloatKind.RearSpringDamper: return data.suspensionDamperRear;
                default: return 0f;
            }
        }

        public float GetTuningFloatDefault(RCCPT_TuningFloatKind kind)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.CustomizationManager == null)
                return 0f;

            // customizationDataDefault is what the customizer captured as stock when
            // it initialized - the honest default for the tuning panel's RESET.
            RCCP_CustomizationData defaults = customizer.CustomizationManager.customizationDataDefault;
            // When no stock snapshot was captured, the current value is returned, so a RESET to
            // this default leaves the value unchanged.
            if (defaults == null || !defaults.initialized)
                return GetTuningFloat(kind);

            switch (kind)
            {
                case RCCPT_TuningFloatKind.FrontCamber: return defaults.cambersFront;
                case RCCPT_TuningFloatKind.RearCamber: return defaults.cambersRear;
                case RCCPT_TuningFloatKind.FrontSuspensionTarget: return defaults.suspensionTargetFront;
                case RCCPT_TuningFloatKind.RearSuspensionTarget: return defaults.suspensionTargetRear;
                case RCCPT_TuningFloatKind.FrontSuspensionDistance: return defaults.suspensionDistanceFront;
                case RCCPT_TuningFloatKind.RearSuspensionDistance: return defaults.suspensionDistanceRear;
                case RCCPT_TuningFloatKind.FrontSpringForce: return defaults.suspensionSpringForceFront;
                case RCCPT_TuningFloatKind.RearSpringForce: return defaults.suspensionSpringForceRear;
                case RCCPT_TuningFloatKind.FrontSpringDamper: return defaults.suspensionDamperFront;
                case RCCPT_TuningFloatKind.RearSpringDamper: return defaults.suspensionDamperRear;
                default: return 0f;
            }
        }

        public Color GetTuningColor(RCCPT_TuningColorKind kind)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.CustomizationManager == null)
                return Color.white;

            RCCP_CustomizationData data = customizer.CustomizationManager.customizationData;
            // Any kind other than SmokeColor reads the headlight colour.
            return kind == RCCPT_TuningColorKind.SmokeColor ? data.wheelSmokeColor : data.headlightColor;
        }

        // ------------------------------------------------------------------
        // Preview - *WithoutSave, no disk, no reset rebase
        // ------------------------------------------------------------------

        public void PreviewPaint(Color color)
        {
            // The colour is stored before the throttle check. Example: calls at 1.00, 1.03 and
            // 1.07 seconds apply the first at once and queue the next two, and Update applies only
            // the 1.07 colour once time reaches 1.10.
            pendingPaintColor = color;
            // Unscaled time keeps the throttle working while the game is paused or slowed.
            if (Time.unscaledTime - lastPaintApplyTime < PaintThrottleInterval)
            {
                paintPending = true;
                return;
            }
            ApplyPaintPreviewNow(color);
        }

        /// <summary>Called every frame so the last throttled paint still lands.</summary>
        public void Update()
        {
            // Must be called every frame by the owner; without it, the last colour of a fast drag
            // stays queued and never reaches the vehicle.
            if (paintPending && Time.unscaledTime - lastPaintApplyTime >= PaintThrottleInterval)
                ApplyPaintPreviewNow(pendingPaintColor);
        }

        void ApplyPaintPreviewNow(Color color)
        {
            // Clears the queue and stamps the time before applying, so this apply also starts the
            // next throttle window.
            paintPending = false;
            lastPaintApplyTime = Time.unscaledTime;

            RCCP_Customizer customizer = Customizer;
            if (customizer != null && customizer.PaintManager != null)
                customizer.PaintManager.PaintWithoutSave(color);

            // A spoiler mounted before the paint must still take it on trim swaps.
            if (customizer != null && customizer.SpoilerManager != null && customizer.SpoilerManager.paintSpoilers && customizer.SpoilerManager.spoilerIndex != -1)
                customizer.SpoilerManager.Paint(color);
        }

        /// <summary>
        /// Only the upper bound is checked here, so -1 (stock, or the value read when unbound) is
        /// passed on to UpdateWheelWithoutSave.
        /// </summary>
        public void PreviewWheel(int index)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.WheelManager == null)
                return;

            // Radii are not snapshotted here; a later cancel depends on the snapshot taken when
            // the session opened or on the last rebaseline.
            if (index >= GetWheelCount())
            {
                WarnOnce("wheel-index", "[RCCP Tuner] Wheel index " + index + " is out of range — ignored.");
                return;
            }
            customizer.WheelManager.UpdateWheelWithoutSave(index);
        }

        public void PreviewSpoiler(int index)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.SpoilerManager == null)
                return;

            // Resetting spoilerIndex to -1 is what the paint paths check, so a removed spoiler is
            // no longer repainted by paint previews or commits.
            if (index < 0)
            {
                // Removal goes through DisableAll, never an upgrade call with -1.
                customizer.SpoilerManager.DisableAll();
                customizer.SpoilerManager.spoilerIndex = -1;
                return;
            }
            if (index >= GetSpoilerCount())
            {
                WarnOnce("spoiler-index", "[RCCP Tuner] Spoiler index " + index + " is out of range — ignored.");
                return;
            }
            // After mounting, the spoiler is painted with the committed loadout colour, not with
            // any uncommitted preview colour, and only when paintSpoilers is set and a colour
            // exists.
            customizer.SpoilerManager.UpgradeWithoutSave(index);

            Color paint = GetCurrentPaint();
            if (customizer.SpoilerManager.paintSpoilers && paint.a > 0.01f)
                customizer.SpoilerManager.Paint(paint);
        }

        public void PreviewSiren(int index)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.SirenManager == null)
                return;

            if (index < 0)
            {
                // Siren removal mirrors spoiler removal: DisableAll and then an explicit -1 index.
                customizer.SirenManager.DisableAll();
                customizer.SirenManager.sirenIndex = -1;
                return;
            }
            if (index >= GetSirenCount())
            {
                WarnOnce("siren-index", "[RCCP Tuner] Siren index " + index + " is out of range — ignored.");
                return;
            }
            // Upper bound checked above; negative indices already returned through the removal
            // path.
            customizer.SirenManager.UpgradeWithoutSave(index);
        }

        /// <summary>
        /// The location's integer value is the slot number passed to the manager, and
        /// RevertToLoadout loops slots 0 to 3 through the same cast.
        /// </summary>
        public void PreviewDecal(RCCPT_DecalLocation location, Material material)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.DecalManager == null)
                return;

            // A null material falls back to the manager's own decal_Null.
            customizer.DecalManager.UpgradeWithoutSave((int)location, material != null ? material : customizer.DecalManager.decal_Null);
        }

        public void PreviewNeon(Material material)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.NeonManager == null)
                return;

            // A null material removes the neon.
            if (material == null)
            {
                // Preview removal only disables. Unlike CommitNeon, the manager's index is left as
                // it is.
                customizer.NeonManager.DisableAll();
                return;
            }
            customizer.NeonManager.UpgradeWithoutSave(material);
        }

        // ------------------------------------------------------------------
        // Preview - upgrade and tuning values, same *WithoutSave / *Silently discipline
        // ------------------------------------------------------------------

        public void PreviewUpgrade(RCCPT_UpgradeKind kind, int level)
        {
            // Previews share SetUpgradeAbsolute with the commit and revert paths, so clamping and
            // the level-5 handling are the same everywhere.
            SetUpgradeAbsolute(kind, level);
        }

        public void PreviewTuningFloat(RCCPT_TuningFloatKind kind, float value)
        {
            // Same setter path as commit and revert, including the clamps on suspension target and
            // distance.
            ApplyTuningFloat(kind, value);
        }

        public void PreviewTuningColor(RCCPT_TuningColorKind kind, Color color)
        {
            // Tuning colours use the same apply path as CommitTuningColor, minus the save.
            ApplyTuningColor(kind, color);
        }

        // ------------------------------------------------------------------
        // Paint finish - metallic and smoothness across every paint instance, and nothing
        // else. Clearcoat scales the ORIGINAL material's _ClearcoatStrength rather than
        // overwriting it, so the stock value survives.
        // ------------------------------------------------------------------

        const string MetallicProperty = "_Metallic";
        /// <summary>
        /// Smoothness and Glossiness are treated as two names for one value: both are read as
        /// fallbacks for each other and both are written with the same number.
        /// </summary>
        const string SmoothnessProperty = "_Smoothness";
        const string GlossinessProperty = "_Glossiness";
        const string ClearcoatProperty = "_ClearcoatStrength";

        /// <summary>
        /// True when at least one painter's material actually carries the properties a finish
        /// writes. A painter pointed at a foreign shader exposes none, and painting the finish
        /// onto it would be a silent no-op.
        /// </summary>
        public bool SupportsPaintFinish()
        {
            // Checks the painters' shared materials, not the live instances, and a material
            // exposing only clearcoat does not count.
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.PaintManager == null || customizer.PaintManager.paints == null)
                return false;

            foreach (RCCP_VehicleUpgrade_Paint painter in customizer.PaintManager.paints)
            {
                if (painter == null || painter.paintMaterial == null)
                    continue;
                Material material = painter.paintMaterial;
                if (material.HasProperty(MetallicProperty) || material.HasProperty(SmoothnessProperty) || material.HasProperty(GlossinessProperty))
                    return true;
            }
            return false;
        }

        public void PreviewPaintFinish(float metallic, float smoothness, float clearcoatScale)
        {
            // The three values go straight to the instances. Clearcoat is a multiplier on the
            // shared material's coat, so 1 keeps the stock coat and 0 removes it.
            ApplyFinishInternal(metallic, smoothness, clearcoatScale, stock: false);
        }

        /// <summary>
        /// Restores the paint instances to the metallic and smoothness values of their shared
        /// painter materials, with the clearcoat unscaled.
        /// </summary>
        public void PreviewStockPaintFinish()
        {
            // The zeros are placeholders: in stock mode ApplyFinishInternal reads metallic and
            // smoothness from each shared material and ignores these arguments.
            ApplyFinishInternal(0f, 0f, 1f, stock: true);
        }

        /// <summary>
        /// The finish currently applied, read from the first painter instance that carries
        /// the properties. False means no instance exposes them at all.
        /// </summary>
        public bool TryGetAppliedFinish(out float metallic, out float smoothness)
        {
            // -1 marks a value as not found yet, so the first instance carrying each property
            // wins. Example: if instances have only _Glossiness at 0.8, the result is metallic 0,
            // smoothness 0.8, and true.
            float foundMetallic = -1f;
            float foundSmoothness = -1f;
            ForEachPaintInstance((instance, shared) =>
            {
                if (foundMetallic < 0f && instance.HasProperty(MetallicProperty))
                    foundMetallic = instance.GetFloat(MetallicProperty);
                if (foundSmoothness < 0f)
                {
                    if (instance.HasProperty(SmoothnessProperty))
                        foundSmoothness = instance.GetFloat(SmoothnessProperty);
                    else if (instance.HasProperty(GlossinessProperty))
                        foundSmoothness = instance.GetFloat(GlossinessProperty);
                }
            });
            // Clamping to 0 hides the -1 sentinel from callers; the return value tells whether
            // anything was found.
            metallic = Mathf.Max(0f, foundMetallic);
            smoothness = Mathf.Max(0f, foundSmoothness);
            return foundMetallic >= 0f || foundSmoothness >= 0f;
        }

        void ApplyFinishInternal(float metallic, float smoothness, float clearcoatScale, bool stock)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.PaintManager == null || customizer.PaintManager.paints == null)
                return;

            // A finish can be previewed with no body colour picked at all, in which case nothing
            // has materialized the instances yet. ForEachPaintInstance only visits instances that
            // exist, so make sure every painter has one first.
            if (!stock)
                foreach (RCCP_VehicleUpgrade_Paint painter in customizer.PaintManager.paints)
                    EnsurePainterInstanced(painter);

            // The clearcoat is always derived from the shared material, so repeated previews don't
            // compound: a shared coat of 1.0 with scale 0.5 gives 0.5 every time, never 0.25.
            ForEachPaintInstance((instance, shared) =>
            {
                // In stock mode each instance takes its own shared material's values. The literals
                // are fallbacks used only when the shared material lacks the property.
                float m = stock ? ReadFloat(shared, MetallicProperty, 0.22f) : metallic;
                float s = stock ? ReadFloat(shared, SmoothnessProperty, ReadFloat(shared, GlossinessProperty, 0.95f)) : smoothness;
                if (instance.HasProperty(MetallicProperty))
                    instance.SetFloat(MetallicProperty, m);
                if (instance.HasProperty(SmoothnessProperty))
                    instance.SetFloat(SmoothnessProperty, s);
                // Write the glossiness alias too so a shader keyed on it instead stays consistent.
                if (instance.HasProperty(GlossinessProperty))
                    instance.SetFloat(GlossinessProperty, s);
                // Scale the original coat rather than overwriting it.
                if (instance.HasProperty(ClearcoatProperty) && shared.HasProperty(ClearcoatProperty))
                    instance.SetFloat(ClearcoatProperty, shared.GetFloat(ClearcoatProperty) * (stock ? 1f : clearcoatScale));
            });
        }

        static float ReadFloat(Material material, string property, float fallback)
        {
            // Null-safe read, used for stock values where a missing material or property should
            // give the fallback instead of an error.
            return material != null && material.HasProperty(property) ? material.GetFloat(property) : fallback;
        }

        /// <summary>
        /// Makes sure one painter's "(Instance)" material exists on the vehicle: when a
        /// like-named, same-shader copy is already on a renderer nothing is done, otherwise
        /// the painter re-applies its current colour.
        /// </summary>
        void EnsurePainterInstanced(RCCP_VehicleUpgrade_Paint painter)
        {
            if (painter == null || painter.paintMaterial == null || boundVehicle == null)
                return;

            Material shared = painter.paintMaterial;
            // Unity names the per-renderer copy of a material after the original with "
            // (Instance)" appended, so matching that name and shader finds this painter's copies.
            string instanceName = shared.name + " (Instance)";
            // Start from the shared material's colour under the painter's colour property, or
            // white if it has none; a found instance's colour replaces this.
            Color color = shared.HasProperty(painter.id) ? shared.GetColor(painter.id) : Color.white;

            bool instanceFound = false;
            // The true argument includes inactive renderers, so hidden body parts count when
            // looking for an existing instance.
            foreach (MeshRenderer renderer in boundVehicle.GetComponentsInChildren<MeshRenderer>(true))
            {
                Material[] materials = renderer.sharedMaterials;
                for (int i = 0; i < materials.Length; i++)
                {
                    Material material = materials[i];
                    if (material == null || material == shared || material.shader != shared.shader || material.name != instanceName)
                        continue;
                    instanceFound = true;
                    color = material.HasProperty(painter.id) ? material.GetColor(painter.id) : color;
                    break;
                }
                if (instanceFound)
                    break;
            }

            // With no copy found, UpdatePaint is called with the shared colour so the finish has
            // an instance to write to without visibly changing the body colour.
            if (!instanceFound)
                painter.UpdatePaint(color);
        }

        /// <summary>
        /// Visits every like-named, same-shader "(Instance)" material on the vehicle's own
        /// renderers, paired with the painter's shared material.
        /// </summary>
        void ForEachPaintInstance(Action<Material, Material> visit)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.PaintManager == null || customizer.PaintManager.paints == null || boundVehicle == null)
                return;

            // Renderers are collected once and scanned for each painter. A slot is visited each
            // time it matches, and since the writes don't depend on earlier writes, repeat visits
            // give the same result.
            MeshRenderer[] renderers = boundVehicle.GetComponentsInChildren<MeshRenderer>(true);
            foreach (RCCP_VehicleUpgrade_Paint painter in customizer.PaintManager.paints)
            {
                if (painter == null || painter.paintMaterial == null)
                    continue;
                Material shared = painter.paintMaterial;
                string instanceName = shared.name + " (Instance)";
                foreach (MeshRenderer renderer in renderers)
                {
                    Material[] materials = renderer.sharedMaterials;
                    for (int i = 0; i < materials.Length; i++)
                    {
                        Material material = materials[i];
                        if (material == null || material == shared || material.shader != shared.shader || material.name != instanceName)
                            continue;
                        visit(material, shared);
                    }
                }
            }
        }

        // ------------------------------------------------------------------
        // Commit - the Save* methods persist to vehicle prefs; each has its own quirk
        // ------------------------------------------------------------------

        public void CommitPaint(Color color)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.PaintManager == null)
                return;
            // The saving Paint call, then Save below, persists the loadout; autoSave being paused
            // during a session does not block this explicit save.
            customizer.PaintManager.Paint(color);
            // Like the preview path, a mounted spoiler is painted only when paintSpoilers is set.
            if (customizer.SpoilerManager != null && customizer.SpoilerManager.paintSpoilers && customizer.SpoilerManager.spoilerIndex != -1)
                customizer.SpoilerManager.Paint(color);
            customizer.Save();
        }

        public void CommitWheel(int index)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.WheelManager == null)
                return;

            // Stock (-1) goes through UpdateWheel, not UpdateWheelWithoutSave, like every
            // other wheel commit.
            if (index >= GetWheelCount())
            {
                WarnOnce("wheel-index-commit", "[RCCP Tuner] Wheel index " + index + " is out of range — commit skipped.");
                return;
            }
            // Negative indices pass the upper-bound check and reach UpdateWheel.
            customizer.WheelManager.UpdateWheel(index);

            // Record the stock wheel in the loadout explicitly before saving.
            if (index < 0)
                customizer.GetLoadout().UpdateLoadout(customizer.WheelManager);

            customizer.Save();
            // After the save, the committed radii become the new cancel target. Outside a session
            // this does nothing.
            RebaselineWheelRadii();
        }

        public void CommitSpoiler(int index)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.SpoilerManager == null)
                return;

            if (index < 0)
            {
                // Removal goes through DisableAll, never Upgrade(-1).
                customizer.SpoilerManager.DisableAll();
                customizer.SpoilerManager.spoilerIndex = -1;
                // Upgrade is not called on removal, so the loadout is refreshed from the manager
                // before saving to record spoiler -1.
                customizer.GetLoadout().UpdateLoadout(customizer.SpoilerManager);
                customizer.Save();
                return;
            }
            if (index >= GetSpoilerCount())
            {
                WarnOnce("spoiler-index-commit", "[RCCP Tuner] Spoiler index " + index + " is out of range — commit skipped.");
                return;
            }
            // Commit for a valid index goes through the saving Upgrade, then an explicit Save.
            customizer.SpoilerManager.Upgrade(index);
            customizer.Save();
        }

        public void CommitSiren(int index)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.SirenManager == null)
                return;

            if (index < 0)
            {
                customizer.SirenManager.DisableAll();
                customizer.SirenManager.sirenIndex = -1;
                // Same as spoiler removal: disable, set -1, copy the manager state into the
                // loadout, then save.
                customizer.GetLoadout().UpdateLoadout(customizer.SirenManager);
                customizer.Save();
                return;
            }
            if (index >= GetSirenCount())
            {
                WarnOnce("siren-index-commit", "[RCCP Tuner] Siren index " + index + " is out of range — commit skipped.");
                return;
            }
            customizer.SirenManager.Upgrade(index);
            customizer.Save();
        }

        public void CommitDecal(RCCPT_DecalLocation location, Material material)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.DecalManager == null)
                return;

            // A material not in the vehicle's own decals array saves as -1.
            if (material != null && Array.IndexOf(GetDecalMaterials(), material) < 0)
            {
                WarnOnce("decal-foreign", "[RCCP Tuner] Decal material '" + material.name + "' is not in the vehicle's decals array — it would save as -1 and be lost on reload. Commit skipped.");
                return;
            }

            // A null material commits the manager's own decal_Null, matching what PreviewDecal
            // shows for null.
            customizer.DecalManager.Upgrade((int)location, material != null ? material : customizer.DecalManager.decal_Null);
            customizer.Save();
        }

        public void CommitNeon(Material material)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.NeonManager == null)
                return;

            if (material == null)
            {
                // Force the index to "none" after DisableAll before recording it.
                customizer.NeonManager.DisableAll();
                customizer.NeonManager.index = -1;
                customizer.GetLoadout().UpdateLoadout(customizer.NeonManager);
                customizer.Save();
                return;
            }

            // A neon must come from the vehicle's own neons array, because the loadout stores it
            // by index.
            if (Array.IndexOf(GetNeonMaterials(), material) < 0)
            {
                WarnOnce("neon-foreign", "[RCCP Tuner] Neon material '" + material.name + "' is not in the vehicle's neons array — commit skipped.");
                return;
            }
            // Valid neon goes through the saving Upgrade call and then Save.
            customizer.NeonManager.Upgrade(material);
            customizer.Save();
        }

        public void CommitUpgrade(RCCPT_UpgradeKind kind, int level)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.UpgradeManager == null)
                return;

            // Re-apply the committed levels of the other kinds, so previews of them are
            // not saved along with this one.
            RCCP_CustomizationLoadout loadout = customizer.GetLoadout();
            // Committed levels are read before any SetUpgradeAbsolute call, because UpdateLoadout
            // below copies the manager's state into the loadout. Example: committed engine 2,
            // previewed engine 4, commit brake 3: engine returns to 2 and the saved loadout holds
            // engine 2 and brake 3.
            int engineLevel = loadout.engineLevel;
            int brakeLevel = loadout.brakeLevel;
            int handlingLevel = loadout.handlingLevel;
            int speedLevel = loadout.speedLevel;

            if (kind != RCCPT_UpgradeKind.Engine) SetUpgradeAbsolute(RCCPT_UpgradeKind.Engine, engineLevel);
            if (kind != RCCPT_UpgradeKind.Brake) SetUpgradeAbsolute(RCCPT_UpgradeKind.Brake, brakeLevel);
            if (kind != RCCPT_UpgradeKind.Handling) SetUpgradeAbsolute(RCCPT_UpgradeKind.Handling, handlingLevel);
            if (kind != RCCPT_UpgradeKind.Speed) SetUpgradeAbsolute(RCCPT_UpgradeKind.Speed, speedLevel);
            // The committed kind is set last, so its level overrides nothing else and is what
            // UpdateLoadout records.
            SetUpgradeAbsolute(kind, level);

            loadout.UpdateLoadout(customizer.UpgradeManager);
            customizer.Save();
        }

        public void CommitTuningFloat(RCCPT_TuningFloatKind kind, float value)
        {
            // The value is applied first so that Save serializes it.
            ApplyTuningFloat(kind, value);
            // Loadout.UpdateLoadout has no tunables overload - SaveLoadout is the
            // only path that serializes customization data + loadout together.
            SaveLoadout();
        }

        public void CommitTuningColor(RCCPT_TuningColorKind kind, Color color)
        {
            ApplyTuningColor(kind, color);
            // Same order as the float commit: apply, then save.
            SaveLoadout();
        }

        // ------------------------------------------------------------------
        // Wheel radius session tracking
        // ------------------------------------------------------------------

        /// <summary>
        /// Open at editor entry: snapshots the controller's own live wheel radii and
        /// pauses autoSave - every preview apply would otherwise write prefs.
        /// Closed at editor exit. No-op when already open.
        /// </summary>
        public void BeginPreviewSession()
        {
            RCCP_Customizer customizer = Customizer;
            // A second Begin while open does nothing, so cachedAutoSave keeps the value from
            // before the first Begin and never holds the paused false.
            if (customizer == null || previewSessionOpen)
                return;

            previewSessionOpen = true;
            cachedAutoSave = customizer.autoSave;
            // Turning autoSave off keeps the WithoutSave preview calls from writing prefs through
            // the customizer.
            customizer.autoSave = false;

            // Snapshot taken at session start is the cancel target until a wheel commit
            // rebaselines it.
            SnapshotWheelRadii();
        }

        /// <summary>
        /// Re-snapshots the wheel radii while a session is open - call after every
        /// commit that changes the wheels, so a later cancel restores the committed radii.
        /// </summary>
        public void RebaselineWheelRadii()
        {
            // Outside a session there is no cancel to protect, so nothing is re-snapshotted.
            if (!previewSessionOpen)
                return;
            SnapshotWheelRadii();
        }

        void SnapshotWheelRadii()
        {
            // Cleared first so colliders no longer on the vehicle drop out of the cache.
            cachedWheelRadii.Clear();
            if (boundVehicle == null || boundVehicle.AllWheelColliders == null)
                return;

            foreach (RCCP_WheelCollider wheelCollider in boundVehicle.AllWheelColliders)
            {
                if (wheelCollider != null && wheelCollider.WheelCollider != null)
                    cachedWheelRadii[wheelCollider] = wheelCollider.WheelCollider.radius;
            }
        }

        /// <summary>
        /// Closes the session and restores autoSave. Pass restoreWheelRadii = true only at
        /// a genuine cancel; OnDestroy is not a reliable leave marker in the editor.
        /// </summary>
        public void EndPreviewSession(bool restoreWheelRadii)
        {
            if (!previewSessionOpen)
                return;

            // Cleared before the restores so a repeated End call does nothing.
            previewSessionOpen = false;

            RCCP_Customizer customizer = Customizer;
            // If the customizer is gone, autoSave can't be restored and only the flag is reset.
            if (customizer != null)
                customizer.autoSave = cachedAutoSave;

            if (restoreWheelRadii)
                RestoreWheelRadii();
        }

        public void RestoreWheelRadii()
        {
            // The cache is not cleared here, so the same radii can be restored again by a later
            // revert or cancel.
            foreach (KeyValuePair<RCCP_WheelCollider, float> entry in cachedWheelRadii)
            {
                // Wheels destroyed since the snapshot are skipped.
                if (entry.Key != null && entry.Key.WheelCollider != null)
                    entry.Key.WheelCollider.radius = entry.Value;
            }
        }

        // ------------------------------------------------------------------
        // Revert / Save / reset
        // ------------------------------------------------------------------

        /// <summary>
        /// Per-category restore to the loadout's last-committed values.
        /// Decal and Neon restore to whatever is actually committed, never to the
        /// "no decal" default.
        /// </summary>
        public void RevertToLoadout(RCCPT_Category category)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null)
                return;

            // Every branch reads committed values from this loadout and re-applies them through
            // the preview paths, so nothing is saved here.
            RCCP_CustomizationLoadout loadout = customizer.GetLoadout();
            switch (category)
            {
                case RCCPT_Category.Paint:
                    if (customizer.PaintManager != null)
                    {
                        // A pending throttled PreviewPaint must NOT land after this restore -
                        // it would resurrect an unsaved colour behind the committed one.
                        paintPending = false;
                        // Same alpha threshold as HasPaint. A committed colour is re-applied
                        // without saving; with no committed colour the manager's Restore is used
                        // instead.
                        if (loadout.paint.a > 0.01f)
                            customizer.PaintManager.PaintWithoutSave(loadout.paint);
                        else
                            customizer.PaintManager.Restore();
                    }
                    break;
                case RCCPT_Category.Wheels:
                    // PreviewWheel swaps the wheel but keeps the current radius, so the
                    // snapshotted radii are restored right after.
                    PreviewWheel(loadout.wheel);
                    RestoreWheelRadii();
                    break;
                case RCCPT_Category.Spoiler:
                    // A committed -1 takes PreviewSpoiler's removal path; a committed index
                    // remounts and repaints with the loadout colour.
                    PreviewSpoiler(loadout.spoiler);
                    break;
                case RCCPT_Category.Siren:
                    PreviewSiren(loadout.siren);
                    break;
                case RCCPT_Category.Decal:
                    // Per-location, not GetCurrentDecal() for one location - passing a single
                    // material to all four slots would stamp that decal everywhere.
                    if (customizer.DecalManager != null)
                    {
                        Material[] decals = GetDecalMaterials();
                        // Slots 0 to 3 map through the location cast; each slot gets its own
                        // committed decal, or null, which PreviewDecal turns into decal_Null.
                        for (int slot = 0; slot < 4; slot++)
                        {
                            int committedIndex = GetCommittedDecalIndex((RCCPT_DecalLocation)slot);
                            Material committed = committedIndex >= 0 && committedIndex < decals.Length ? decals[committedIndex] : null;
                            PreviewDecal((RCCPT_DecalLocation)slot, committed);
                        }
                    }
                    break;
                case RCCPT_Category.Neon:
                    // A null committed neon makes PreviewNeon disable the neon.
                    PreviewNeon(GetCurrentNeon());
                    break;
                case RCCPT_Category.Engine:
                    // Each upgrade kind is reverted alone, so reverting Engine leaves a previewed
                    // Brake level in place.
                    SetUpgradeAbsolute(RCCPT_UpgradeKind.Engine, loadout.engineLevel);
                    break;
                case RCCPT_Category.Brake:
                    SetUpgradeAbsolute(RCCPT_UpgradeKind.Brake, loadout.brakeLevel);
                    break;
                case RCCPT_Category.Handling:
                    SetUpgradeAbsolute(RCCPT_UpgradeKind.Handling, loadout.handlingLevel);
                    break;
                case RCCPT_Category.Speed:
                    SetUpgradeAbsolute(RCCPT_UpgradeKind.Speed, loadout.speedLevel);
                    break;
                case RCCPT_Category.Tuning:
                    // Tuning is restored only when the loadout holds initialized data; otherwise
                    // previewed tuning values stay as they are.
                    if (customizer.CustomizationManager != null && loadout.customizationData != null && loadout.customizationData.initialized)
                    {
                        RCCP_CustomizationData saved = loadout.customizationData;
                        ApplyTuningFloat(RCCPT_TuningFloatKind.FrontCamber, saved.cambersFront);
                        ApplyTuningFloat(RCCPT_TuningFloatKind.RearCamber, saved.cambersRear);
                        ApplyTuningFloat(RCCPT_TuningFloatKind.FrontSuspensionTarget, saved.suspensionTargetFront);
                        ApplyTuningFloat(RCCPT_TuningFloatKind.RearSuspensionTarget, saved.suspensionTargetRear);
                        ApplyTuningFloat(RCCPT_TuningFloatKind.FrontSuspensionDistance, saved.suspensionDistanceFront);
                        ApplyTuningFloat(RCCPT_TuningFloatKind.RearSuspensionDistance, saved.suspensionDistanceRear);
                        ApplyTuningFloat(RCCPT_TuningFloatKind.FrontSpringForce, saved.suspensionSpringForceFront);
                        ApplyTuningFloat(RCCPT_TuningFloatKind.RearSpringForce, saved.suspensionSpringForceRear);
                        ApplyTuningFloat(RCCPT_TuningFloatKind.FrontSpringDamper, saved.suspensionDamperFront);
                        ApplyTuningFloat(RCCPT_TuningFloatKind.RearSpringDamper, saved.suspensionDamperRear);
                        ApplyTuningColor(RCCPT_TuningColorKind.SmokeColor, saved.wheelSmokeColor);
                        ApplyTuningColor(RCCPT_TuningColorKind.HeadlightColor, saved.headlightColor);
                    }
                    break;
            }
        }

        public void RevertAllToLoadout()
        {
            // Paint runs first, which also drops any queued throttled colour before the other
            // categories are restored.
            RevertToLoadout(RCCPT_Category.Paint);
            RevertToLoadout(RCCPT_Category.Wheels);
            RevertToLoadout(RCCPT_Category.Spoiler);
            RevertToLoadout(RCCPT_Category.Siren);
            RevertToLoadout(RCCPT_Category.Decal);
            RevertToLoadout(RCCPT_Category.Neon);
            RevertToLoadout(RCCPT_Category.Engine);
            RevertToLoadout(RCCPT_Category.Brake);
            RevertToLoadout(RCCPT_Category.Handling);
            RevertToLoadout(RCCPT_Category.Speed);
            RevertToLoadout(RCCPT_Category.Tuning);
        }

        /// <summary>
        /// Save writes the customizer's current state, including any previews still applied.
        /// </summary>
        public void SaveLoadout()
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer != null)
                customizer.Save();
        }

        /// <summary>Delete revokes the persisted loadout, unlike Revert which only restores to it.</summary>
        public void ResetToStock()
        {
            // Delete acts on the persisted loadout through the customizer; the preview session and
            // radius cache are left as they are.
            RCCP_Customizer customizer = Customizer;
            if (customizer != null)
                customizer.Delete();
        }

        // ------------------------------------------------------------------
        // Private helpers
        // ------------------------------------------------------------------

        int GetCommittedDecalIndex(RCCPT_DecalLocation location)
        {
            // No null check here; every caller tests Customizer before calling.
            RCCP_CustomizationLoadout loadout = Customizer.GetLoadout();
            switch (location)
            {
                case RCCPT_DecalLocation.Front: return loadout.decalIndexFront;
                case RCCPT_DecalLocation.Back: return loadout.decalIndexBack;
                case RCCPT_DecalLocation.Left: return loadout.decalIndexLeft;
                case RCCPT_DecalLocation.Right: return loadout.decalIndexRight;
                default: return -1;
            }
        }

        void SetUpgradeAbsolute(RCCPT_UpgradeKind kind, int level)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.UpgradeManager == null)
                return;

            RCCP_VehicleUpgrade_UpgradeManager manager = customizer.UpgradeManager;
            // Out-of-range levels are clamped, so -2 becomes 0 and 9 becomes 5, the direct-write
            // branch.
            level = Mathf.Clamp(level, 0, MaxUpgradeLevel);

            switch (kind)
            {
                case RCCPT_UpgradeKind.Engine:
                    // Levels 0 to 4 go through the manager's WithoutSave method; level 5 is set on
                    // the component and applied with UpdateStats, and is skipped if that component
                    // is missing.
                    if (level < MaxUpgradeLevel)
                        manager.UpgradeEngineWithoutSave(level);
                    else if (manager.Engine != null)
                    {
                        // Level 5 is written on the component directly and applied with UpdateStats.
                        manager.Engine.EngineLevel = MaxUpgradeLevel;
                        manager.Engine.UpdateStats();
                    }
                    break;
                case RCCPT_UpgradeKind.Brake:
                    if (level < MaxUpgradeLevel)
                        manager.UpgradeBrakeWithoutSave(level);
                    else if (manager.Brake != null)
                    {
                        manager.Brake.BrakeLevel = MaxUpgradeLevel;
                        manager.Brake.UpdateStats();
                    }
                    break;
                case RCCPT_UpgradeKind.Handling:
                    if (level < MaxUpgradeLevel)
                        manager.UpgradeHandlingWithoutSave(level);
                    else if (manager.Handling != null)
                    {
                        manager.Handling.HandlingLevel = MaxUpgradeLevel;
                        manager.Handling.UpdateStats();
                    }
                    break;
                case RCCPT_UpgradeKind.Speed:
                    if (level < MaxUpgradeLevel)
                        manager.UpgradeSpeedWithoutSave(level);
                    else if (manager.Speed != null)
                    {
                        manager.Speed.SpeedLevel = MaxUpgradeLevel;
                        manager.Speed.UpdateStats();
                    }
                    break;
            }
        }

        void ApplyTuningFloat(RCCPT_TuningFloatKind kind, float value)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.CustomizationManager == null)
                return;

            RCCP_VehicleUpgrade_CustomizationManager manager = customizer.CustomizationManager;
            switch (kind)
            {
                case RCCPT_TuningFloatKind.FrontCamber: manager.SetFrontCambers(value); break;
                case RCCPT_TuningFloatKind.RearCamber: manager.SetRearCambers(value); break;
                // Suspension targets are clamped to 0..1, so 1.3 is applied as 1 and -0.2 as 0;
                // cambers, spring force and damper pass through unclamped.
                case RCCPT_TuningFloatKind.FrontSuspensionTarget: manager.SetFrontSuspensionsTargetPos(Mathf.Clamp01(value)); break;
                case RCCPT_TuningFloatKind.RearSuspensionTarget: manager.SetRearSuspensionsTargetPos(Mathf.Clamp01(value)); break;
                // Distances below MinSuspensionDistance are raised to it.
                case RCCPT_TuningFloatKind.FrontSuspensionDistance: manager.SetFrontSuspensionsDistances(Mathf.Max(MinSuspensionDistance, value)); break;
                case RCCPT_TuningFloatKind.RearSuspensionDistance: manager.SetRearSuspensionsDistances(Mathf.Max(MinSuspensionDistance, value)); break;
                case RCCPT_TuningFloatKind.FrontSpringForce: manager.SetFrontSuspensionsSpringForce(value); break;
                case RCCPT_TuningFloatKind.RearSpringForce: manager.SetRearSuspensionsSpringForce(value); break;
                case RCCPT_TuningFloatKind.FrontSpringDamper: manager.SetFrontSuspensionsSpringDamper(value); break;
                case RCCPT_TuningFloatKind.RearSpringDamper: manager.SetRearSuspensionsSpringDamper(value); break;
            }
        }

        void ApplyTuningColor(RCCPT_TuningColorKind kind, Color color)
        {
            RCCP_Customizer customizer = Customizer;
            if (customizer == null || customizer.CustomizationManager == null)
                return;

            // Any kind other than SmokeColor sets the headlight colour.
            if (kind == RCCPT_TuningColorKind.SmokeColor)
                customizer.CustomizationManager.SetSmokeColor(color);
            else
                customizer.CustomizationManager.SetHeadlightsColor(color);
        }

        void WarnOnce(string key, string message)
        {
            // HashSet.Add returns false for a key already present, so each key logs at most once
            // per binding.
            if (warnedOnce.Add(key))
                Debug.LogWarning(message);
        }
    }
}
