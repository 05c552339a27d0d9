/*
 * Holds the game's one set of package-wide defaults in a ScriptableObject loaded from Resources.
 * The static cache is cleared at SubsystemRegistration, so every play session starts with no
 * cached asset, and the first read of Instance loads it again. The fields give the fallback
 * catalog set, economy config, theme and shot library, along with the save backend, garage
 * behaviour flags, category rail order and logging. Nothing here checks or links these fields.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Package-wide fallbacks for RCCP Tuner — ONE SO per game, loaded automatically from
    /// Resources (name it exactly "RCCPT_Settings"; singleton via Resources.Load). Per-controller
    /// catalog sets override defaultCatalogSet; per-controller theme overrides theme.
    /// </summary>
    public class RCCPT_Settings : ScriptableObject
    {
        // ---- Singleton --------------------------------------------------------

        static RCCPT_Settings instance;

        /// <summary>Drop stale domain-reload instances before the next load.</summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() => instance = null;

        /// <summary>The game's one settings SO — loaded once from Resources and cached.</summary>
        public static RCCPT_Settings Instance
        {
            // Lazy getter. The asset is loaded only on first access and is not created when it is
            // missing.
            get
            {
                // Unity's overloaded null check also treats a destroyed asset as null, so a
                // destroyed asset triggers a fresh load.
                if (instance != null)
                    return instance;

                // The asset must be named exactly "RCCPT_Settings" in a Resources folder. If it is
                // not found, Load returns null and the next access tries again.
                instance = Resources.Load<RCCPT_Settings>("RCCPT_Settings");

                // May return null, so callers must handle a missing settings asset.
                return instance;
            }
        }

        // ---- Defaults ---------------------------------------------------------

        [Header("Defaults (controller overrides win)")]
        public RCCPT_CatalogSet defaultCatalogSet;

        /// <summary>
        /// Fallback economy config. Its economyEnabled flag decides whether pricing and the wallet
        /// apply at all.
        /// </summary>
        public RCCPT_EconomyConfig economyConfig;

        public RCCPT_Theme theme;

        public RCCPT_ShotLibrary shotLibrary;

        /// <summary>
        /// Defaults to false, which keeps PlayerPrefs storage.
        /// </summary>
        [Header("Persistence")]
        [Tooltip("Store the economy blob as a JSON file under persistentDataPath instead of PlayerPrefs (NOT WebGL-safe).")]
        public bool useJsonFileBackend;

        [Header("Behaviour")]
        [Tooltip("Revert un-purchased previews when the garage closes (recommended).")]
        public bool revertPreviewOnLeave = true;

        [Tooltip("Hide RCCP's HUD (dashboard / mobile controllers) while the garage is open, restoring exact states on close.")]
        public bool hideRCCPHudWhileOpen = true;

        /// <summary>
        /// Defaults to true, so a new settings asset shows the grant button until it is turned off
        /// by hand.
        /// </summary>
        [Tooltip("TEST ONLY — shows a '+' button beside the balance that grants the economy config's debug reward. Turn OFF before shipping your game.")]
        public bool debugAddCashButton = true;

        /// <summary>
        /// Order in this list is the rail order. The default lists all eleven categories, Paint
        /// through Tuning.
        /// </summary>
        [Tooltip("Category rail order. Missing capabilities auto-hide.")]
        public List<RCCPT_Category> categoryOrder = new List<RCCPT_Category>
        {
            RCCPT_Category.Paint,
            RCCPT_Category.Wheels,
            RCCPT_Category.Engine,
            RCCPT_Category.Brake,
            RCCPT_Category.Handling,
            RCCPT_Category.Speed,
            RCCPT_Category.Spoiler,
            RCCPT_Category.Siren,
            RCCPT_Category.Decal,
            RCCPT_Category.Neon,
            RCCPT_Category.Tuning
        };

        // ---- Logging ----------------------------------------------------------

        [Header("Logging")]
        [Tooltip("Verbose informational logging (keep OFF for releases).")]
        public bool verboseLogging = false;
    }
}
