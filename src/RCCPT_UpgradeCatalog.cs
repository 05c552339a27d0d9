using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Package-global LEVEL ladders (one per game): what performance levels cost, and what
    /// each level does.
    /// </summary>
    [CreateAssetMenu(fileName = "RCCPT_UpgradeCatalog", menuName = "ValvoLor Games/RCCP Tuner/Upgrade Catalog", order = 16)]
    public class RCCPT_UpgradeCatalog : ScriptableObject
    {
        [Tooltip("Price of engine levels 1-5.")]
        public int[] enginePrices = { 3000, 6000, 10000, 15000, 22000 };

        [Tooltip("Price of brake levels 1-5.")]
        public int[] brakePrices = { 1800, 3600, 6000, 9000, 13000 };

        [Tooltip("Price of handling levels 1-5.")]
        public int[] handlingPrices = { 1800, 3600, 6000, 9000, 13000 };

        [Tooltip("Price of speed levels 1-5.")]
        public int[] speedPrices = { 2400, 4800, 8000, 12000, 17500 };

        /// <summary>
        /// The price ladder for a kind; any other kind falls back to the engine ladder.
        /// </summary>
        public int[] GetLadder(RCCPT_UpgradeKind kind)
        {
            switch (kind)
            {
                case RCCPT_UpgradeKind.Engine:
                    return enginePrices;
                case RCCPT_UpgradeKind.Brake:
                    return brakePrices;
                case RCCPT_UpgradeKind.Handling:
                    return handlingPrices;
                case RCCPT_UpgradeKind.Speed:
                    return speedPrices;
                // An unlisted kind reuses the engine ladder rather than failing.
                default:
                    return enginePrices;
            }
        }

        /// <summary>
        /// Sum of the ladder entries covering the unlock range (fromLevel, toLevel] — the
        /// cost of buying every rung between the two levels. Returns -1 when any rung in
        /// the range is out of the ladder or non-positive, so "couldn't price" is never
        /// treated as free. An empty range (toLevel &lt;= fromLevel) costs 0.
        /// </summary>
        public int GetLadderPrice(RCCPT_UpgradeKind kind, int fromLevel, int toLevel)
        {
            var ladder = GetLadder(kind);
            var total = 0;

            // Covers levels fromLevel+1 through toLevel. From 1 to 3 sums slots 1 and 2: engine
            // 6000 + 10000 = 16000. When toLevel <= fromLevel the loop never runs and the price is
            // 0, even with a null ladder.
            for (var level = fromLevel + 1; level <= toLevel; level++)
            {
                var rung = level - 1;
                // A rung outside the ladder (e.g. level 6 on a 5-entry ladder) or a zero/negative
                // price aborts with -1, so a missing price is never summed as free.
                if (ladder == null || rung < 0 || rung >= ladder.Length ||
                    ladder[rung] <= 0)
                    return -1;

                // Buying the whole default engine ladder from level 0 totals 56000.
                total += ladder[rung];
            }

            return total;
        }

        /// <summary>
        /// Element i describes level i+1; OnValidate keeps each array at exactly 5.
        /// </summary>
        [Header("Level descriptions (element i = level i+1, optional)")]
        [TextArea(2, 4)]
        public string[] engineDescriptions = new string[RCCPT_CustomizerAdapter.MaxUpgradeLevel];
        [TextArea(2, 4)]
        public string[] brakeDescriptions = new string[RCCPT_CustomizerAdapter.MaxUpgradeLevel];
        [TextArea(2, 4)]
        public string[] handlingDescriptions = new string[RCCPT_CustomizerAdapter.MaxUpgradeLevel];
        [TextArea(2, 4)]
        public string[] speedDescriptions = new string[RCCPT_CustomizerAdapter.MaxUpgradeLevel];

        /// <summary>
        /// The level-description ladder for a kind; any other kind falls back to the engine
        /// ladder. Slot [level - 1] holds the text of that level.
        /// </summary>
        public string[] GetDescriptions(RCCPT_UpgradeKind kind)
        {
            switch (kind)
            {
                case RCCPT_UpgradeKind.Engine:
                    return engineDescriptions;
                case RCCPT_UpgradeKind.Brake:
                    return brakeDescriptions;
                case RCCPT_UpgradeKind.Handling:
                    return handlingDescriptions;
                case RCCPT_UpgradeKind.Speed:
                    return speedDescriptions;
                default:
                    return engineDescriptions;
            }
        }

        /// <summary>
        /// The description text for a kind at a 1-based LEVEL (not a 0-based slot) —
        /// element (level - 1) of that kind's ladder. Null/empty/out-of-range = "",
        /// never null.
        /// </summary>
        public string GetDescription(RCCPT_UpgradeKind kind, int level)
        {
            var descriptions = GetDescriptions(kind);
            // Level is 1-based, so level 1 reads slot 0, and level 0 or below returns "".
            var slot = level - 1;

            if (descriptions == null || slot < 0 || slot >= descriptions.Length)
                return "";

            // An unfilled slot reads as "" so callers never receive null.
            return descriptions[slot] ?? "";
        }

        /// <summary>
        /// Editor-time safety net — keeps every description ladder exactly 5 long after
        /// inspector edits.
        /// </summary>
        private void OnValidate()
        {
            // Runs in the editor after inspector edits and asset loads, re-fitting all four
            // ladders each time.
            engineDescriptions = Normalize(engineDescriptions);
            brakeDescriptions = Normalize(brakeDescriptions);
            handlingDescriptions = Normalize(handlingDescriptions);
            speedDescriptions = Normalize(speedDescriptions);
        }

        /// <summary>
        /// Forces a description ladder to exactly 5 entries — preserving any
        /// authored entries up to 5, padding a short/null ladder and discarding
        /// anything past 5, so <see cref="GetDescription"/>'s [level - 1] index
        /// math stays exact.
        /// </summary>
        private static string[] Normalize(string[] source)
        {
            // A ladder that is already 5 long is returned as is, not copied.
            if (source != null && source.Length == RCCPT_CustomizerAdapter.MaxUpgradeLevel)
                return source;

            var normalized = new string[RCCPT_CustomizerAdapter.MaxUpgradeLevel];

            // Copies at most 5 entries: a 7-long array loses its last two, and a 3-long one keeps
            // three and pads two nulls.
            for (var i = 0; source != null && i < source.Length && i < RCCPT_CustomizerAdapter.MaxUpgradeLevel; i++)
                normalized[i] = source[i];

            return normalized;
        }
    }
}
