using QualeVo.RCCP.Garage;
using UnityEngine;
using UnityEngine.EventSystems;

namespace QualeVo.RCCP.Tuner
{

    /// <summary>
    /// Coordinator for the in-game garage overlay. Holds references to every HUD panel,
    /// shows the overlay root while the garage is open, binds the panels to the current
    /// RCCPT_TunerSession, runs the open/close animations and locks browsing while the
    /// cart drawer is open.
    /// </summary>
    [AddComponentMenu("ValvoLor Games/RCCP Tuner/RCCPT Tuner UI")]
    public class RCCPT_TunerUI : RCCPT_UIComponent
    {

        [Header("Panel References (wired by the canvas builder)")]
        [Tooltip("Whole overlay root — active only while the garage is open.")]
        public GameObject contentRoot;
        [Tooltip("Top bar panel.")]
        public RCCPT_TopBar topBar;
        [Tooltip("Category rail panel.")]
        public RCCPT_CategoryRail categoryRail;
        [Tooltip("Item strip panel.")]
        public RCCPT_ItemStrip itemStrip;
        [Tooltip("Stat bars panel.")]
        public RCCPT_StatPanel statPanel;
        [Tooltip("Hover description panel.")]
        public RCCPT_InfoPanel infoPanel;
        [Tooltip("Tuning content panel.")]
        public RCCPT_TuningPanel tuningPanel;
        [Tooltip("Cart drawer panel.")]
        public RCCPT_CartDrawer cartDrawer;
        [Tooltip("Alpha applied to the locked groups while the cart is open.")]
        [Range(0f, 1f)]
        public float lockedAlpha = 0.45f;

        [Header("Motion (wired by the canvas builder; empty = instant)")]
        [Tooltip("Regions animated on open, in stagger order (top bar → rail → strip → stat panel).")]
        public RCCPT_PanelAnimator[] introPanels = new RCCPT_PanelAnimator[0];

        [Tooltip("Toast notifier.")]
        public RCCPT_Toast toast;

        [Header("Browsing lock (cart open = modal)")]
        [Tooltip("Dimmed + input-locked while the cart drawer is open.")]
        public CanvasGroup stripGroup;
        [Tooltip("Dimmed + input-locked while the cart drawer is open.")]
        public CanvasGroup railGroup;
        [Tooltip("Dimmed + input-locked while the cart drawer is open.")]
        public CanvasGroup tuningGroup;
        [Tooltip("'Close the cart to continue browsing' hint root.")]
        public GameObject lockHintRoot;

        private RCCPT_TunerController boundController;
        private CanvasGroup rootGroup;
        private float closeFadeRemaining = -1f;
        private float closeFadeDuration;

        // ------------------------------------------------------------------ lifecycle

        private void Start()
        {
            // Makes sure an EventSystem exists before the overlay is shown; without one the
            // buttons get no clicks.
            EnsureEventSystem();

            // The overlay starts hidden even if the scene saved it active; it is shown only by
            // HandleGarageOpened.
            if (contentRoot != null)
                contentRoot.SetActive(false);

            TryBindController();
        }

        /// <summary>
        /// Runs the close fade on the overlay root's CanvasGroup and hides the root when it
        /// ends. Retries the controller bind until one exists.
        /// </summary>
        private void Update()
        {
            // The controller singleton may appear after Start, so binding is retried every frame
            // until one is found.
            if (boundController == null)
                TryBindController();

            // The close fade only counts down while it is positive; -1 means no fade is running.
            if (closeFadeRemaining > 0f)
            {
                // Unscaled delta time lets the fade finish while the game is paused.
                closeFadeRemaining -= Time.unscaledDeltaTime;
                if (rootGroup != null)
                    rootGroup.alpha = Mathf.Clamp01(closeFadeRemaining / closeFadeDuration);
                if (closeFadeRemaining <= 0f)
                {
                    closeFadeRemaining = -1f;
                    if (contentRoot != null) contentRoot.SetActive(false);
                    // Restores alpha and input once the root is hidden, so the next open starts
                    // fully visible and clickable.
                    if (rootGroup != null) { rootGroup.alpha = 1f; rootGroup.blocksRaycasts = true; rootGroup.interactable = true; }
                }
            }
        }

        private void OnDestroy()
        {
            RCCPT_TunerSession session = Session;
            if (session != null) session.OnProjectionChanged -= RefreshBrowsingLock;

            if (boundController != null)
            {
                boundController.OnGarageOpened -= HandleGarageOpened;
                boundController.OnGarageClosed -= HandleGarageClosed;
                boundController = null;
            }
        }

        /// <summary>Finds the controller singleton and subscribes; handles an already-open garage.</summary>
        private void TryBindController()
        {
            RCCPT_TunerController controller = RCCPT_TunerController.Instance;
            if (controller == null) return;

            boundController = controller;
            // Runs once, because boundController is set just above. That keeps the Update retry
            // from stacking these subscriptions.
            controller.OnGarageOpened += HandleGarageOpened;
            controller.OnGarageClosed += HandleGarageClosed;

            // A garage that was already open before this bound would otherwise never show the
            // overlay.
            if (RCCPT_TunerController.IsActive)
                HandleGarageOpened();
        }

        // ------------------------------------------------------------------ open / close

        /// <summary>
        /// Garage overlay went up: show contentRoot, apply the theme and re-bind the HUD
        /// panels to the fresh session.
        /// </summary>
        private void HandleGarageOpened()
        {
            if (contentRoot != null)
                contentRoot.SetActive(true);

            ApplyTheme();

            RCCPT_TunerSession session = Session;
            if (session == null) return;

            if (topBar != null) topBar.Bind(session);
            if (categoryRail != null) categoryRail.Bind(session);
            if (itemStrip != null) itemStrip.Bind(session);
            if (statPanel != null) statPanel.Bind(session);
            if (tuningPanel != null) tuningPanel.Bind(session);
            if (cartDrawer != null) cartDrawer.Bind(session);
            if (toast != null) toast.Bind(session);

            // HandleGarageClosed removes this handler, so each open adds it once per session.
            session.OnProjectionChanged += RefreshBrowsingLock;
            RefreshBrowsingLock();

            // A close fade still running from a rapid close and reopen would otherwise hide the
            // root over an open garage.
            closeFadeRemaining = -1f;   // cancel any running close fade (rapid toggle)
            EnsureRootGroup();
            if (rootGroup != null) { rootGroup.alpha = 1f; rootGroup.blocksRaycasts = true; rootGroup.interactable = true; }

            // Intro: panels cascade in. Instant when the theme disables animations.
            RCCPT_Theme theme = Theme;
            bool animate = theme == null || theme.enableAnimations;
            float stagger = theme != null ? theme.panelStagger : 0.05f;
            if (introPanels != null)
            {
                for (int i = 0; i < introPanels.Length; i++)
                {
                    if (introPanels[i] == null) continue;
                    // Panel i starts i × stagger seconds late. With the 0.05 default, the fourth
                    // panel starts after 0.15 s.
                    if (animate) introPanels[i].PlayIn(i * stagger);
                    else introPanels[i].SnapVisible();
                }
            }
        }

        /// <summary>
        /// Garage overlay going down: detach the session events and, when the theme fades,
        /// run the close animation — Update finishes it and hides the root. A rapid reopen
        /// cancels the fade (<see cref="HandleGarageOpened"/>), so contentRoot is never
        /// hidden over an open garage.
        /// </summary>
        private void HandleGarageClosed()
        {
            RCCPT_TunerSession session = Session;
            if (session != null) session.OnProjectionChanged -= RefreshBrowsingLock;

            if (contentRoot == null) return;

            RCCPT_Theme theme = Theme;
            // Hides the root at once when animations are off or the root is already hidden; no
            // fade runs.
            if ((theme != null && !theme.enableAnimations) || !contentRoot.activeSelf)
            {
                contentRoot.SetActive(false);
                return;
            }

            // Close: fade the root out over the close duration; Update hides it at the end.
            EnsureRootGroup();
            if (rootGroup == null) { contentRoot.SetActive(false); return; }
            closeFadeDuration = Mathf.Max(0.01f, theme != null ? theme.closeFadeDuration : 0.15f);
            closeFadeRemaining = closeFadeDuration;
            // Input is cut off while the fade runs, so a fading overlay can't be clicked.
            rootGroup.blocksRaycasts = false;
            rootGroup.interactable = false;
        }

        /// <summary>Caches the overlay root's CanvasGroup, adding one if missing.</summary>
        private void EnsureRootGroup()
        {
            // TryGetComponent reuses an existing CanvasGroup; AddComponent runs only when the root
            // has none.
            if (rootGroup == null && contentRoot != null && !contentRoot.TryGetComponent(out rootGroup))
                rootGroup = contentRoot.AddComponent<CanvasGroup>();
        }

        // ------------------------------------------------------------------ browsing lock

        /// <summary>
        /// The cart is a modal checkout: while it's open (CheckoutReview) the top bar stays
        /// put and the strip / rail / tuning groups dim + become non-interactive — with the
        /// cart open nothing behind should respond.
        /// </summary>
        public void RefreshBrowsingLock()
        {
            RCCPT_TunerSession session = Session;
            bool locked = session != null
                && session.CurrentState == RCCPT_TunerSession.State.CheckoutReview;

            SetGroupLocked(stripGroup, locked);
            SetGroupLocked(railGroup, locked);
            SetGroupLocked(tuningGroup, locked);

            if (lockHintRoot != null)
            {
                lockHintRoot.SetActive(locked);
                // Moving the hint to last sibling draws it over the dimmed groups.
                if (locked) lockHintRoot.transform.SetAsLastSibling();
            }
        }

        /// <summary>Toggles interaction + dim on a locked group; null-safe.</summary>
        private void SetGroupLocked(CanvasGroup group, bool locked)
        {
            if (group == null) return;
            group.interactable = !locked;
            group.blocksRaycasts = !locked;
            // An in-flight open/close animation writes alpha every frame — it would fight the
            // dim and leak the group back up when the lock releases. Let the locked state win.
            if (group.TryGetComponent(out RCCPT_PanelAnimator anim) && anim.IsPlaying)
            {
                // An unlock during a panel animation leaves alpha to the animator instead of
                // forcing it to 1 partway through.
                if (!locked) return;
                // A lock during a panel animation stops it first, so it can't overwrite the dim
                // alpha.
                anim.SnapVisible();
            }
            group.alpha = locked ? lockedAlpha : 1f;
        }

        // ------------------------------------------------------------------ theming

        /// <summary>
        /// Re-applies the resolved theme's visual treatment to every ThemeBinder under this
        /// garage overlay. Called on garage open. Null theme = nothing to do.
        /// </summary>
        public void ApplyTheme()
        {
            RCCPT_Theme theme = Theme;
            if (theme == null) return;

            RCCPT_ThemeBinder[] binders = GetComponentsInChildren<RCCPT_ThemeBinder>(true);
            for (int i = 0; i < binders.Length; i++)
                binders[i].Apply(theme);
        }

        /// <summary>Creates a minimal EventSystem if the scene doesn't already have one.</summary>
        public static void EnsureEventSystem()
        {
            if (FindAnyObjectByType<EventSystem>() != null) return;

            var go = new GameObject("EventSystem");
            go.AddComponent<EventSystem>();

            // Prefer the Input System UI module when it's available.
            System.Type inputModuleType = System.Type.GetType("UnityEngine.InputSystem.UI.InputSystemUIInputModule, Unity.InputSystem");
            if (inputModuleType != null)
                go.AddComponent(inputModuleType);
            else
                go.AddComponent<StandaloneInputModule>();
        }
    }
}
