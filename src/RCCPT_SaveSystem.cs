using System;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Save system — owns the serialized <see cref="RCCPT_SaveData"/> and delegates all device IO
    /// to an <see cref="IRCCPT_SaveBackend"/>. Default backend is PlayerPrefs
    /// (<see cref="RCCPT_PlayerPrefsBackend"/>); hand it any custom backend when you need
    /// portability, multiple save slots, or cloud sync.
    ///
    /// Transaction contract: callers mutate <see cref="Data"/>, notify listeners, then call
    /// <see cref="Persist"/> once.
    /// </summary>
    public class RCCPT_SaveSystem
    {
        private readonly IRCCPT_SaveBackend backend;
        private RCCPT_SaveData data;

        /// <summary>Live save record; lazily loaded on first access.</summary>
        public RCCPT_SaveData Data
        {
            get
            {
                // Data is never null after this, since Load always falls back to a fresh record.
                if (data == null) Load();
                return data;
            }
        }

        public RCCPT_SaveSystem(IRCCPT_SaveBackend saveBackend)
        {
            // A null backend falls back to PlayerPrefs under the default key.
            backend = saveBackend ?? new RCCPT_PlayerPrefsBackend();
            Load();
        }

        /// <summary>(Re)reads from the backend; a corrupt payload resets to a fresh record.</summary>
        public void Load()
        {
            // Cleared first so a failed parse cannot leave the previous record in place.
            data = null;
            try
            {
                string payload = backend.Read();
                if (!string.IsNullOrEmpty(payload))
                {
                    // A non-empty payload that JsonUtility cannot parse throws and lands in the
                    // catch below.
                    data = JsonUtility.FromJson<RCCPT_SaveData>(payload);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("[RCCP Tuner] Save data was corrupt and has been reset. " + e.Message);
            }
            // Covers a missing save, an empty payload and a corrupt one alike.
            if (data == null) data = new RCCPT_SaveData();
        }

        /// <summary>Serialize + write. Swallows backend errors so a broken save never breaks play.</summary>
        public void Persist()
        {
            // Failures are only logged, so the in-memory state may be ahead of what is on disk.
            try { backend.Write(JsonUtility.ToJson(Data)); }
            catch (Exception e) { Debug.LogWarning("[RCCP Tuner] Persist failed (progress kept in memory): " + e.Message); }
        }

        /// <summary>Delete the backend record and load the fresh default. Test utility.</summary>
        public void Wipe()
        {
            try { backend.Delete(); }
            catch (Exception e) { Debug.LogWarning("[RCCP Tuner] Save wipe failed: " + e.Message); }
            // Memory is reset even when the delete failed, so the old save can come back on the
            // next Load.
            data = new RCCPT_SaveData();
        }
    }
}
