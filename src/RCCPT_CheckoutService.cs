using System;
using System.Collections.Generic;
using QualeVo.RCCP;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Checkout — validates a cart against wallet + ownership, atomically spends the total, and
    /// marks everything owned. The result enum drives framework-neutral toasts.
    ///
    /// Validation order:
    ///   1. non-empty cart
    ///   2. economy gate
    ///   3. invalid / already-owned check (any owned cart entry)
    ///   4. funds vs effective total (atomic wallet spend)
    ///   5. zero-total carts mark owned-free, no wallet change (Success vs Free)
    /// </summary>
    public class RCCPT_CheckoutService
    {
        private readonly RCCPT_Wallet wallet;
        private readonly RCCPT_OwnershipStore ownership;
        private readonly Func<int, int> effectivePrice;
        private readonly Func<bool> economyEnabled;
        private readonly Action persist;

        /// <summary>Fires with the definitive result of every ExecuteCheckout attempt.</summary>
        public event Action<RCCPT_PurchaseResult> OnCheckoutAttempt;

        /// <param name="effectivePrice">Economy price projection (cart row totals).</param>
        /// <param name="economyEnabled">False while the economy is off.</param>
        public RCCPT_CheckoutService(
            RCCPT_Wallet wallet,
            RCCPT_OwnershipStore ownership,
            Func<int, int> effectivePrice,
            Func<bool> economyEnabled,
            Action persist)
        {
            this.wallet = wallet;
            this.ownership = ownership;
            // Null delegates default to identity pricing, economy on and persisting nothing.
            this.effectivePrice = effectivePrice ?? (p => p);
            this.economyEnabled = economyEnabled ?? (() => true);
            this.persist = persist ?? (() => { });
        }

        public bool EconomyEnabled => economyEnabled();

        // ------------------------------------------------------------------
        // Helpers shared with the catalog (card state) callers
        // ------------------------------------------------------------------
        /// <summary>
        /// Ownership resolver for global keys. While the economy is off everything reads as owned
        /// (so nothing is queued for purchase). Upgrade kinds must go through
        /// <see cref="GetEffectiveOwnedLevel"/> instead.
        /// </summary>
        public bool IsEffectivelyOwnedGlobal(string key)
        {
            // With the economy off every key reads as owned, so nothing can be queued for
            // purchase.
            if (!EconomyEnabled) return true;
            return ownership.IsOwnedGlobal(key);
        }

        /// <summary>Effective owned level for an upgrade kind (5 while the economy is off).</summary>
        public int GetEffectiveOwnedLevel(string vehicleGuid, RCCPT_UpgradeKind kind)
        {
            if (!EconomyEnabled) return RCCPT_CustomizerAdapter.MaxUpgradeLevel;
            return ownership.GetVehicleUpgradeLevel(vehicleGuid, kind);
        }

        // ------------------------------------------------------------------
        // Validation
        // ------------------------------------------------------------------
        /// <summary>
        /// Read-only checkout validation: returns the effective total when every cart entry is
        /// valid, <see cref="RCCPT_PurchaseResult.Success"/> or
        /// <see cref="RCCPT_PurchaseResult.Free"/> on success (no mutation).
        /// </summary>
        public RCCPT_PurchaseResult ValidateCart(IReadOnlyList<RCCPT_CartEntry> entries, string vehicleGuid, out int total)
        {
            total = 0;
            // Empty or null carts are Invalid before the economy gate is checked.
            if (entries == null || entries.Count == 0) return RCCPT_PurchaseResult.Invalid;
            if (!EconomyEnabled) return RCCPT_PurchaseResult.EconomyDisabled;
            for (int i = 0; i < entries.Count; ++i)
            {
                RCCPT_CartEntry entry = entries[i];
                if (entry == null) return RCCPT_PurchaseResult.Invalid;
                if (IsUpgradeSlot(entry.slot))
                {
                    // Leveled upgrades: the entry carries the level ladder. Valid only when its
                    // fromLevel still matches the owned level, so a stale cart can never push a
                    // vehicle backwards.
                    int owned = ownership.GetVehicleUpgradeLevel(vehicleGuid, entry.upgradeKind);
                    // Example: owned level 2 accepts from 2 to 3..5; from 1, to 2 or to 6 are
                    // rejected.
                    if (entry.fromLevel != owned || entry.targetLevel <= owned || entry.targetLevel > RCCPT_CustomizerAdapter.MaxUpgradeLevel)
                        return RCCPT_PurchaseResult.Invalid;
                }
                else
                {
                    if (string.IsNullOrEmpty(entry.ownershipKey)) return RCCPT_PurchaseResult.Invalid;
                    // Any single owned entry fails the whole cart; nothing is partly bought.
                    if (ownership.IsOwnedGlobal(entry.ownershipKey)) return RCCPT_PurchaseResult.AlreadyOwned;
                }
                // Checked after the ownership checks, so an owned key with a bad price reports
                // AlreadyOwned.
                if (entry.price < 0) return RCCPT_PurchaseResult.Invalid;
                // The total sums effective prices, not the raw prices shown on each entry.
                total += effectivePrice(entry.price);
            }
            if (!wallet.CanAfford(total)) return RCCPT_PurchaseResult.InsufficientFunds;
            // A zero total (all free items or prices projected to 0) returns Free rather than
            // Success.
            return total != 0 ? RCCPT_PurchaseResult.Success : RCCPT_PurchaseResult.Free;
        }

        // ------------------------------------------------------------------
        // Execution
        // ------------------------------------------------------------------
        /// <summary>
        /// Validate + atomically spend + mark owned. A failed validation marks nothing and
        /// spends nothing.
        /// </summary>
        public RCCPT_PurchaseResult ExecuteCheckout(IReadOnlyList<RCCPT_CartEntry> entries, string vehicleGuid)
        {
            RCCPT_PurchaseResult result = ValidateCart(entries, vehicleGuid, out int total);
            if (result != RCCPT_PurchaseResult.Success && result != RCCPT_PurchaseResult.Free)
            {
                OnCheckoutAttempt?.Invoke(result);
                return result;
            }
            // Atomic spend: exact affordability is required (never spend a partial total).
            if (!wallet.TrySpend(total))
            {
                OnCheckoutAttempt?.Invoke(RCCPT_PurchaseResult.InsufficientFunds);
                return RCCPT_PurchaseResult.InsufficientFunds;
            }
            // Marking happens only after the spend succeeded, so ownership is never granted
            // unpaid.
            for (int i = 0; i < entries.Count; ++i)
            {
                RCCPT_CartEntry entry = entries[i];
                if (IsUpgradeSlot(entry.slot))
                    ownership.SetVehicleUpgradeLevel(vehicleGuid, entry.upgradeKind, entry.targetLevel);
                else
                    ownership.MarkOwnedGlobal(entry.ownershipKey);
            }
            // Persisted once for the whole cart after every mutation, matching the save system's
            // contract.
            persist();
            // Success listeners fire after persist, so they see the saved state.
            OnCheckoutAttempt?.Invoke(result);
            return result;
        }

        private static bool IsUpgradeSlot(RCCPT_CartSlot slot)
        {
            return slot == RCCPT_CartSlot.UpgradeEngine
                || slot == RCCPT_CartSlot.UpgradeBrake
                || slot == RCCPT_CartSlot.UpgradeHandling
                || slot == RCCPT_CartSlot.UpgradeSpeed;
        }
    }
}
