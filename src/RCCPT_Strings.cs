/*
 * Holds the garage's user-facing text as public static fields and maps each category value to its
 * label. The fields are not readonly, so any code can replace a string at runtime, and
 * CategoryLabel returns whatever its field holds at the time of the call. Entries with numbered
 * placeholders are composite format strings and need that many arguments when formatted.
 */
namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Shipped-build user-facing strings for the garage views.
    /// </summary>
    public static class RCCPT_Strings
    {
        public static string Cart = "CART";
        public static string Checkout = "CHECKOUT";
        public static string Total = "TOTAL";
        public static string ClearCart = "Clear";
        public static string Owned = "OWNED";
        public static string Equipped = "EQUIPPED";
        public static string InCart = "IN CART";
        public static string Locked = "LOCKED";
        public static string Free = "FREE";
        public static string Stock = "Stock";
        /// <summary>
        /// The field is named for acceleration, but the text shown is "TORQUE", which pairs with
        /// the StatUnitTorque unit below.
        /// </summary>
        public static string StatAcceleration = "TORQUE";
        public static string StatTopSpeed = "TOP SPEED";
        public static string StatHandling = "HANDLING";
        public static string StatBrake = "BRAKING";
        /// <summary>
        /// Two placeholders, from value then to value: formatting with 120 and 140 gives "120 &gt;
        /// 140".
        /// </summary>
        public static string StatDeltaFormat = "{0} > {1}";
        public static string StatUnitTorque = "NM";
        public static string StatUnitSpeed = "KM/H";
        public static string StatUnitPercent = "%";
        public static string ToastInsufficientFunds = "Not enough credits.";
        public static string ToastCheckoutComplete = "Purchase complete!";
        public static string ToastCheckoutInvalid = "Cart contains invalid items - remove them and retry.";
        public static string ToastEquipped = "Equipped.";
        /// <summary>Format-string form: item name, then price.</summary>
        public static string ToastAddedToCartFormat = "Added to cart: {0}  {1}";
        public static string DiscardCartTitle = "Leave the garage?";
        /// <summary>
        /// {0} takes the item count and {1} the total. With 3 and "4,500" it reads "Your cart still
        /// holds 3 item(s) worth 4,500. …".
        /// </summary>
        public static string DiscardCartBody = "Your cart still holds {0} item(s) worth {1}. Leaving discards them and reverts the car.";
        public static string DiscardConfirm = "Discard & Leave";
        public static string DiscardCancel = "Stay";
        /// <summary>
        /// One placeholder. Formatting with fewer arguments than the highest index throws a
        /// FormatException.
        /// </summary>
        public static string UnlockTuningFormat = "Unlock Tuning - {0}";
        public static string TuningLockedHint = "Camber, suspension and color tuning unlocks account-wide, once.";
        /// <summary>
        /// The embedded \n splits the message onto two lines wherever the text component renders
        /// line breaks.
        /// </summary>
        public static string CartEmpty = "Cart is empty.\nClick an item you don't own yet to stage it here.";
        /// <summary>Format: "Brakes  Lv.2 > Lv.4".</summary>
        public static string UpgradeRangeFormat = "{0}  Lv.{1} > Lv.{2}";
        public static string CartLockHint = "Close the cart to keep browsing.";
        public static string CartRemaining = "REMAINING";
        public static string CartMissing = "MISSING";
        public static string PreviewBadge = "PREVIEW";
        public static string TuningReset = "RESET";
        public static string PaintModeColors = "COLORS";
        public static string PaintModeCustom = "CUSTOM";
        public static string PaintModeFinish = "FINISH";
        public static string CustomColorName = "Custom Color";
        public static string FinishStock = "Factory";
        public static string HueLabel = "HUE";
        public static string SaturationLabel = "SAT";
        public static string BrightnessLabel = "BRIGHT";
        public static string ApplyCustomColor = "APPLY";
        /// <summary>
        /// The formatted variant of ApplyCustomColor. {0} is filled with one value, so the label
        /// becomes "APPLY - " followed by that value.
        /// </summary>
        public static string ApplyCustomColorFormat = "APPLY - {0}";
        public static string CustomColorHint = "Pick any color. Unlocks once, account-wide.";
        public static string ClearCartTitle = "Clear the cart?";
        /// <summary>
        /// Takes the same two arguments in the same order as DiscardCartBody: item count, then
        /// worth.
        /// </summary>
        public static string ClearCartBody = "This removes all {0} staged item(s) worth {1}. Nothing is purchased and the car reverts to what you own.";
        public static string ClearCartConfirm = "Clear Cart";
        public static string ClearCartCancel = "Keep Items";
        public static string CategoryPaint = "PAINT";
        public static string CategoryWheels = "WHEELS";
        public static string CategoryEngine = "ENGINE";
        public static string CategoryBrake = "BRAKES";
        public static string CategoryHandling = "HANDLING";
        public static string CategorySpeed = "SPEED";
        public static string CategorySpoiler = "SPOILER";
        public static string CategorySiren = "SIREN";
        public static string CategoryDecal = "DECALS";
        public static string CategoryNeon = "NEON";
        public static string CategoryTuning = "TUNING";

        /// <summary>
        /// Returns the matching Category* field for each named case, so reassigning CategoryPaint
        /// changes the label for Paint on the next call.
        /// </summary>
        public static string CategoryLabel(RCCPT_Category category)
        {
            switch (category)
            {
                case RCCPT_Category.Paint: return CategoryPaint;
                case RCCPT_Category.Wheels: return CategoryWheels;
                case RCCPT_Category.Engine: return CategoryEngine;
                case RCCPT_Category.Brake: return CategoryBrake;
                case RCCPT_Category.Handling: return CategoryHandling;
                case RCCPT_Category.Speed: return CategorySpeed;
                case RCCPT_Category.Spoiler: return CategorySpoiler;
                case RCCPT_Category.Siren: return CategorySiren;
                case RCCPT_Category.Decal: return CategoryDecal;
                case RCCPT_Category.Neon: return CategoryNeon;
                case RCCPT_Category.Tuning: return CategoryTuning;
                // Enum values without a case fall back to their own name in upper case.
                // ToUpperInvariant keeps the casing independent of the player's culture, so the
                // same name always yields the same label.
                default: return category.ToString().ToUpperInvariant();
            }
        }
    }
}
