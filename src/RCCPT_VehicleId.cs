using System;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// A vehicle's stable save identity — the SOLE authority for ownership/skin/loadout GUID keys.
    /// Write-through keeps the live RCCP_Customizer loading exactly this GUID.
    /// </summary>
    [DefaultExecutionOrder(-100)]
    [DisallowMultipleComponent]
    [AddComponentMenu("ValvoLor Games/RCCP Tuner/RCCPT Vehicle Id")]
    public class RCCPT_VehicleId : MonoBehaviour
    {
        /// <summary>
        /// Execution order -100 makes Awake run before default-order scripts, so they already see
        /// the GUID written into saveFileName.
        /// </summary>
        [SerializeField]
        [Tooltip("Stable save identity for this vehicle. Auto-generated. Regenerating forks ownership and orphans the old save.")]
        private string guid = "";

        [Tooltip("Write the GUID into RCCP_Customizer.saveFileName (recommended). Disable only for custom keying.")]
        public bool writeThroughToSaveFileName = true;

        [Tooltip("Migrate an existing transform-name-keyed RCCP save to the GUID key once.")]
        public bool migrateLegacySaveKey = true;

        [Tooltip("Optional display name shown in the tuner top bar. Empty = cleaned-up transform name.")]
        public string displayName = "";

        public string Guid
        {
            get
            {
                // Generated lazily. Format "N" is 32 hex digits with no hyphens.
                if (string.IsNullOrEmpty(guid)) guid = System.Guid.NewGuid().ToString("N");
                return guid;
            }
        }

        private void Awake()
        {
            EnsureValidAndUnique();
            ApplyToCustomizer();
        }

        private void OnValidate()
        {
            // Fills only an empty id; duplicates are resolved in Awake.
            if (string.IsNullOrEmpty(guid)) guid = System.Guid.NewGuid().ToString("N");
        }

        /// Safe on duplicated prefabs: a scene-duplicated copy inherits the source GUID and would
        /// permanently share its ownership/saves — regenerate on collision.
        public void EnsureValidAndUnique()
        {
            if (string.IsNullOrEmpty(guid)) { guid = System.Guid.NewGuid().ToString("N"); return; }
            // Inactive objects are included. The component whose Awake runs later regenerates; the
            // earlier one keeps the GUID. An empty guid never matches a filled one. The new id is
            // derived from the shared one, so the duplicate gets the same save key on every launch;
            // the scan restarts until it matches no other.
            RCCPT_VehicleId[] all = FindObjectsByType<RCCPT_VehicleId>(FindObjectsInactive.Include, FindObjectsSortMode.None);
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i] != null && all[i] != this && all[i].guid == guid)
                {
                    using (var md5 = System.Security.Cryptography.MD5.Create())
                        guid = new System.Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(guid))).ToString("N");
                    Debug.LogWarning($"[RCCP Tuner] Duplicate vehicle id detected on '{name}' — regenerated. The duplicate keeps its own save identity.", this);
                    i = -1;
                }
            }
        }

        /// <summary>Write the GUID into the live RCCP_Customizer so RCCP loads THIS exact save file.</summary>
        public void ApplyToCustomizer()
        {
            if (!writeThroughToSaveFileName) return;
            RCCP_CarController car = GetComponentInParent<RCCP_CarController>(true);
            if (car == null) return;
            RCCP_Customizer customizer = car.GetComponentInChildren<RCCP_Customizer>(true);
            if (customizer == null) return;

            string saveKey = Guid;
            if (migrateLegacySaveKey)
            {
                // One-time adoption of the transform-name-keyed saves any pre-GUID customizer wrote.
                string legacyKey = car.transform.name;
                // Copies only when the GUID key has no save yet, so an existing GUID save is never
                // overwritten. The legacy key is left in place.
                if (!string.IsNullOrEmpty(legacyKey) && PlayerPrefs.HasKey(legacyKey) && !PlayerPrefs.HasKey(saveKey))
                    PlayerPrefs.SetString(saveKey, PlayerPrefs.GetString(legacyKey));
            }
            // Written after migration, so the customizer is keyed to a save that already holds any
            // adopted data.
            customizer.saveFileName = saveKey;
        }

        /// <summary>Editor/runtime: rotate the GUID (forks ownership — destructive, intentional).</summary>
        public void Regenerate()
        {
            guid = System.Guid.NewGuid().ToString("N");
            ApplyToCustomizer();
        }
    }
}
