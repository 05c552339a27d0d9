/*
 * Runs one garage visit on one vehicle. Open binds the adapter, freezes control, engine and
 * damage, reconciles upgrade levels with ownership, then enters Browsing; Close undoes those steps
 * and returns to Closed. While open, free or already-owned items commit at once, and priced items
 * are staged in the cart and only previewed. Tuning edits are held in two pending dictionaries.
 * ProjectCartOntoVehicle rebuilds the preview from scratch each time: it reverts to the saved
 * loadout, then replays the committed finish, cart entries and pending tuning. Checkout lets the
 * checkout service charge first, then commits every staged entry and saves once. Ownership and
 * finish persistence leave through injected delegates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// The garage's state machine and the only owner of cart mutation.
    /// Close(discardCart) is the shared cancel path for the session.
    /// </summary>
    public class RCCPT_TunerSession
    {
        /// <summary>
        /// Closing is set only for the duration of Close. Methods that require Browsing therefore
        /// ignore calls made during teardown.
        /// </summary>
        public enum State
        {
            Closed,
            Browsing,        // detail panel shown; checkout bar idle
            CheckoutReview,  // checkout bar expanded
            Closing
        }

        private readonly RCCPT_CustomizerAdapter adapter;
        private readonly RCCPT_CheckoutService checkout;
        private readonly RCCPT_EconomyConfig economy;

        private RCCPT_CatalogSet catalogs;
        private string vehicleGuid = "";
        private RCCP_CarController vehicle;

        /// <summary>
        /// Captured by Open before it disables control and stops the engine. Close restores control
        /// to the captured value and restarts the engine only if it was running at open.
        /// </summary>
        private bool snapCanControl;
        private bool snapEngineRunning;

        private readonly RCCPT_Cart cart = new RCCPT_Cart();
        /// <summary>
        /// Tuning edits live outside the cart and add nothing to CartTotalEffective. The setters
        /// accept them only while tuning is unlocked or its unlock is staged, and Checkout commits
        /// them only on success.
        /// </summary>
        private readonly Dictionary<RCCPT_TuningFloatKind, float> pendingTuningFloats = new Dictionary<RCCPT_TuningFloatKind, float>();
        private readonly Dictionary<RCCPT_TuningColorKind, Color> pendingTuningColors = new Dictionary<RCCPT_TuningColorKind, Color>();
        private RCCPT_Category currentCategory;

        // RCCP damage behaviours the session disabled; re-enabled on close.
        private readonly List<Behaviour> snapDisabledDamageBehaviours = new List<Behaviour>();

        // True while a hover preview shows on the car.
        private bool hoverActive;

        public event System.Action<RCCPT_Category> OnCategoryChanged;
        public event System.Action OnProjectionChanged;              // re-validate checkout screen
        public event System.Action<RCCPT_PurchaseResult> OnCheckoutCompleted;
        public event System.Action OnEquippedOwned;
        public event System.Action<RCCPT_CartEntry> OnItemStaged;
        public event System.Action<RCCPT_CartEntry> OnHoverPreview;
        public event System.Action OnHoverCleared;
        /// <summary>
        /// Receives the vehicle guid, the upgrade kind and the live level to adopt when reconcile
        /// finds the vehicle ahead of its ownership record; if unbound, that adoption is skipped.
        /// </summary>
        public System.Action<string, RCCPT_UpgradeKind, int> OwnershipForReconcile;

        /// <summary>Injected committed-paint-finish reads/writes (UI binds these to the ownership layer).</summary>
        public System.Func<string, RCCPT_VehicleFinishRecord> PaintFinishRead;
        /// <summary>
        /// Invoked when a PaintFinish entry commits, with the vehicle guid and the entry; if
        /// unbound, the finish shows on the car but no record is written for PaintFinishRead to
        /// return.
        /// </summary>
        public System.Action<string, RCCPT_CartEntry> PaintFinishWrite;

        public State CurrentState { get; private set; } = State.Closed;
        public RCCPT_Cart Cart => cart;
        public RCCP_CarController Vehicle => vehicle;
        public string VehicleGuid => vehicleGuid;
        public RCCPT_Category CurrentCategory => currentCategory;

        public bool TuningUnlocked => checkout.IsEffectivelyOwnedGlobal(RCCPT_OwnershipStore.TuningUnlockKey);
        /// <summary>
        /// Gates the tuning setters, so sliders work as soon as the unlock sits in the cart, before
        /// it is paid for.
        /// </summary>
        public bool TuningUnlockedOrPending => TuningUnlocked || cart.Contains(RCCPT_CartSlot.TuningUnlock);

        public RCCPT_TunerSession(RCCPT_CustomizerAdapter adapter, RCCPT_CheckoutService checkout, RCCPT_EconomyConfig economy)
        {
            this.adapter = adapter;
            this.checkout = checkout;
            this.economy = economy;
        }

        /// Open the session on a vehicle. Guid is resolved by the entry point (never at delegate-
        /// construction time); catalogSet is the resolved set for this vehicle.
        public bool Open(RCCP_CarController target, string guid, RCCPT_CatalogSet catalogSet)
        {
            // Open is refused in every state except Closed, so Close must complete before the
            // session can be reopened.
            if (CurrentState != State.Closed || target == null) return false;
            vehicle = target;
            // A null guid becomes "", so ownership and finish lookups always receive a string.
            vehicleGuid = guid ?? "";
            catalogs = catalogSet;

            adapter.Bind(vehicle);
            // Without a customizer the adapter is unbound and the vehicle reference dropped before
            // any vehicle state is touched, leaving the session Closed.
            if (!adapter.IsValid)
            {
                Debug.LogWarning("[RCCP Tuner] '" + vehicle.name + "' has no RCCP_Customizer — the garage cannot open.", vehicle);
                adapter.Bind(null);
                vehicle = null;
                return false;
            }

            // Control + engine through RCCP's public helpers (rigidbody + idle sync); keep the
            // pre-session values to restore on close.
            snapCanControl = vehicle.canControl;
            // A vehicle with no Engine counts as not running, so Close will not try to start one.
            snapEngineRunning = vehicle.Engine != null && vehicle.Engine.engineRunning;
            // Only behaviours this Open actually disables are recorded; a damage component that
            // was already off is not listed and stays off after Close.
            snapDisabledDamageBehaviours.Clear();
            global::RCCP.SetControl(vehicle, false);
            if (snapEngineRunning)
                global::RCCP.SetEngine(vehicle, false);

            // No repair/reset while shopping: inert crash upgrades would otherwise keep firing
            // visuals + audio from this very screen.
            if (vehicle.Damage != null && vehicle.Damage.enabled)
            {
                vehicle.Damage.enabled = false;
                snapDisabledDamageBehaviours.Add(vehicle.Damage);
            }
            // The true argument includes inactive children in the search.
            RCCP_DamageMechanics damageMechanics = vehicle.GetComponentInChildren<RCCP_DamageMechanics>(true);
            if (damageMechanics != null && damageMechanics.enabled)
            {
                damageMechanics.enabled = false;
                snapDisabledDamageBehaviours.Add(damageMechanics);
            }

            // The preview session starts before reconcile, because reconcile may commit upgrade
            // levels. The committed finish is applied before the cart is cleared and the first
            // category is announced.
            adapter.BeginPreviewSession();
            ReconcileOwnedUpgrades();
            ApplyCommittedPaintFinish();   // restore the committed finish so the live preview matches the list

            cart.Clear();
            pendingTuningFloats.Clear();
            pendingTuningColors.Clear();
            hoverActive = false;
            CurrentState = State.Browsing;
            // Calls SetCategory rather than assigning the field, so listeners receive
            // OnCategoryChanged for the starting category.
            SetCategory(FirstSupportedCategory());
            return true;
        }

        public void SetCategory(RCCPT_Category category)
        {
            currentCategory = category;
            OnCategoryChanged?.Invoke(category);
        }

        public void EnterCheckoutReview()
        {
            // Works only from Browsing; a repeat call while already reviewing does nothing.
            if (CurrentState != State.Browsing) return;
            CurrentState = State.CheckoutReview;
            // A live hover is replaced by a fresh projection of the cart. That projection raises
            // OnProjectionChanged itself, so listeners get it twice in this case.
            if (hoverActive)
            {
                hoverActive = false;          // drop the preview + clear UI, then the new screen inflates
                ProjectCartOntoVehicle();
            }
            OnHoverCleared?.Invoke();
            OnProjectionChanged?.Invoke();
        }

        public void LeaveCheckoutReview()
        {
            if (CurrentState != State.CheckoutReview) return;
            CurrentState = State.Browsing;
            OnProjectionChanged?.Invoke();
        }

        /// <summary>
        /// Example: with a category order of Siren, Paint, Wheels and an adapter that does not
        /// support Siren but does support Paint, Paint is returned. With no settings, no order
        /// list, or no supported entry, Paint is returned without checking support.
        /// </summary>
        private RCCPT_Category FirstSupportedCategory()
        {
            // Catalog-authored order (filtered by Supports) instead of a hardcoded promise.
            RCCPT_Settings settings = RCCPT_Settings.Instance;
            if (settings != null && settings.categoryOrder != null)
            {
                for (int i = 0; i < settings.categoryOrder.Count; i++)
                    if (adapter.Supports(settings.categoryOrder[i])) return settings.categoryOrder[i];
            }
            return RCCPT_Category.Paint;
        }

        /// <summary>Close the session. discardCart: revert all previews + restore vehicle/engine state.</summary>
        public void Close(bool discardCart)
        {
            if (CurrentState == State.Closed) return;
            // Closing blocks Hover, Click and the tuning setters while teardown runs.
            CurrentState = State.Closing;

            bool hadVehicle = vehicle != null;
            // Previews are reverted only when discarding with something pending or a hover preview
            // still showing; otherwise the vehicle already shows its committed state.
            if (hadVehicle && discardCart && (cart.Count > 0 || pendingTuningFloats.Count > 0 || pendingTuningColors.Count > 0 || hoverActive))
            {
                hoverActive = false;
                cart.Clear();
                pendingTuningFloats.Clear();
                pendingTuningColors.Clear();
                adapter.RevertAllToLoadout();
                ApplyCommittedPaintFinish();
            }

            // Discard is passed as false whenever no vehicle was bound, even if discarding was
            // requested.
            adapter.EndPreviewSession(hadVehicle && discardCart);

            if (hadVehicle)
            {
                // The null check skips behaviours destroyed during the session.
                for (int i = 0; i < snapDisabledDamageBehaviours.Count; i++)
                    if (snapDisabledDamageBehaviours[i] != null)
                        snapDisabledDamageBehaviours[i].enabled = true;   // restore repair/reset only if WE disabled them
                if (snapEngineRunning)
                    global::RCCP.SetEngine(vehicle, true);
                global::RCCP.SetControl(vehicle, snapCanControl);
            }
            // Cleared even without a vehicle, so a later Open starts from an empty list.
            snapDisabledDamageBehaviours.Clear();

            adapter.Bind(null);
            vehicle = null;
            vehicleGuid = "";
            CurrentState = State.Closed;
        }

        public bool HasUncommittedWork => cart.Count > 0 || pendingTuningFloats.Count > 0 || pendingTuningColors.Count > 0;


        // --- user actions ---

        /// <summary>Hover/focus preview — visual only, never changes the cart.</summary>
        public void Hover(RCCPT_CartEntry candidate)
        {
            // Hover is ignored outside Browsing, including during CheckoutReview.
            if (CurrentState != State.Browsing || candidate == null) return;
            hoverActive = true;
            ApplyEntryPreview(candidate);
            OnHoverPreview?.Invoke(candidate);
        }

        public void Unhover()
        {
            if (!hoverActive) return;
            hoverActive = false;
            // Restores the car by re-projecting the whole cart rather than undoing only the
            // hovered item.
            ProjectCartOntoVehicle();
            OnHoverCleared?.Invoke();
        }

        /// <summary>Checkout line action — toggles the candidate in/out of the cart.</summary>
        public void Click(RCCPT_CartEntry candidate)
        {
            if (CurrentState != State.Browsing || candidate == null) return;
            // Any click cancels a hover preview first; the projection that follows overwrites
            // whatever the hover showed.
            hoverActive = false;
            OnHoverCleared?.Invoke();

            if (IsUpgradeSlot(candidate.slot))
            {
                int ownedLevel = checkout.GetEffectiveOwnedLevel(vehicleGuid, candidate.upgradeKind);
                // Example: with engine owned at level 2, clicking level 1 or 2 commits that level
                // free and drops any staged engine entry. Clicking level 4 stages it with
                // fromLevel 2 and the ladder price from 2 to 4.
                if (candidate.targetLevel <= ownedLevel)
                {
                    adapter.CommitUpgrade(candidate.upgradeKind, candidate.targetLevel);   // owned rung: free, instant
                    cart.Remove(candidate.slot);
                    ProjectCartOntoVehicle();
                    OnEquippedOwned?.Invoke();
                }
                else
                {
                    candidate.fromLevel = ownedLevel;
                    // Yields -1 when there is no catalog set or no upgrade catalog, which is
                    // handled the same as a ladder with missing rungs.
                    candidate.price = catalogs != null && catalogs.upgrades != null
                        ? catalogs.upgrades.GetLadderPrice(candidate.upgradeKind, ownedLevel, candidate.targetLevel)
                        : -1;
                    if (candidate.price < 0)
                    {
                        Debug.LogWarning($"[RCCP Tuner] Upgrade price ladder for {candidate.upgradeKind} has missing rungs — item not added (author the prices).");
                        // The cart is unchanged; the projection only clears the hover preview.
                        ProjectCartOntoVehicle();
                        return;
                    }
                    cart.AddOrReplace(candidate);   // staged at the ladder price; Checkout charges from owned level
                    ProjectCartOntoVehicle();
                    OnItemStaged?.Invoke(candidate);
                }
                return;
            }

            if (candidate.slot == RCCPT_CartSlot.TuningUnlock)
            {
                bool staged = false;
                // The unlock is staged at most once. Clicking it while it is owned or already
                // staged only raises OnProjectionChanged, and it is removed through
                // RemoveCartEntry. No projection is needed because the unlock previews nothing.
                if (!TuningUnlocked && !cart.Contains(RCCPT_CartSlot.TuningUnlock))
                {
                    cart.AddOrReplace(candidate);
                    staged = true;
                }
                OnProjectionChanged?.Invoke();
                if (staged) OnItemStaged?.Invoke(candidate);
                return;
            }

            // A price of zero or below counts as free, so such items commit without ownership
            // checks or a cart entry.
            if (candidate.price <= 0 || checkout.IsEffectivelyOwnedGlobal(candidate.ownershipKey))
            {
                // Free or owned: equipping is instant.
                ApplyEntryCommit(candidate);
                cart.Remove(candidate.slot);
                ProjectCartOntoVehicle();
                OnEquippedOwned?.Invoke();
            }
            else
            {
                cart.AddOrReplace(candidate);       // staged — previewed, not owned yet
                ProjectCartOntoVehicle();
                OnItemStaged?.Invoke(candidate);
            }
        }

        public void RemoveCartEntry(RCCPT_CartSlot slot)
        {
            // Nothing happens when the slot had no entry.
            if (cart.Remove(slot))
            {
                // Pending tuning depends on the unlock. Once an unowned unlock leaves the cart,
                // the setters would refuse those values, so they are dropped too.
                if (slot == RCCPT_CartSlot.TuningUnlock && !TuningUnlocked)
                {
                    // Drop the now-unpurchasable sliders too; the checkout screen notices via projection change.
                    pendingTuningFloats.Clear();
                    pendingTuningColors.Clear();
                }
                ProjectCartOntoVehicle();
            }
        }

        public void ClearCart()
        {
            // Returns early so that an empty session does not trigger a re-projection or its
            // event.
            if (cart.Count == 0 && pendingTuningFloats.Count == 0 && pendingTuningColors.Count == 0) return;
            cart.Clear();
            // With tuning already owned, pending slider values survive ClearCart because they are
            // not cart items and carry no price.
            if (!TuningUnlocked)
            {
                pendingTuningFloats.Clear();
                pendingTuningColors.Clear();
            }
            ProjectCartOntoVehicle();
        }

        public void SetPendingTuningFloat(RCCPT_TuningFloatKind kind, float value)
        {
            if (CurrentState != State.Browsing || !TuningUnlockedOrPending) return;
            pendingTuningFloats[kind] = value;
            // Previews only this one value instead of re-projecting everything; the value is
            // replayed on every later projection.
            adapter.PreviewTuningFloat(kind, value);
            OnProjectionChanged?.Invoke();
        }

        public void SetPendingTuningColor(RCCPT_TuningColorKind kind, Color color)
        {
            if (CurrentState != State.Browsing || !TuningUnlockedOrPending) return;
            pendingTuningColors[kind] = color;
            adapter.PreviewTuningColor(kind, color);
            OnProjectionChanged?.Invoke();
        }

        /// <summary>Current effective value (pending preview if any, else the live vehicle value).</summary>
        public float GetTuningFloat(RCCPT_TuningFloatKind kind)
        {
            // Example: after the setter stores 0.4 for a kind, this returns 0.4 even though the
            // vehicle's committed value differs; with nothing pending, it reads the adapter.
            return pendingTuningFloats.TryGetValue(kind, out float v) ? v : adapter.GetTuningFloat(kind);
        }

        public Color GetTuningColor(RCCPT_TuningColorKind kind)
        {
            return pendingTuningColors.TryGetValue(kind, out Color v) ? v : adapter.GetTuningColor(kind);
        }

        public int CartTotalEffective
        {
            get
            {
                int total = 0;
                for (int i = 0; i < cart.Entries.Count; i++)
                    total += economy != null ? economy.GetEffectivePrice(cart.Entries[i].price) : cart.Entries[i].price;
                return total;
            }
        }

        /// <summary>Execute the checkout. On Success: commit all previews, save, cart cleared, stay open.</summary>
        public RCCPT_PurchaseResult Checkout()
        {
            // Only Browsing and CheckoutReview may check out; any other state returns Invalid
            // without raising OnCheckoutCompleted.
            if (CurrentState != State.Browsing && CurrentState != State.CheckoutReview)
                return RCCPT_PurchaseResult.Invalid;

            RCCPT_PurchaseResult result = checkout.ExecuteCheckout(cart.Entries, vehicleGuid);
            // On failure, the cart, pending tuning, state and vehicle preview are left untouched,
            // and only the event reports the result.
            if (result != RCCPT_PurchaseResult.Success && result != RCCPT_PurchaseResult.Free)
            {
                OnCheckoutCompleted?.Invoke(result);
                return result;
            }

            // Commit the live previews (they ARE the new state) through the public customizer API,
            // then persist once. Per-entry isolation: one broken entry must not strand the rest of
            // the paid cart (its ownership is already recorded by the time we commit).
            for (int i = 0; i < cart.Entries.Count; i++)
            {
                try
                {
                    ApplyEntryCommit(cart.Entries[i]);
                }
                catch (System.Exception e)
                {
                    Debug.LogError($"[RCCP Tuner] Commit failed for '{cart.Entries[i].displayName}': {e.Message}");
                }
            }
            foreach (var kv in pendingTuningFloats)
                adapter.PreviewTuningFloat(kv.Key, kv.Value);   // live preview already holds these; explicit for clarity
            foreach (var kv in pendingTuningColors)
                adapter.PreviewTuningColor(kv.Key, kv.Value);
            // Saved once, after every entry and tuning value has been applied, so a single loadout
            // write covers the whole purchase.
            adapter.SaveLoadout();

            cart.Clear();
            pendingTuningFloats.Clear();
            pendingTuningColors.Clear();
            // A successful checkout from CheckoutReview drops back to Browsing.
            CurrentState = State.Browsing;
            ProjectCartOntoVehicle();   // re-project committed state; idle/free in place
            OnCheckoutCompleted?.Invoke(result);
            return result;
        }

        public void ProjectCartOntoVehicle()
        {
            if (vehicle == null || !adapter.IsValid) return;
            // Reverting first makes items removed from the cart disappear. Cart entries replay in
            // list order, and pending tuning is applied last so it overrides them. A hover preview
            // is never replayed, so any projection clears it.
            adapter.RevertAllToLoadout();
            ApplyCommittedPaintFinish();   // committed finish first; a staged PaintFinish entry below overrides it
            for (int i = 0; i < cart.Entries.Count; i++)
                ApplyEntryPreview(cart.Entries[i]);
            foreach (var kv in pendingTuningFloats)
                adapter.PreviewTuningFloat(kv.Key, kv.Value);
            foreach (var kv in pendingTuningColors)
                adapter.PreviewTuningColor(kv.Key, kv.Value);
            OnProjectionChanged?.Invoke();
        }

        /// <summary>Current ownership record for this vehicle's paint finish (null when none committed).</summary>
        public RCCPT_VehicleFinishRecord GetCommittedPaintFinish()
        {
            return PaintFinishRead != null ? PaintFinishRead(vehicleGuid) : null;
        }

        private void ApplyCommittedPaintFinish()
        {
            // With no record, an inactive record or no bound reader, the stock finish is shown.
            RCCPT_VehicleFinishRecord record = GetCommittedPaintFinish();
            if (record != null && record.active)
                adapter.PreviewPaintFinish(record.metallic, record.smoothness, record.clearcoat);
            else
                adapter.PreviewStockPaintFinish();
        }

        private void ApplyEntryPreview(RCCPT_CartEntry entry)
        {
            switch (entry.slot)
            {
                // The cases mirror ApplyEntryCommit, but each only previews and leaves the loadout
                // uncommitted until Checkout or an instant equip.
                case RCCPT_CartSlot.Paint:
                    adapter.PreviewPaint(entry.colorPayload);
                    break;
                case RCCPT_CartSlot.PaintFinish:
                    if (entry.finishStockPayload) adapter.PreviewStockPaintFinish();
                    else adapter.PreviewPaintFinish(entry.metallicPayload, entry.smoothnessPayload, entry.clearcoatPayload);
                    break;
                case RCCPT_CartSlot.Wheels:
                    adapter.PreviewWheel(entry.indexPayload);
                    break;
                case RCCPT_CartSlot.Spoiler:
                    adapter.PreviewSpoiler(entry.indexPayload);
                    break;
                case RCCPT_CartSlot.Siren:
                    adapter.PreviewSiren(entry.indexPayload);
                    break;
                case RCCPT_CartSlot.Neon:
                    adapter.PreviewNeon(entry.materialPayload);
                    break;
                case RCCPT_CartSlot.DecalFront:
                    adapter.PreviewDecal(RCCPT_DecalLocation.Front, entry.materialPayload);
                    break;
                case RCCPT_CartSlot.DecalBack:
                    adapter.PreviewDecal(RCCPT_DecalLocation.Back, entry.materialPayload);
                    break;
                case RCCPT_CartSlot.DecalLeft:
                    adapter.PreviewDecal(RCCPT_DecalLocation.Left, entry.materialPayload);
                    break;
                case RCCPT_CartSlot.DecalRight:
                    adapter.PreviewDecal(RCCPT_DecalLocation.Right, entry.materialPayload);
                    break;
                case RCCPT_CartSlot.UpgradeEngine:
                case RCCPT_CartSlot.UpgradeBrake:
                case RCCPT_CartSlot.UpgradeHandling:
                case RCCPT_CartSlot.UpgradeSpeed:
                    adapter.PreviewUpgrade(entry.upgradeKind, entry.targetLevel);
                    break;
                case RCCPT_CartSlot.TuningUnlock:
                    break;   // zero-mechanical item, projects nothing
            }
        }

        private void ApplyEntryCommit(RCCPT_CartEntry entry)
        {
            switch (entry.slot)
            {
                case RCCPT_CartSlot.Paint:
                    adapter.CommitPaint(entry.colorPayload);
                    break;
                // The finish has no adapter commit call: its visuals are applied as a preview and
                // made lasting only through PaintFinishWrite.
                case RCCPT_CartSlot.PaintFinish:
                {
                    // Visuals commit live (like paint), then the ownership record persists in player-owned state.
                    if (entry.finishStockPayload) adapter.PreviewStockPaintFinish();
                    else adapter.PreviewPaintFinish(entry.metallicPayload, entry.smoothnessPayload, entry.clearcoatPayload);
                    PaintFinishWrite?.Invoke(vehicleGuid, entry);
                    break;
                }
                case RCCPT_CartSlot.Wheels:
                    adapter.CommitWheel(entry.indexPayload);
                    break;
                case RCCPT_CartSlot.Spoiler:
                    adapter.CommitSpoiler(entry.indexPayload);
                    break;
                case RCCPT_CartSlot.Siren:
                    adapter.CommitSiren(entry.indexPayload);
                    break;
                case RCCPT_CartSlot.Neon:
                    adapter.CommitNeon(entry.materialPayload);
                    break;
                case RCCPT_CartSlot.DecalFront:
                    adapter.CommitDecal(RCCPT_DecalLocation.Front, entry.materialPayload);
                    break;
                case RCCPT_CartSlot.DecalBack:
                    adapter.CommitDecal(RCCPT_DecalLocation.Back, entry.materialPayload);
                    break;
                case RCCPT_CartSlot.DecalLeft:
                    adapter.CommitDecal(RCCPT_DecalLocation.Left, entry.materialPayload);
                    break;
                case RCCPT_CartSlot.DecalRight:
                    adapter.CommitDecal(RCCPT_DecalLocation.Right, entry.materialPayload);
                    break;
                case RCCPT_CartSlot.UpgradeEngine:
                case RCCPT_CartSlot.UpgradeBrake:
                case RCCPT_CartSlot.UpgradeHandling:
                case RCCPT_CartSlot.UpgradeSpeed:
                    adapter.CommitUpgrade(entry.upgradeKind, entry.targetLevel);
                    break;
                case RCCPT_CartSlot.TuningUnlock:
                    break;
            }
        }

        // --- upgrade-level reconcile (helper arbitration: equip 1-5 bypasses the entry) ---

        private void ReconcileOwnedUpgrades()
        {
            // For each upgrade kind, a live level above the owned record is reported for adoption,
            // and an owned level above the live one is committed back onto the car. Example: owned
            // 3 and live 1 commits 3; live 4 and owned 2 reports 4. Nothing is done when the
            // economy is disabled.
            if (!checkout.EconomyEnabled) return;   // inert — nothing to arbitrate against
            foreach (RCCPT_UpgradeKind kind in System.Enum.GetValues(typeof(RCCPT_UpgradeKind)))
            {
                int ownedLevel = checkout.GetEffectiveOwnedLevel(vehicleGuid, kind);
                int liveLevel = adapter.GetUpgradeLevel(kind);
                if (liveLevel > ownedLevel)
                {
                    RaiseOwnedRecord(kind, liveLevel);      // helper bought past the record → adopt
                }
                else if (ownedLevel > liveLevel)
                {
                    adapter.CommitUpgrade(kind, ownedLevel); // helper downgraded → restore the owned record
                }
            }
        }

        private void RaiseOwnedRecord(RCCPT_UpgradeKind kind, int level)
        {
            // Does nothing when no handler is bound.
            OwnershipForReconcile?.Invoke(vehicleGuid, kind, level);
        }

        private static bool IsUpgradeSlot(RCCPT_CartSlot slot)
        {
            // Lets Click route exactly these four slots through owned-level comparison and ladder
            // pricing instead of flat item prices.
            return slot == RCCPT_CartSlot.UpgradeEngine || slot == RCCPT_CartSlot.UpgradeBrake
                || slot == RCCPT_CartSlot.UpgradeHandling || slot == RCCPT_CartSlot.UpgradeSpeed;
        }
    }
}
