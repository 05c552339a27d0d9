/*
 * Two interchangeable IRCCPT_SaveBackend implementations that store the save JSON as one string.
 * One keeps it in PlayerPrefs under a key, and the other keeps it in a text file under
 * persistentDataPath. Read returns null when nothing is stored. The file backend catches and logs
 * IO exceptions, while the PlayerPrefs backend lets exceptions reach its caller.
 */
using System;
using System.IO;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// PlayerPrefs persistence — the default. This backend keeps the addon dependency-free.
    /// </summary>
    public class RCCPT_PlayerPrefsBackend : IRCCPT_SaveBackend
    {
        public const string DefaultKey = "RCCPT_Save_v1";

        private readonly string key;

        public RCCPT_PlayerPrefsBackend(string saveKey = DefaultKey)
        {
            // A null or empty key falls back to the default.
            key = string.IsNullOrEmpty(saveKey) ? DefaultKey : saveKey;
        }

        public string Read()
        {
            // Returns null rather than an empty string when the key was never written.
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
        }

        public void Write(string json)
        {
            PlayerPrefs.SetString(key, json);
            // Flushes to disk right away instead of waiting for application quit.
            PlayerPrefs.Save();
        }

        public void Delete()
        {
            PlayerPrefs.DeleteKey(key);
            PlayerPrefs.Save();
        }

        public bool Exists() => PlayerPrefs.HasKey(key);
    }

    /// <summary>
    /// JSON file backend under persistentDataPath.
    /// </summary>
    public class RCCPT_JsonFileBackend : IRCCPT_SaveBackend
    {
        public const string DefaultFileName = "rccp_tuner_save.json";

        private readonly string path;

        public RCCPT_JsonFileBackend(string fileName = DefaultFileName)
        {
            // The full path is fixed at construction, and an empty name uses the default file.
            path = Path.Combine(Application.persistentDataPath,
                                string.IsNullOrEmpty(fileName) ? DefaultFileName : fileName);
        }

        public string Read()
        {
            // A read error returns null, the same as a missing file.
            try { return File.Exists(path) ? File.ReadAllText(path) : null; }
            catch (Exception e) { Debug.LogWarning("[RCCP Tuner] Save file read failed: " + e.Message); return null; }
        }

        public void Write(string json)
        {
            // Write failures are logged here, so they never reach a caller's catch block.
            try { File.WriteAllText(path, json); }
            catch (Exception e) { Debug.LogWarning("[RCCP Tuner] Save file write failed: " + e.Message); }
        }

        public void Delete()
        {
            try { if (File.Exists(path)) File.Delete(path); }
            catch (Exception e) { Debug.LogWarning("[RCCP Tuner] Save file delete failed: " + e.Message); }
        }

        public bool Exists()
        {
            // Any exception counts as no file.
            try { return File.Exists(path); }
            catch { return false; }
        }
    }
}
