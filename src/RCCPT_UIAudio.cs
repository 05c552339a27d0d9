/*
 * Plays the garage music bed and UI sound effects. It binds to the controller singleton, retrying
 * each frame until one exists, and on each garage open subscribes to the session's events, turning
 * them into one-shot clips through `ClipFor` and `Play`. On close it unsubscribes, plays the back
 * sound, and leaves `Update` to fade the music to zero and stop it. `Update` also runs a deferred
 * sweep that puts relay components on every Button and item card under the parent tuner UI, and
 * the sweep is requested again whenever the category, the cart or the projection changes. The
 * static `NotifyHover` and `NotifyClick` go through the last awakened instance, and hover sounds
 * are rate-limited on unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QualeVo.RCCP.Tuner
{

    /// <summary>
    /// The garage's audio layer — one looping music bed plus dry (non-spatial)
    /// one-shot SFX, all driven off session/controller events. It carries its
    /// own clips and its own two AudioSources (auto-created when empty).
    /// 
    /// Event wiring:
    ///   - Session.OnCategoryChanged    → tab whoosh
    ///   - Session.OnEquippedOwned      → equip clunk
    ///   - Session.OnCheckoutCompleted  → checkout jingle vs denied blip
    ///   - Cart.OnChanged               → purchase blip (item staged: cart grew)
    ///   - controller OnGarageOpened/OnGarageClosed → music fade in/out, back blip
    /// 
    /// Hover and click sounds ride on RCCPT_UIAudioRelay components added to
    /// buttons and item cards by a wiring sweep; buttons under the category
    /// rail get no click sound.
    /// </summary>
    [AddComponentMenu("ValvoLor Games/RCCP Tuner/RCCPT UI Audio")]
    public class RCCPT_UIAudio : RCCPT_UIComponent
    {
        #region Clips — wired by the canvas builder

        [Header("Clips (wired by the canvas builder)")]
        [Tooltip("Looping garage theme — fades in on open, out on close (unscaled time).")]
        public AudioClip garageTheme;
        [Tooltip("Pointer-enter tick on buttons and item cards.")]
        public AudioClip hoverClip;
        [Tooltip("Generic button click (category rail excluded — it plays the tab whoosh instead).")]
        public AudioClip clickClip;
        [Tooltip("Garage exit blip.")]
        public AudioClip backClip;
        [Tooltip("Category switch whoosh.")]
        public AudioClip tabClip;
        [Tooltip("Owned / free item equip clunk.")]
        public AudioClip equipClip;
        [Tooltip("Item staged into the cart.")]
        public AudioClip purchaseClip;
        [Tooltip("Checkout rejected (insufficient funds / invalid).")]
        public AudioClip deniedClip;
        [Tooltip("Checkout completed jingle.")]
        public AudioClip checkoutClip;

        [Header("Levels")]
        [Tooltip("Garage theme volume.")]
        [Range(0f, 1f)] public float musicVolume = 0.55f;
        [Tooltip("UI SFX volume (the shipped clips already carry a graded loudness hierarchy).")]
        [Range(0f, 1f)] public float sfxVolume = 1f;
        [Tooltip("Music fade-in seconds on garage open (unscaled).")]
        public float musicFadeIn = 1.2f;
        [Tooltip("Music fade-out seconds on garage close (unscaled).")]
        public float musicFadeOut = 0.5f;
        [Tooltip("Minimum unscaled seconds between two hover ticks (pointer-sweep guard).")]
        public float hoverMinInterval = 0.06f;

        #endregion

        #region Inspector sources (auto-created when empty)

        [Header("Sources (wired by the canvas builder; auto-created when empty)")]
        [Tooltip("Looping 2D music source.")]
        public AudioSource musicSource;
        [Tooltip("2D one-shot SFX source.")]
        public AudioSource sfxSource;

        #endregion

        #region Singleton shims

        /// <summary>
        /// The target of the static notify calls; the last `Awake` wins, and `OnDestroy` clears it
        /// only if it still points at this object.
        /// </summary>
        static RCCPT_UIAudio instance;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            instance = null;
        }

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            TryBindController();
        }

        void OnDestroy()
        {
            UnbindSession();
            // The controller's events are removed here because `UnbindSession` only handles the
            // session.
            if (boundController != null)
            {
                boundController.OnGarageOpened -= HandleGarageOpened;
                boundController.OnGarageClosed -= HandleGarageClosed;
                boundController = null;
            }
            if (instance == this) instance = null;
        }

        #endregion

        #region Event wiring

        RCCPT_TunerController boundController;
        RCCPT_TunerSession boundSession;
        /// <summary>
        /// Set by events and consumed by the next `Update`, so several changes in one frame cost a
        /// single sweep.
        /// </summary>
        bool sweepPending;
        /// <summary>
        /// Baseline for `HandleCartChanged`, which plays the purchase sound only when the count
        /// rises above it.
        /// </summary>
        int lastCartCount;
        /// <summary>
        /// `musicOn` is the wanted state, and `musicActive` says whether `Update` should keep
        /// driving the music volume.
        /// </summary>
        bool musicOn;
        bool musicActive;

        void TryBindController()
        {
            RCCPT_TunerController controller = RCCPT_TunerController.Instance;
            // Early on the controller may not exist yet; `Update` keeps calling this while
            // `boundController` is null.
            if (controller == null) return;

            boundController = controller;
            controller.OnGarageOpened += HandleGarageOpened;
            controller.OnGarageClosed += HandleGarageClosed;
            // If binding happens late while the garage is already open, the open handler runs now
            // so music and session events are not missed.
            if (RCCPT_TunerController.IsActive) HandleGarageOpened();
        }

        void HandleGarageOpened()
        {
            RCCPT_TunerSession session = Session;
            // Without a session nothing is bound and no music starts.
            if (session == null) return;

            // Clears any earlier subscriptions first so reopening the garage does not double the
            // handlers.
            UnbindSession();
            boundSession = session;
            session.OnCategoryChanged += HandleCategoryChanged;
            session.OnEquippedOwned += HandleEquippedOwned;
            session.OnCheckoutCompleted += HandleCheckoutCompleted;
            session.OnProjectionChanged += RequestSweep;
            session.Cart.OnChanged += HandleCartChanged;
            // Starting from the current count keeps items already in the cart from triggering the
            // purchase sound.
            lastCartCount = session.Cart.Count;

            sweepPending = true;
            StartMusic();
        }

        void HandleGarageClosed()
        {
            UnbindSession();
            Play(RCCPT_UISound.Back);
            musicOn = false;                                                    // fade handled in Update
        }

        void UnbindSession()
        {
            if (boundSession == null) return;
            boundSession.OnCategoryChanged -= HandleCategoryChanged;
            boundSession.OnEquippedOwned -= HandleEquippedOwned;
            boundSession.OnCheckoutCompleted -= HandleCheckoutCompleted;
            boundSession.OnProjectionChanged -= RequestSweep;
            boundSession.Cart.OnChanged -= HandleCartChanged;
            boundSession = null;
        }

        void Update()
        {
            // late bind — the controller may not exist yet at Start
            if (boundController == null) TryBindController();

            // The sweep only runs while a session is bound, so a request left over after closing
            // waits until the next open.
            if (sweepPending && boundSession != null)
            {
                sweepPending = false;
                WireInteractables();
            }

            // music fade
            if (musicActive && musicSource != null)
            {
                float target = musicOn ? musicVolume : 0f;
                float fadeSeconds = musicOn ? musicFadeIn : musicFadeOut;
                // Rate in volume per second, sized so a full fade covers `musicVolume` in
                // `fadeSeconds`: 0.55 / 1.2 ≈ 0.46 per second in and 0.55 / 0.5 = 1.1 per second
                // out. The 0.01 floor keeps the fade moving when `musicVolume` is 0.
                float maxStep = fadeSeconds > 0f ? Mathf.Max(musicVolume, 0.01f) / fadeSeconds : float.MaxValue;
                musicSource.volume = Mathf.MoveTowards(musicSource.volume, target, maxStep * Time.unscaledDeltaTime);
                // The source stops only once the volume reaches zero; a reopen before then finds
                // it still playing and fades back up from the current level.
                if (!musicOn && musicSource.volume <= 0f)
                {
                    musicSource.Stop();
                    musicActive = false;
                }
            }
        }

        void HandleCategoryChanged(RCCPT_Category category)
        {
            Play(RCCPT_UISound.Tab);
            sweepPending = true;                                                // tab content can grow cards
        }

        void HandleEquippedOwned()
        {
            Play(RCCPT_UISound.Equip);
        }

        void HandleCheckoutCompleted(RCCPT_PurchaseResult result)
        {
            // Results other than these four play nothing.
            switch (result)
            {
                case RCCPT_PurchaseResult.Success:
                case RCCPT_PurchaseResult.Free:
                    Play(RCCPT_UISound.Checkout);
                    break;
                case RCCPT_PurchaseResult.InsufficientFunds:
                case RCCPT_PurchaseResult.Invalid:
                    Play(RCCPT_UISound.Denied);
                    break;
            }
        }

        void HandleCartChanged()
        {
            if (boundSession == null) return;
            int count = boundSession.Cart.Count;
            // Only growth makes a sound; removals and a cart emptied by checkout are silent but
            // still move the baseline.
            if (count > lastCartCount) Play(RCCPT_UISound.Purchase);
            lastCartCount = count;
            sweepPending = true;                                                // cards can change with the cart
        }

        void RequestSweep() => sweepPending = true;

        #endregion

        #region Music & SFX

        void StartMusic()
        {
            // With no theme assigned, `musicActive` stays false and `Update` never touches the
            // music volume.
            if (garageTheme == null) return;
            EnsureSources();
            if (musicSource == null) return;

            musicSource.clip = garageTheme;
            musicSource.loop = true;
            // A source that is already playing keeps its volume, so reopening during a fade-out
            // resumes from that level instead of restarting at 0.
            if (!musicSource.isPlaying)
            {
                musicSource.volume = 0f;
                musicSource.Play();
            }
            musicOn = true;
            musicActive = true;
        }

        public void Play(RCCPT_UISound sound)
        {
            AudioClip clip = ClipFor(sound);
            // An unassigned clip is skipped silently, and the sources are created lazily on the
            // first sound that has a clip.
            if (clip == null) return;

            EnsureSources();
            if (sfxSource != null) sfxSource.PlayOneShot(clip, sfxVolume);
        }

        public static void NotifyHover()
        {
            if (instance == null) return;
            // With a 0.06 interval, hovers at 1.00 s and 1.03 s play once, and one at 1.07 s plays
            // again; `lastHoverTime` starts at -10 so the first hover is not blocked.
            if (Time.unscaledTime - instance.lastHoverTime < instance.hoverMinInterval) return;
            instance.lastHoverTime = Time.unscaledTime;
            instance.Play(RCCPT_UISound.Hover);
        }

        public static void NotifyClick()
        {
            if (instance != null) instance.Play(RCCPT_UISound.Click);
        }

        float lastHoverTime = -10f;

        AudioClip ClipFor(RCCPT_UISound sound)
        {
            switch (sound)
            {
                case RCCPT_UISound.Hover: return hoverClip;
                case RCCPT_UISound.Click: return clickClip;
                case RCCPT_UISound.Back: return backClip;
                case RCCPT_UISound.Tab: return tabClip;
                case RCCPT_UISound.Equip: return equipClip;
                case RCCPT_UISound.Purchase: return purchaseClip;
                case RCCPT_UISound.Denied: return deniedClip;
                case RCCPT_UISound.Checkout: return checkoutClip;
                default: return null;
            }
        }

        #endregion

        #region Interactable wiring

        void WireInteractables()
        {
            // The sweep covers only the nearest tuner UI ancestor, including inactive children, so
            // hidden tabs are wired before they are shown.
            RCCPT_TunerUI ui = GetComponentInParent<RCCPT_TunerUI>();
            if (ui == null) return;

            Button[] buttons = ui.GetComponentsInChildren<Button>(true);
            for (int i = 0; i < buttons.Length; i++)
            {
                // the rail plays the tab sound instead — no click sound there
                bool playClick = buttons[i].GetComponentInParent<RCCPT_CategoryRail>(true) == null;
                EnsureRelay(buttons[i].gameObject, playClick);
            }

            RCCPT_ItemCard[] cards = ui.GetComponentsInChildren<RCCPT_ItemCard>(true);
            for (int i = 0; i < cards.Length; i++)
                EnsureRelay(cards[i].gameObject, false);
        }

        static void EnsureRelay(GameObject go, bool playClick)
        {
            // An existing relay is reused so repeated sweeps never stack components, and
            // `playClick` is reassigned on each sweep.
            if (!go.TryGetComponent<RCCPT_UIAudioRelay>(out RCCPT_UIAudioRelay relay))
                relay = go.AddComponent<RCCPT_UIAudioRelay>();
            relay.playClick = playClick;
        }

        #endregion

        #region Sources

        void EnsureSources()
        {
            if (musicSource == null) musicSource = CreateSource("MusicSource", true);
            if (sfxSource == null) sfxSource = CreateSource("SFXSource", false);
        }

        AudioSource CreateSource(string sourceName, bool loop)
        {
            // Reuses a child that already has this name, so losing the field reference does not
            // create a duplicate object.
            Transform existing = transform.Find(sourceName);
            GameObject go = existing != null ? existing.gameObject : new GameObject(sourceName);
            if (existing == null) go.transform.SetParent(transform, false);

            if (!go.TryGetComponent<AudioSource>(out AudioSource source))
                source = go.AddComponent<AudioSource>();
            // Turning off `playOnAwake` means the source sounds only through `Play` or
            // `PlayOneShot` calls from this class.
            source.playOnAwake = false;
            source.loop = loop;
            source.spatialBlend = 0f;                                           // dry 2D garage audio
            return source;
        }

        #endregion
    }
}
