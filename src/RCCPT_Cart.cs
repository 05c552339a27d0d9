/*
 * Holds pending garage picks, at most one per slot, in the order the slots were first filled. A
 * dictionary answers slot lookups and a list keeps order; every mutation updates both and then
 * raises OnChanged, except when it changes nothing. BaseTotal sums the entry prices on each read.
 */
using System;
using System.Collections.Generic;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Which payload fields carry meaning depends on slot; the cart itself reads only slot and
    /// price.
    /// </summary>
    public class RCCPT_CartEntry
    {
        public string entryId = "";
        public RCCPT_CartSlot slot;
        public RCCPT_Category category;
        public string displayName = "";
        public UnityEngine.Sprite icon;
        public int price;

        // Payloads — what ApplyPreview needs to reproduce this pick, kept as
        // plain data.
        public UnityEngine.Material materialPayload;
        public UnityEngine.Color colorPayload = UnityEngine.Color.white;
        /// <summary>
        /// -1 when the pick carries no index.
        /// </summary>
        public int indexPayload = -1;

        // Paint finish: (metallic, smoothness, clearcoat) for RCCPT_CartSlot.PaintFinish entries.
        public float metallicPayload;
        public float smoothnessPayload;
        public float clearcoatPayload = 1f;
        public bool finishStockPayload;

        // Levelled upgrades (the RCCPT_CartSlot.Upgrade* slots) — RCCPT_UpgradeKind value + level path.
        public RCCPT_UpgradeKind upgradeKind;
        public int fromLevel;
        public int targetLevel;

        /// <summary>
        /// Ownership key this entry resolves to once committed;
        /// "" for never-owned slots.
        /// </summary>
        public string ownershipKey = "";
    }

    /// <summary>
    /// Pure observable container. No game logic.
    /// </summary>
    public class RCCPT_Cart
    {
        public event Action OnChanged;

        /// <summary>
        /// Both collections must hold the same entries: the dictionary for lookups by slot, the
        /// list for display order.
        /// </summary>
        private readonly Dictionary<RCCPT_CartSlot, RCCPT_CartEntry> entriesBySlot = new Dictionary<RCCPT_CartSlot, RCCPT_CartEntry>();
        private readonly List<RCCPT_CartEntry> ordered = new List<RCCPT_CartEntry>();

        public IReadOnlyList<RCCPT_CartEntry> Entries { get { return ordered; } }
        public int Count { get { return ordered.Count; } }

        public RCCPT_CartEntry Get(RCCPT_CartSlot slot)
        {
            entriesBySlot.TryGetValue(slot, out RCCPT_CartEntry entry);
            return entry;
        }

        public bool Contains(RCCPT_CartSlot slot) { return entriesBySlot.ContainsKey(slot); }

        /// <summary>
        /// Replacing keeps the slot's position: adding A in slot 1, B in slot 2, then C in slot 1
        /// leaves the order C, B. A null entry is ignored without raising the event.
        /// </summary>
        public void AddOrReplace(RCCPT_CartEntry entry)
        {
            if (entry == null) return;
            if (entriesBySlot.TryGetValue(entry.slot, out RCCPT_CartEntry existing))
            {
                // IndexOf finds the old entry by reference; if it is missing from the list the new
                // entry is appended so both collections stay aligned.
                int index = ordered.IndexOf(existing);
                if (index >= 0) ordered[index] = entry; else ordered.Add(entry);
            }
            else ordered.Add(entry);
            entriesBySlot[entry.slot] = entry;

            if (OnChanged != null) OnChanged();
        }

        public bool Remove(RCCPT_CartSlot slot)
        {
            // An absent slot returns false without raising OnChanged.
            if (!entriesBySlot.TryGetValue(slot, out RCCPT_CartEntry existing)) return false;
            entriesBySlot.Remove(slot);
            ordered.Remove(existing);
            if (OnChanged != null) OnChanged();
            return true;
        }

        public void Clear()
        {
            // Clearing an empty cart raises no event.
            if (ordered.Count == 0) return;
            entriesBySlot.Clear();
            ordered.Clear();
            if (OnChanged != null) OnChanged();
        }

        public int BaseTotal
        {
            get
            {
                int total = 0;
                for (int i = 0; i < ordered.Count; i++) total += ordered[i].price;
                return total;
            }
        }
    }
}
