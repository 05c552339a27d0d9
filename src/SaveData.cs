using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Serializable save record. One plain class on purpose: it is what the save backends
    /// (PlayerPrefs / file / custom) ship around as one JSON blob.
    /// </summary>
    [Serializable]
    public class RCCPT_SaveData
    {
        /// <summary>
        /// Format version carried in every blob; nothing shown reads it.
        /// </summary>
        public int version = 1;

        /// <summary>Wallet balance.</summary>
        public int balance;
        /// <summary>
        /// False in a fresh record; set once the starting balance has been seeded.
        /// </summary>
        public bool initialized;

        /// <summary>Global owned keys: body / paint / wheel / extra sets / tuning unlock.</summary>
        public List<string> globalOwned = new List<string>();

        /// <summary>Per-vehicle upgrade state, keyed by RCCP vehicle GUID (no SO mutation).</summary>
        public List<RCCPT_VehicleUpgradeRecord> vehicleUpgrades = new List<RCCPT_VehicleUpgradeRecord>();

        /// <summary>
        /// Per-vehicle paint finish snapshots, keyed by RCCP vehicle GUID, so purchased finishes
        /// survive a scene reload.
        /// </summary>
        public List<RCCPT_VehicleFinishRecord> vehicleFinishes = new List<RCCPT_VehicleFinishRecord>();
    }

    /// <summary>One vehicle's leveled upgrade purchases.</summary>
    [Serializable]
    public class RCCPT_VehicleUpgradeRecord
    {
        public string vehicleId = "";
        public int engineLevel;
        public int brakeLevel;
        public int handlingLevel;
        public int speedLevel;
    }

    /// <summary>
    /// One vehicle's saved paint finish (active/metallic/smoothness/clearcoat/finish id), keyed by
    /// vehicle GUID.
    /// </summary>
    [Serializable]
    public class RCCPT_VehicleFinishRecord
    {
        public string vehicleId = "";
        public bool active;
        /// <summary>
        /// Default finish values apply to records created before any finish is set.
        /// </summary>
        public float metallic = 0.22f;
        public float smoothness = 0.95f;
        public float clearcoat = 1f;
        public string finishId = "";
    }
}
