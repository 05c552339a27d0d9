using System.Globalization;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Economy knobs for RCCP Tuner — referenced by the settings SO. Master toggle, wallet,
    /// currency display, pricing and the tuning unlock price. economyEnabled=false makes the
    /// whole package behave like pure live customization.
    /// </summary>
    [CreateAssetMenu(fileName = "RCCPT_EconomyConfig", menuName = "ValvoLor Games/RCCP Tuner/Economy Config", order = 1)]
    public class RCCPT_EconomyConfig : ScriptableObject
    {
        [Header("Master Toggle")]
        [Tooltip("Off = everything owned/free/unlocked and all wallet UI hides — pure live customization.")]
        public bool economyEnabled = true;

        [Header("Wallet")]
        [Tooltip("One-time starting balance seeded into a fresh save.")]
        [Min(0)]
        public int startingBalance = 25000;

        [Tooltip("Icon shown beside the wallet balance.")]
        public Sprite currencyIcon;

        [Tooltip("Global multiplier applied to every base price (difficulty dial).")]
        [Range(0f, 10f)]
        public float globalPriceMultiplier = 1f;

        [Header("Currency Display")]
        [Tooltip("Currency display name used in UI copy.")]
        public string currencyName = "Credits";

        [Tooltip("Symbol shown next to amounts.")]
        public string currencySymbol = "$";

        [Tooltip("On: \"$100\" — off: \"100 $\".")]
        public bool symbolBeforeAmount = true;

        [Tooltip("On: \"1,000\" — off: \"1000\".")]
        public bool useThousandsSeparator = true;

        [Header("Tuning")]
        [Tooltip("One-time account-wide unlock price for the Tuning category.")]
        [Min(0)]
        public int tuningUnlockPrice = 5000;

        [Header("Debug")]
        [Tooltip("Amount granted by debug / integration reward helpers.")]
        [Min(0)]
        public int debugRewardAmount = 10000;

        /// <summary>
        /// Final price for a raw base price: zero stays zero (free), otherwise scaled by
        /// globalPriceMultiplier and clamped at zero.
        /// </summary>
        public int GetEffectivePrice(int basePrice)
        {
            // Zero and negative base prices both mean free, so the multiplier can never turn a
            // free item into a paid one and a negative price never becomes a refund.
            if (basePrice <= 0) return 0;

            // Rounds to the nearest whole credit, e.g. base 1500 at multiplier 1.25 gives 1875.
            // Multiplier 0 makes every item free. Max(0, ...) keeps the result non-negative even
            // if the multiplier is set below zero from code.
            return Mathf.Max(0, Mathf.RoundToInt(basePrice * globalPriceMultiplier));
        }

        /// <summary>
        /// Format an amount with this config's currency symbol, position and separator settings.
        /// </summary>
        public string Format(int amount)
        {
            // Invariant culture keeps the separator a comma whatever the device locale, so 1234567
            // reads "1,234,567". The other branch prints the plain digits with no grouping.
            var number = useThousandsSeparator
                             ? amount.ToString("N0", CultureInfo.InvariantCulture)
                             : amount.ToString();

            // Symbol first gives "$1,000". Symbol last adds one space, giving "1,000 $".
            return symbolBeforeAmount ? currencySymbol + number : number + " " + currencySymbol;
        }
    }
}
