using System;
using UnityEngine;
using QualeVo.RCCP;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Wallet — the ONLY thing that changes a player's balance.
    ///
    /// Tiny on purpose: an economy bug is a money-printing bug, so balance mutation is centralized
    /// here and everything else goes through these methods. Persistence is not this class's job —
    /// the owner mutates the balance, fires OnBalanceChanged, and calls Persist() once per economy event.
    /// </summary>
    public class RCCPT_Wallet
    {
        private readonly RCCPT_SaveSystem save;

        public event Action OnBalanceChanged;

        public RCCPT_Wallet(RCCPT_SaveSystem saveSystem)
        {
            save = saveSystem;
        }

        public int Balance => save.Data.balance;

        /// <summary>
        /// Zero and negative amounts count as affordable, matching TrySpend treating zero as an
        /// always-successful no-op.
        /// </summary>
        public bool CanAfford(int amount) => amount <= 0 || save.Data.balance >= amount;

        public void Earn(int amount)
        {
            // Zero or negative earnings are ignored, so Earn can never lower the balance or raise
            // a change event for nothing.
            if (amount <= 0) return;
            save.Data.balance += amount;
            RaiseChanged();
        }

        /// <summary>Atomic spend — fails without touching the balance if it can't cover it.</summary>
        public bool TrySpend(int amount)
        {
            // A negative spend is rejected rather than allowed to add money to the balance.
            if (amount < 0) return false;
            if (amount == 0) return true;
            // Checked before any write, so a failed spend leaves the balance untouched and raises
            // no event.
            if (save.Data.balance < amount) return false;
            save.Data.balance -= amount;
            RaiseChanged();
            return true;
        }

        /// <summary>Hard reset to an absolute balance (never below zero).</summary>
        public void SetBalance(int amount)
        {
            // Negative input clamps to zero, e.g. SetBalance(-50) stores 0.
            save.Data.balance = Mathf.Max(0, amount);
            RaiseChanged();
        }

        public void RaiseChanged() => OnBalanceChanged?.Invoke();
    }
}
