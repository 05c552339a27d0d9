using System.Collections.Generic;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Scene entry point for the shop. Put this on ONE object in a scene that contains an
    /// RCCP_CarController to get a full shop: open/close, money and ownership persistence,
    /// HUD hiding and gameplay camera/canvas handoff.
    ///
    /// OPEN/CLOSE is YOUR existing button's job: just call <see cref="OpenGarage()"/> from its OnClick.
    ///
    /// Several cars? Call OpenGarage(vehicle) on the one to tune. Otherwise the explicit vehicle wins,
    /// then the scene's active player vehicle, then the first car in the scene.
    /// </summary>
    [DefaultExecutionOrder(-20)]
    [AddComponentMenu("ValvoLor Games/RCCP Tuner/RCCPT Tuner Controller")]
    public class RCCPT_TunerController : MonoBehaviour
    {
        private static RCCPT_TunerController instance;
        public static RCCPT_TunerController Instance
        {
            get
            {
                // Resolves lazily by scene search, so callers that run before this object's Awake
                // still find the controller.
                if (instance == null) instance = FindAnyObjectByType<RCCPT_TunerController>();
                return instance;
            }
        }

        /// <summary>True while the garage is open - any host object can poll this.</summary>
        public static bool IsActive { get; private set; }

        /// <summary>
        /// Clears statics at subsystem registration so that, with domain reload disabled, a stale
        /// instance or an open flag never carries over between play sessions.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            instance = null;
            IsActive = false;
        }

        #region Inspector

        [Header("Scene Overrides (empty = project settings defaults)")]
        [Tooltip("Catalog set driving this scene's garage contents. Empty = RCCPT_Settings.defaultCatalogSet.")]
        public RCCPT_CatalogSet catalogSetOverride;
        [Tooltip("Economy config (starting balance, price scaling, economy master toggle). Empty = RCCPT_Settings.economyConfig.")]
        public RCCPT_EconomyConfig economyOverride;
        [Tooltip("Visual theme applied to the garage canvas. Empty = RCCPT_Settings.theme.")]
        public RCCPT_Theme themeOverride;
        [Tooltip("Per-category camera framing library used by the camera director. Empty = RCCPT_Settings.shotLibrary.")]
        public RCCPT_ShotLibrary shotLibraryOverride;
        [Tooltip("Pre-placed camera director (author its garage camera, FOV and input settings in the scene). Empty = the first RCCPT_CameraDirector found in the scene, else one is spawned at runtime.")]
        public RCCPT_CameraDirector cameraDirector;
        [Tooltip("Explicit target vehicle. Empty = the scene manager's active player vehicle, else a one-shot scene scan.")]
        public RCCP_CarController explicitVehicle;
        [Tooltip("Open the garage automatically on scene start (demo/showroom scenes).")]
        public bool openOnStart;

        [Header("Gameplay Camera & Canvas (disabled while the garage is open, enabled on exit)")]
        [Tooltip("RCCP gameplay camera to enable after leaving the garage (so the vehicle is drivable with a follow camera). Empty = the first RCCP_Camera found in the scene, inactive objects included.")]
        public RCCP_Camera rccpCamera;
        [Tooltip("RCCP gameplay UI canvas (the RCCP_UIManager root, RCCP_Canvas) to enable after leaving the garage. Empty = the first RCCP_UIManager found in the scene, inactive objects included.")]
        public RCCP_UIManager rccpCanvas;

        [Header("HUD Hiding (extra roots on top of RCCP's dashboard + mobile controllers)")]
        [Tooltip("Extra UI roots deactivated while the garage is open and restored to their exact prior state on close. RCCP's own dashboard and mobile controllers are handled automatically.")]
        public List<GameObject> additionalHudRootsToHide = new List<GameObject>();

        [Header("Post-Exit Vehicle Handoff (off = restore the exact pre-garage state)")]
        [Tooltip("Register the vehicle as RCCP's active player vehicle after leaving the garage.")]
        public bool registerAsPlayerAfterExit;
        [Tooltip("Start the engine after leaving the garage, even if it was off on entry.")]
        public bool startEngineAfterExit;
        [Tooltip("Enable driving inputs after leaving the garage, even if they were disabled on entry.")]
        public bool enableInputsAfterExit;

        #endregion

        #region Services

        private RCCPT_SaveSystem saveSystem;
        private RCCPT_Wallet wallet;
        private RCCPT_OwnershipStore ownership;
        private RCCPT_CheckoutService checkoutService;
        private RCCPT_CustomizerAdapter adapter;
        private RCCPT_TunerSession session;

        private bool runtimeEconomyEnabled = true;
        private RCCPT_CameraDirector director;
        private bool directorWasSpawned;
        private RCCP_Camera resolvedGameplayCamera;
        private RCCP_UIManager resolvedGameplayCanvas;
        private readonly List<GameObject> hiddenHudRoots = new List<GameObject>();
        private readonly List<bool> hiddenHudPriorStates = new List<bool>();
        private bool snapMobileControllerEnabled;
        private bool mobileSettingTouched;

        public RCCPT_TunerSession Session => session;
        public RCCPT_CustomizerAdapter Adapter => adapter;
        public RCCPT_Wallet Wallet => wallet;
        public RCCPT_OwnershipStore Ownership => ownership;
        public RCCPT_CheckoutService Checkout => checkoutService;
        public RCCPT_CameraDirector Director => director;

        /// <summary>Effective catalog set: the scene override, else the project-settings default.</summary>
        public RCCPT_CatalogSet Catalogs =>
            catalogSetOverride != null ? catalogSetOverride : RCCPT_Settings.Instance != null ? RCCPT_Settings.Instance.defaultCatalogSet : null;
        /// <summary>Effective economy config: the scene override, else the project-settings default.</summary>
        public RCCPT_EconomyConfig Economy =>
            economyOverride != null ? economyOverride : RCCPT_Settings.Instance != null ? RCCPT_Settings.Instance.economyConfig : null;
        /// <summary>Effective visual theme: the scene override, else the project-settings default.</summary>
        public RCCPT_Theme Theme =>
            themeOverride != null ? themeOverride : RCCPT_Settings.Instance != null ? RCCPT_Settings.Instance.theme : null;
        /// <summary>Effective camera shot library: the scene override, else the project-settings default.</summary>
        public RCCPT_ShotLibrary Shots =>
            shotLibraryOverride != null ? shotLibraryOverride : RCCPT_Settings.Instance != null ? RCCPT_Settings.Instance.shotLibrary : null;

        /// <summary>Fires after the garage opens (camera taken over).</summary>
        public event System.Action OnGarageOpened;
        /// <summary>Fires after the garage closes (camera released, session cleared).</summary>
        public event System.Action OnGarageClosed;
        /// <summary>Fires whenever a specific vehicle is bound to the garage.</summary>
        public event System.Action<RCCP_CarController> OnVehicleBound;

        #endregion

        #region Lifecycle

        private void Awake()
        {
            if (instance == null) instance = this;

            RCCPT_Settings settings = RCCPT_Settings.Instance;
            // The backend is fixed at Awake; changing the settings flag later has no effect until
            // the scene loads again.
            IRCCPT_SaveBackend backend = settings != null && settings.useJsonFileBackend
                ? new RCCPT_JsonFileBackend(RCCPT_JsonFileBackend.DefaultFileName)
                : new RCCPT_PlayerPrefsBackend(RCCPT_PlayerPrefsBackend.DefaultKey);

            saveSystem = new RCCPT_SaveSystem(backend);
            wallet = new RCCPT_Wallet(saveSystem);
            ownership = new RCCPT_OwnershipStore(saveSystem);

            // Captures the config toggle once; SetEconomyEnabled can override it at runtime, and
            // checkout requires both the runtime flag and the config flag.
            runtimeEconomyEnabled = Economy == null || Economy.economyEnabled;
            checkoutService = new RCCPT_CheckoutService(
                wallet, ownership,
                (int price) => Economy != null ? Economy.GetEffectivePrice(price) : price,
                () => runtimeEconomyEnabled && (Economy == null || Economy.economyEnabled),
                () => saveSystem.Persist());

            adapter = new RCCPT_CustomizerAdapter();
            session = new RCCPT_TunerSession(adapter, checkoutService, Economy);
            session.OwnershipForReconcile = (guid, kind, level) => ownership.SetVehicleUpgradeLevel(guid, kind, level);
            session.PaintFinishRead = (guid) => ownership.GetVehiclePaintFinish(guid);
            session.PaintFinishWrite = (guid, entry) =>
            {
                // Ownership stores an "is custom" flag, which is the inverse of the entry's stock
                // flag.
                ownership.SetVehiclePaintFinish(guid,
                    !entry.finishStockPayload, entry.metallicPayload,
                    entry.smoothnessPayload, entry.clearcoatPayload, entry.entryId);
                // Finish changes are saved immediately instead of waiting for checkout.
                saveSystem.Persist();
            };

            // Runs after the services are built so the first Persist writes through the chosen
            // backend.
            SeedStartingBalanceIfNeeded();
        }

        private void Start()
        {
            if (openOnStart) OpenGarage();
        }

        /// <summary>
        /// Runs early (negative script order) and keeps the garage vehicle parked every frame:
        /// driving inputs off and engine off while the garage is open.
        /// </summary>
        private void Update()
        {
            // Skips all work while closed, so a parked vehicle is only forced idle during a
            // session.
            if (session == null || session.CurrentState == RCCPT_TunerSession.State.Closed) return;

            adapter.Update();

            if (session.Vehicle == null)
            {
                Debug.LogWarning("[RCCP Tuner] The garage vehicle was destroyed mid-session — closing.");
                // Discards the cart so a destroyed car never leaves staged items or the hidden HUD
                // behind.
                CloseGarageInternal(discard: true);
                return;
            }

            // Re-applied every frame because other scripts may turn control or the engine back on
            // while the garage is open.
            if (session.Vehicle.canControl)
                global::RCCP.SetControl(session.Vehicle, false);

            if (session.Vehicle.Engine != null && session.Vehicle.Engine.engineRunning)
                global::RCCP.SetEngine(session.Vehicle, false);
        }

        private void OnDestroy()
        {
            // Closing on destroy brings back the HUD, the camera and the mobile setting if the
            // scene unloads mid-session.
            if (session != null && session.CurrentState != RCCPT_TunerSession.State.Closed)
                CloseGarageInternal(discard: true);
            if (instance == this) instance = null;
        }

        #endregion

        #region Public API

        /// <summary>Open the garage on the resolved target vehicle.</summary>
        public void OpenGarage()
        {
            OpenGarage(ResolveTargetVehicle());
        }

        /// <summary>Open the garage on a specific vehicle (world shop markers with per-car identity).</summary>
        public void OpenGarage(RCCP_CarController vehicle)
        {
            // IsActive makes repeat opens a no-op; session is null only before Awake.
            if (IsActive || session == null) return;

            if (vehicle == null)
            {
                Debug.LogWarning("[RCCP Tuner] No vehicle found to open the garage on.");
                return;
            }

            if (Catalogs == null)
                Debug.LogWarning("[RCCP Tuner] No catalog set assigned — the garage will open empty. Assign one on this controller (Catalog Set Override) or as the project default on RCCPT_Settings. The demo set at Assets/RCCP Tuner/Demo/Catalogs/RCCPT_DemoCatalogSet.asset works for testing.", this);

            RCCPT_VehicleId vehicleId = EnsureVehicleId(vehicle);

            // If Open refuses, nothing has been halted or hidden yet, so there is no state to roll
            // back.
            if (!session.Open(vehicle, vehicleId.Guid, Catalogs)) return;

            // Halting, hiding the HUD and taking over the camera happen only after the session
            // opens successfully.
            HaltVehicle(vehicle);
            HideHud();

            // The camera director takes over the camera for the garage and follows category changes.
            director = ResolveDirector();
            // ResolveDirector never returns null, so the later null checks always pass.
            director.TakeOver(vehicle, Shots);
            if (director != null) session.OnCategoryChanged += director.SetCategory;
            if (director != null) director.SetCategory(session.CurrentCategory);

            DisableGameplayCameraAndCanvas();

            // Set only after the takeover succeeds, so listeners polling IsActive see a fully open
            // garage.
            IsActive = true;

            OnVehicleBound?.Invoke(vehicle);
            OnGarageOpened?.Invoke();
        }

        /// <summary>Close the garage, discarding anything still in the cart.</summary>
        public void CloseGarage()
        {
            CloseGarageInternal(discard: true);
        }

        /// <summary>Debug/console income for demos - bypasses the economy switch (earning always works).</summary>
        public void AddCurrency(int amount)
        {
            // Saves right away, so debug income survives even if the garage is never closed.
            wallet.Earn(amount);
            saveSystem.Persist();
        }

        /// <summary>Turns the runtime economy switch on or off and refreshes wallet and ownership listeners.</summary>
        public void SetEconomyEnabled(bool state)
        {
            runtimeEconomyEnabled = state;
            wallet.RaiseChanged();
            ownership.RaiseChanged();
        }

        /// <summary>Debug "Reset Car": clear the cart and restore the vehicle to stock.</summary>
        public void ResetVehicleToStock()
        {
            if (session == null || session.CurrentState == RCCPT_TunerSession.State.Closed) return;

            // Clearing first and projecting after re-applies whatever the session still shows over
            // the stock car.
            session.ClearCart();
            adapter.ResetToStock();
            session.ProjectCartOntoVehicle();
        }

        /// <summary>Debug "Reset Progress": full save wipe back to a fresh install.</summary>
        public void ResetProgress()
        {
            saveSystem.Wipe();
            // Wipe leaves the save uninitialized, so the starting balance is seeded again, as on a
            // fresh install.
            SeedStartingBalanceIfNeeded();
            wallet.RaiseChanged();
            ownership.RaiseChanged();
        }

        #endregion

        #region Close / finish

        private void CloseGarageInternal(bool discard)
        {
            if (session == null || session.CurrentState == RCCPT_TunerSession.State.Closed) return;

            RCCP_CarController exitingVehicle = session.Vehicle;

            // The director is released and unsubscribed before the session closes so category
            // events during close don't move a released camera.
            if (director != null)
            {
                session.OnCategoryChanged -= director.SetCategory;
                director.Release();
                // Only a director this controller spawned is destroyed; pre-placed ones are kept
                // for the next open.
                if (directorWasSpawned) Destroy(director.gameObject);
                director = null;
            }

            // Close first so the vehicle is restored before the HUD, camera and canvas come back.
            session.Close(discard);

            RestoreHud();
            EnableGameplayCameraAndCanvas(exitingVehicle);
            ApplyPostExitHandoff(exitingVehicle);

            IsActive = false;
            OnGarageClosed?.Invoke();
        }

        /// <summary>
        /// After Close() has already fully restored the vehicle, optional opt-in re-enable toggles
        /// for the common "garage is over, hand the car to the player" scenario. All default off -
        /// each toggle is independent, and with all off the vehicle is exactly as it was pre-open.
        /// </summary>
        private void ApplyPostExitHandoff(RCCP_CarController vehicle)
        {
            if (vehicle == null) return;

            // Each toggle is applied after Close has restored the vehicle, so it overrides the
            // restored state.
            if (enableInputsAfterExit) global::RCCP.SetControl(vehicle, true);
            if (startEngineAfterExit) global::RCCP.SetEngine(vehicle, true);
            if (registerAsPlayerAfterExit) global::RCCP.RegisterPlayerVehicle(vehicle);
        }

        #endregion

        #region Helpers

        private RCCPT_CameraDirector ResolveDirector()
        {
            // Reset on every open so a director spawned earlier is not mistaken for one that needs
            // destroying now.
            directorWasSpawned = false;

            // The inspector reference wins; otherwise any director in the scene, and only when
            // none exists is one spawned.
            RCCPT_CameraDirector resolved = cameraDirector != null ? cameraDirector : FindAnyObjectByType<RCCPT_CameraDirector>();
            if (resolved == null)
            {
                GameObject spawned = new GameObject("RCCPT_CameraDirector");
                resolved = spawned.AddComponent<RCCPT_CameraDirector>();
                directorWasSpawned = true;
            }
            else if (!resolved.gameObject.activeSelf)
            {
                // A pre-placed director may start disabled; activate it now that a garage opens.
                resolved.gameObject.SetActive(true);
            }

            return resolved;
        }

        private RCCP_CarController ResolveTargetVehicle()
        {
            if (explicitVehicle != null) return explicitVehicle;

            if (RCCP_SceneManager.Instance != null && RCCP_SceneManager.Instance.activePlayerVehicle != null)
                return RCCP_SceneManager.Instance.activePlayerVehicle;

            return FindAnyObjectByType<RCCP_CarController>();
        }

        private RCCPT_VehicleId EnsureVehicleId(RCCP_CarController vehicle)
        {
            // Includes inactive children, so an existing id on a disabled child is reused instead
            // of adding a second one.
            RCCPT_VehicleId vehicleId = vehicle.GetComponentInChildren<RCCPT_VehicleId>(true);
            if (vehicleId == null) vehicleId = vehicle.gameObject.AddComponent<RCCPT_VehicleId>();

            // Runs on every open so duplicated prefabs that share a GUID get separated before
            // ownership is keyed on it.
            vehicleId.EnsureValidAndUnique();

            vehicleId.ApplyToCustomizer();

            return vehicleId;
        }

        private void HaltVehicle(RCCP_CarController vehicle)
        {
            // Kinematic bodies are skipped; teleporting onto the current pose with the final flag
            // set is the step that halts the car.
            if (vehicle == null || vehicle.Rigid == null || vehicle.Rigid.isKinematic) return;

            Transform veh = vehicle.transform;
            global::RCCP.Transport(vehicle, veh.position, veh.rotation, true);
        }

        private void SeedStartingBalanceIfNeeded()
        {
            if (saveSystem.Data.initialized) return;

            saveSystem.Data.initialized = true;
            // 25000 is the balance used when no economy config exists.
            saveSystem.Data.balance = Economy != null ? Economy.startingBalance : 25000;
            saveSystem.Persist();
        }

        private void DisableGameplayCameraAndCanvas()
        {
            // Includes inactive objects, so a camera that is already disabled is still found and
            // re-enabled on close.
            resolvedGameplayCamera = rccpCamera != null ? rccpCamera : FindAnyObjectByType<RCCP_Camera>(FindObjectsInactive.Include);
            resolvedGameplayCanvas = rccpCanvas != null ? rccpCanvas : FindAnyObjectByType<RCCP_UIManager>(FindObjectsInactive.Include);

            // Only objects that were active are turned off, yet close re-enables them regardless
            // of their prior state.
            if (resolvedGameplayCamera != null && resolvedGameplayCamera.gameObject.activeSelf)
                resolvedGameplayCamera.gameObject.SetActive(false);

            if (resolvedGameplayCanvas != null && resolvedGameplayCanvas.gameObject.activeSelf)
                resolvedGameplayCanvas.gameObject.SetActive(false);
        }

        private void EnableGameplayCameraAndCanvas(RCCP_CarController exitingVehicle)
        {
            if (resolvedGameplayCamera != null)
            {
                if (!resolvedGameplayCamera.gameObject.activeSelf)
                    resolvedGameplayCamera.gameObject.SetActive(true);

                // Fallback: rebind the gameplay camera to the exiting vehicle if it has no target.
                if (exitingVehicle != null &&
                    (resolvedGameplayCamera.cameraTarget == null ||
                     resolvedGameplayCamera.cameraTarget.playerVehicle == null))
                {
                    resolvedGameplayCamera.SetTarget(exitingVehicle);
                }
            }

            if (resolvedGameplayCanvas != null)
            {
                if (!resolvedGameplayCanvas.gameObject.activeSelf)
                    resolvedGameplayCanvas.gameObject.SetActive(true);

                // Avoid two active EventSystems once the gameplay canvas is back.
                DisableDuplicateEventSystems(resolvedGameplayCanvas.transform);
            }

            // References are cleared so the next open searches again and never reuses objects from
            // an old scene.
            resolvedGameplayCamera = null;
            resolvedGameplayCanvas = null;
        }

        /// <summary>Disables the EventSystems INSIDE <paramref name="canvasRoot"/> when another EventSystem
        /// exists outside it. No-op when every EventSystem lives under the canvas.</summary>
        private void DisableDuplicateEventSystems(Transform canvasRoot)
        {
            UnityEngine.EventSystems.EventSystem[] all = FindObjectsByType<UnityEngine.EventSystems.EventSystem>(FindObjectsSortMode.None);

            bool hasForeign = false;
            // The search for an EventSystem outside the canvas stops at the first one found.
            for (int i = 0; i < all.Length; i++)
                if (!all[i].transform.IsChildOf(canvasRoot)) { hasForeign = true; break; }

            if (!hasForeign) return;

            // Only EventSystems under the canvas are turned off; one outside it is always kept.
            for (int i = 0; i < all.Length; i++)
                if (all[i].transform.IsChildOf(canvasRoot))
                    all[i].gameObject.SetActive(false);
        }

        private void HideHud()
        {
            // The lists are cleared at the start, so the hidden roots come only from this open.
            hiddenHudRoots.Clear();
            hiddenHudPriorStates.Clear();

            RCCPT_Settings settings = RCCPT_Settings.Instance;
            // With the setting off, nothing is hidden and the mobile setting is untouched, so
            // RestoreHud does nothing.
            if (settings == null || !settings.hideRCCPHudWhileOpen) return;

            RCCP_UIManager uiManager = RCCP_UIManager.Instance;
            if (uiManager != null)
            {
                CollectHudRoot(uiManager.dashboard);
                CollectHudRoot(uiManager.mobileControllers);
            }

            for (int i = 0; i < additionalHudRootsToHide.Count; i++)
                CollectHudRoot(additionalHudRootsToHide[i]);

            // Turn the mobile controller setting off too, so the mobile controls stay hidden while open.
            RCCP_Settings rccpSettings = RCCP_RuntimeSettings.RCCPSettingsInstance;
            if (rccpSettings != null)
            {
                // The prior value is saved so RestoreHud can put back the exact setting.
                snapMobileControllerEnabled = rccpSettings.mobileControllerEnabled;
                rccpSettings.mobileControllerEnabled = false;
                mobileSettingTouched = true;
            }
        }

        private void CollectHudRoot(GameObject root)
        {
            // Duplicates are skipped, so a root listed twice keeps its first prior state and is
            // not recorded as already inactive.
            if (root == null || hiddenHudRoots.Contains(root)) return;
            // hiddenHudRoots and hiddenHudPriorStates are parallel lists and must always be added
            // to and cleared together.
            hiddenHudRoots.Add(root);
            hiddenHudPriorStates.Add(root.activeSelf);
            root.SetActive(false);
        }

        private void RestoreHud()
        {
            for (int i = 0; i < hiddenHudRoots.Count; i++)
            {
                // Roots destroyed while the garage was open are skipped.
                if (hiddenHudRoots[i] != null)
                    hiddenHudRoots[i].SetActive(hiddenHudPriorStates[i]);
            }

            hiddenHudRoots.Clear();
            hiddenHudPriorStates.Clear();

            if (mobileSettingTouched)
            {
                RCCP_Settings rccpSettings = RCCP_RuntimeSettings.RCCPSettingsInstance;
                if (rccpSettings != null)
                    rccpSettings.mobileControllerEnabled = snapMobileControllerEnabled;
                mobileSettingTouched = false;
            }
        }

        #endregion

    }
}
