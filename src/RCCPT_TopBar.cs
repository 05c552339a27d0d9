using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QualeVo.RCCP.Tuner
{

    /// <summary>
    /// Top HUD band: vehicle name + wallet (balance + animated rolling value) | cart.
    /// Debug "+" button behind RCCPT_Settings.debugAddCashButton.
    /// </summary>
    [AddComponentMenu("ValvoLor Games/RCCP Tuner/RCCPT Top Bar")]
    public class RCCPT_TopBar : RCCPT_UIComponent
    {

        /* Wallet value rolls up/down toward the target on balance changes; the cart badge
         * punches briefly when the entry count changes. Both tick in Update. */

        [Header("Wired by the canvas builder")]
        [Tooltip("Bound vehicle's display name.")]
        public TMP_Text vehicleNameText;

        [Tooltip("Wallet cluster — hidden entirely when the economy is off.")]
        public GameObject walletGroup;

        [Tooltip("Rolling wallet balance readout.")]
        public TMP_Text balanceText;

        [Tooltip("TEST-ONLY '+' button (visible while RCCPT_Settings.debugAddCashButton is on).")]
        public Button debugCashButton;

        [Tooltip("Opens the cart drawer.")]
        public Button cartButton;

        [Tooltip("Cart count + total badge.")]
        public TMP_Text cartBadgeText;

        [Tooltip("Closes the garage.")]
        public Button exitButton;

        private RCCPT_TunerSession session;
        private float displayedBalance;
        private float rollFrom;
        private int rollTo;
        private bool balanceInitialized;
        private float rollStartTime = -1f;
        private int lastCartCount = -1;
        private float badgeScale = 1f;
        private const float BadgePunchScale = 1.5f;
        private const float BadgeSettleSpeed = 9f;

        // ------------------------------------------------------------------ lifecycle

        /// <summary>Subscribes to session/wallet events and wires the buttons.</summary>
        public void Bind(RCCPT_TunerSession target)
        {
            // Drops the old session's and wallet's handlers first, so rebinding to the same or a
            // new session never leaves a second Refresh subscribed.
            Unbind();
            session = target;
            // A null target leaves the bar unbound; Refresh and the handlers stay silent until the
            // next Bind.
            if (session == null) return;

            // First Refresh after a (re)bind snaps the balance instead of rolling up from 0.
            balanceInitialized = false;
            lastCartCount = -1;   // -1 = not yet seen, so the first refetch doesn't punch the badge

            session.Cart.OnChanged += Refresh;
            session.OnItemStaged += HandleItemStaged;
            // Subscribes through the controller's wallet; Unbind reaches the same wallet through
            // Controller, so this relies on Controller not changing between the two calls.
            if (Controller != null && Controller.Wallet != null) Controller.Wallet.OnBalanceChanged += Refresh;
            if (cartButton != null)
            {
                // RemoveAllListeners keeps each button at one handler however often Bind runs.
                cartButton.onClick.RemoveAllListeners();
                cartButton.onClick.AddListener(ToggleCart);
            }
            if (exitButton != null)
            {
                exitButton.onClick.RemoveAllListeners();
                exitButton.onClick.AddListener(RequestExit);
            }
            if (debugCashButton != null)
            {
                debugCashButton.onClick.RemoveAllListeners();
                debugCashButton.onClick.AddListener(AddDebugCash);
            }
            if (vehicleNameText != null && session.Vehicle != null)
                vehicleNameText.text = ResolveVehicleDisplayName(session.Vehicle);

            // Syncs the wallet, badge and visibility at once rather than waiting for the first
            // cart or wallet event.
            Refresh();
        }

        private void OnDestroy()
        {
            Unbind();
        }

        /// <summary>Unsubscribes from the session and wallet.</summary>
        private void Unbind()
        {
            if (session != null)
            {
                session.Cart.OnChanged -= Refresh;
                session.OnItemStaged -= HandleItemStaged;
            }

            // The wallet is null-checked here as in Bind, so teardown still works when no wallet
            // exists.
            if (Controller != null && Controller.Wallet != null)
                Controller.Wallet.OnBalanceChanged -= Refresh;

            session = null;
        }

        private void HandleItemStaged(RCCPT_CartEntry entry)
        {
            PunchBadge();
        }

        /// <summary>Punches the cart badge scale up; Update settles it back to 1.</summary>
        private void PunchBadge()
        {
            badgeScale = BadgePunchScale;
        }

        /// <summary>
        /// Pulls wallet visibility + balance retarget + badge count/punch from the controller
        /// and session. Roll/punch animation runs in Update.
        /// </summary>
        private void Refresh()
        {
            // Also guards wallet events that arrive after Unbind, since session is null by then.
            if (session == null || Controller == null) return;

            bool economyOn = Controller.Checkout != null && Controller.Checkout.EconomyEnabled;
            if (walletGroup != null)
                walletGroup.SetActive(economyOn);
            if (debugCashButton != null)
            {
                var settings = RCCPT_Settings.Instance;
                // The debug button needs the economy on and the settings flag set; a missing
                // settings asset hides it.
                debugCashButton.gameObject.SetActive(economyOn && settings != null && settings.debugAddCashButton);
            }

            if (balanceText != null && Controller.Wallet != null)
            {
                int target = Controller.Wallet.Balance;
                RCCPT_Theme theme = Theme;
                bool animate = theme == null || theme.enableAnimations;
                // The first refresh after a bind, or any refresh with animations off, writes the
                // value straight out; a pending roll is cancelled by rollStartTime = -1.
                if (!balanceInitialized || !animate)
                {
                    displayedBalance = target;
                    rollTo = target;
                    rollStartTime = -1f;
                    balanceInitialized = true;
                    balanceText.text = FormatMoney(target);
                }
                // Only roll when the target actually changed; otherwise just keep the destination
                // in sync so a wallet refetch arriving mid-animation doesn't pile a second roll on top.
                else if (target != rollTo && Mathf.RoundToInt(displayedBalance) != target)
                {
                    rollFrom = displayedBalance;
                    rollTo = target;
                    // Unscaled time keeps the roll running while the game is paused (timeScale 0).
                    rollStartTime = Time.unscaledTime;
                }
                else
                {
                    // The target is unchanged or already shown, so only the destination is updated
                    // and no new roll starts.
                    rollTo = target;
                }
            }

            if (cartBadgeText != null)
            {
                int count = session.Cart.Count;
                // Hides the badge's parent when the cart is empty; the parent is also the object
                // that gets scaled.
                cartBadgeText.transform.parent.gameObject.SetActive(count > 0);
                cartBadgeText.text = count.ToString();
                // Punches only on a real count change after the first one seen, and not when the
                // cart empties to 0.
                if (count != lastCartCount && lastCartCount >= 0 && count > 0)
                    PunchBadge();
                lastCartCount = count;
            }
        }

        private void Update()
        {
            RCCPT_Theme theme = Theme;
            bool animate = theme == null || theme.enableAnimations;

            // Wallet roll.
            if (animate && rollStartTime >= 0f && balanceText != null)
            {
                // The 0.01 floor keeps a zero duration from dividing by zero; without a theme the
                // roll lasts 0.6 s.
                float duration = Mathf.Max(0.01f, theme != null ? theme.walletRollDuration : 0.6f);
                // t goes past 1 on the last frame. For example, 0.65 s into a 0.6 s roll gives t
                // of about 1.08, and the t >= 1 check below snaps to rollTo, so the ease output
                // past 1 is never kept.
                float t = (Time.unscaledTime - rollStartTime) / duration;
                float eased = RCCPT_UITween.EaseOutCubic(t);
                displayedBalance = Mathf.Lerp(rollFrom, rollTo, eased);
                balanceText.text = FormatMoney(Mathf.RoundToInt(displayedBalance));
                if (t >= 1f)
                {
                    displayedBalance = rollTo;
                    rollStartTime = -1f;
                }
            }

            // Cart badge punch + settle.
            if (cartBadgeText != null && badgeScale > 1.001f)
            {
                // Eases toward 1 from the 1.5 punch and stops near 1.001; the else-if branch then
                // snaps the scale to exactly 1.
                badgeScale = animate ? RCCPT_UITween.Smooth(badgeScale, 1f, BadgeSettleSpeed) : 1f;
                cartBadgeText.transform.parent.localScale = new Vector3(badgeScale, badgeScale, 1f);
            }
            else if (cartBadgeText != null && cartBadgeText.transform.parent.localScale.x != 1f)
            {
                cartBadgeText.transform.parent.localScale = Vector3.one;
            }
        }

        // ------------------------------------------------------------------ actions

        /// <summary>Toggles the cart drawer.</summary>
        private void ToggleCart()
        {
            RCCPT_TunerUI ui = GetComponentInParent<RCCPT_TunerUI>();
            if (ui != null && ui.cartDrawer != null)
                ui.cartDrawer.Toggle();
        }

        /// <summary>
        /// EXIT: with uncommitted work, routes through the cart drawer's "discard changes?"
        /// confirm so nothing is lost by accident; otherwise exits directly.
        /// </summary>
        private void RequestExit()
        {
            // With uncommitted work and a cart drawer, exit waits for the discard confirm. Without
            // a drawer it closes directly.
            if (session != null && session.HasUncommittedWork)
            {
                RCCPT_TunerUI ui = GetComponentInParent<RCCPT_TunerUI>();
                if (ui != null && ui.cartDrawer != null)
                {
                    ui.cartDrawer.OpenDiscardConfirm();
                    return;
                }
            }

            if (Controller != null)
                Controller.CloseGarage();
        }

        /// <summary>TEST-ONLY debug button — awards the asset's fixed debug amount.</summary>
        private void AddDebugCash()
        {
            if (Controller == null) return;
            // 10,000 is the fallback amount when no economy settings asset resolves.
            Controller.AddCurrency(Economy != null ? Economy.debugRewardAmount : 10_000);
        }

        /// <summary>
        /// RCCPT_VehicleId display name, else the vehicle GameObject's name prettified,
        /// uppercase for the header.
        /// </summary>
        private static string ResolveVehicleDisplayName(RCCP_CarController vehicle)
        {
            if (vehicle == null) return "";

            RCCPT_VehicleId id = vehicle.GetComponentInChildren<RCCPT_VehicleId>(true);
            if (id != null && !string.IsNullOrEmpty(id.displayName))
                return id.displayName.ToUpperInvariant();

            return PrettifyName(vehicle.transform.name);
        }

        /// <summary>Strips rig prefixes/(Clone), splits the PascalCase run, uppercases.</summary>
        private static string PrettifyName(string raw)
        {
            if (string.IsNullOrEmpty(raw)) return "";

            // Only the first matching prefix is removed, because of the break. "(Clone)" is
            // removed anywhere in the name.
            string s = raw.Replace("(Clone)", "").Trim();
            string[] prefixes = { "RCCP_", "RCC_", "BCG_" };
            for (int p = 0; p < prefixes.Length; p++)
            {
                if (s.StartsWith(prefixes[p], System.StringComparison.OrdinalIgnoreCase))
                {
                    s = s.Substring(prefixes[p].Length);
                    break;
                }
            }

            var sb = new System.Text.StringBuilder(s.Length + 8);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '_' || c == '-')
                {
                    // Separators become one space and never lead. Repeated separators, as in
                    // "A__B", collapse to one space.
                    if (sb.Length > 0 && sb[sb.Length - 1] != ' ') sb.Append(' ');
                    continue;
                }

                // Splits a word only where a capital follows a lowercase letter or a digit, so
                // "SportsCar2Turbo" becomes "SPORTS CAR2 TURBO" and "GTRCar" stays whole.
                if (i > 0 && char.IsUpper(c) && (char.IsLower(s[i - 1]) || char.IsDigit(s[i - 1])))
                {
                    if (sb.Length > 0 && sb[sb.Length - 1] != ' ') sb.Append(' ');
                }
                sb.Append(c);
            }
            return sb.ToString().Trim().ToUpperInvariant();
        }
    }
}
