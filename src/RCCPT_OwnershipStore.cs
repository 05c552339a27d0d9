using System.Collections.Generic;
using UnityEngine;
using QualeVo.RCCP;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Ownership — the single source of truth for "what did the player buy".
    ///
    /// NEVER modifies an upgrade/style scriptable object: everything is a per-vehicle, GUID-keyed
    /// addressbook that rides along in the save data. Upgrades are LEVELED per vehicle and per
    /// category (Engine / Brake / Handling / Speed each 0–5), which is why they live here as ints
    /// rather than as ownership keys; every other shop item is a plain global owned key.
    /// </summary>
    public class RCCPT_OwnershipStore
    {
        /// <summary>Global owned key for the one-time, account-wide tuning unlock.</summary>
        public const string TuningUnlockKey = "tuning:unlock";

        private readonly RCCPT_SaveSystem save;

        public event System.Action OnOwnershipChanged;

        public RCCPT_OwnershipStore(RCCPT_SaveSystem saveSystem)
        {
            save = saveSystem;
        }

        // ------------------------------------------------------------------
        // Global owned keys (body / paint / wheel / extra sets / tuning unlock)
        // ------------------------------------------------------------------
        public bool IsOwnedGlobal(string key)
        {
            // Null or empty keys always read as not owned.
            return !string.IsNullOrEmpty(key) && save.Data.globalOwned.Contains(key);
        }

        public void MarkOwnedGlobal(string key)
        {
            // Duplicates and empty keys are skipped, so the owned list holds each key once and no
            // event fires for a repeat.
            if (string.IsNullOrEmpty(key) || save.Data.globalOwned.Contains(key)) return;
            save.Data.globalOwned.Add(key);
            RaiseChanged();
        }

        // ------------------------------------------------------------------
        // Per-vehicle upgrade levels (0–5 per category)
        // ------------------------------------------------------------------
        /// <summary>Owned level for a vehicle category. Missing vehicle = stock level 0.</summary>
        public int GetVehicleUpgradeLevel(string vehicleGuid, RCCPT_UpgradeKind kind)
        {
            // Lookup only, never creates a record, so reading a level cannot grow the save data.
            RCCPT_VehicleUpgradeRecord record = FindRecord(vehicleGuid, false);
            if (record == null) return 0;
            switch (kind)
            {
                case RCCPT_UpgradeKind.Engine:   return record.engineLevel;
                case RCCPT_UpgradeKind.Brake:    return record.brakeLevel;
                case RCCPT_UpgradeKind.Handling: return record.handlingLevel;
                case RCCPT_UpgradeKind.Speed:    return record.speedLevel;
                default: return 0;
            }
        }

        public void SetVehicleUpgradeLevel(string vehicleGuid, RCCPT_UpgradeKind kind, int level)
        {
            // Without a GUID there is no record to attach the level to, so the call does nothing.
            if (string.IsNullOrEmpty(vehicleGuid)) return;
            RCCPT_VehicleUpgradeRecord record = FindRecord(vehicleGuid, true);
            // Levels outside 0–5 are clamped, e.g. 7 stores 5 and -1 stores 0.
            level = Mathf.Clamp(level, 0, RCCPT_CustomizerAdapter.MaxUpgradeLevel);
            switch (kind)
            {
                case RCCPT_UpgradeKind.Engine:   record.engineLevel = level; break;
                case RCCPT_UpgradeKind.Brake:    record.brakeLevel = level; break;
                case RCCPT_UpgradeKind.Handling: record.handlingLevel = level; break;
                case RCCPT_UpgradeKind.Speed:    record.speedLevel = level; break;
            }
            // Fires even when the stored level did not change or the kind matched no case.
            RaiseChanged();
        }

        // ------------------------------------------------------------------
        // Per-vehicle paint finish
        // ------------------------------------------------------------------

        /// <summary>The vehicle's saved finish record, or null when none was saved.</summary>
        public RCCPT_VehicleFinishRecord GetVehiclePaintFinish(string vehicleGuid)
        {
            if (string.IsNullOrEmpty(vehicleGuid)) return null;
            List<RCCPT_VehicleFinishRecord> list = save.Data.vehicleFinishes;
            for (int i = 0; i < list.Count; i++)
            {
                // First match wins; records are expected to be unique per vehicle, which
                // SetVehiclePaintFinish keeps by reusing a found record.
                if (list[i].vehicleId == vehicleGuid) return list[i];
            }
            return null;
        }

        /// <summary>
        /// Stores the finish fields (active / metallic / smoothness / clearcoat / finish id) per
        /// vehicle GUID, so purchased finishes survive scene reloads. Values are range-clamped here.
        /// </summary>
        public void SetVehiclePaintFinish(string vehicleGuid, bool active, float metallic, float smoothness, float clearcoat, string finishId)
        {
            if (string.IsNullOrEmpty(vehicleGuid)) return;
            RCCPT_VehicleFinishRecord record = GetVehiclePaintFinish(vehicleGuid);
            // The first save for a vehicle appends a record; later saves overwrite the same one.
            if (record == null)
            {
                record = new RCCPT_VehicleFinishRecord { vehicleId = vehicleGuid };
                save.Data.vehicleFinishes.Add(record);
            }
            record.active = active;
            record.metallic = Mathf.Clamp01(metallic);
            record.smoothness = Mathf.Clamp01(smoothness);
            // Clearcoat allows up to 2, unlike metallic and smoothness which clamp to 0–1.
            record.clearcoat = Mathf.Clamp(clearcoat, 0f, 2f);
            // Null finish ids are stored as empty strings so the serialized record never holds
            // null.
            record.finishId = finishId ?? "";
            RaiseChanged();
        }

        public void RaiseChanged() => OnOwnershipChanged?.Invoke();

        /// <summary>
        /// Returns null for an empty GUID even when createIfMissing is true; the setter guards this
        /// before calling.
        /// </summary>
        private RCCPT_VehicleUpgradeRecord FindRecord(string vehicleGuid, bool createIfMissing)
        {
            if (string.IsNullOrEmpty(vehicleGuid)) return null;
            List<RCCPT_VehicleUpgradeRecord> list = save.Data.vehicleUpgrades;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].vehicleId == vehicleGuid) return list[i];
            }
            if (!createIfMissing) return null;
            RCCPT_VehicleUpgradeRecord record = new RCCPT_VehicleUpgradeRecord { vehicleId = vehicleGuid };
            list.Add(record);
            return record;
        }
    }
}
