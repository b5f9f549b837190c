/*
 * Caches all stored strings in one dictionary and writes the whole dictionary on every flush, so a
 * flush costs the same however many keys changed. Typed getters parse the cached string and return
 * the given default when the key is absent or can't be parsed. Typed setters store the value's
 * ToString text. Awake must run before any flush, since it sets the file path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Framework.Services;
using UnityEngine;

namespace Assets.Scripts.Framework.Storage {
    /// <summary>
    /// The DB service. Values live in memory; Flush, or a set that saves instantly, writes them all
    /// to one encrypted file under Application.persistentDataPath, one "key=value" line each.
    /// Awake reads that file back.
    /// </summary>
    public class EncryptedStorage : DB {

        public const string FILE_NAME = "storage.dat";

        private readonly string _cryptKey;
        private readonly byte[] _cryptIV;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private string _filePath;
        /// <summary>
        /// Set by each SetString and cleared after a flush. Destroy writes only when it is set.
        /// </summary>
        private bool _isDirty;

        public EncryptedStorage(string cryptKey, byte[] cryptIV) {
            _cryptKey = cryptKey;
            _cryptIV = cryptIV;
        }

        public void Awake() {
            Directory.CreateDirectory(Application.persistentDataPath);
            _filePath = Path.Combine(Application.persistentDataPath, FILE_NAME);
            // Clearing first means a second Awake reloads from the file and drops unsaved values.
            _values.Clear();
            EncryptedLocalReader reader = new EncryptedLocalReader(_filePath, _cryptKey, _cryptIV);
            try {
                string line;
                while ((line = reader.ReadLine()) != null) {
                    int separator = line.IndexOf('=');
                    // Lines with no '=' or an empty key are skipped. Splitting at the first '='
                    // lets values hold '=': "a=b=c" gives key "a" and value "b=c". A later line
                    // with the same key overwrites an earlier one.
                    if (separator > 0) {
                        _values[line.Substring(0, separator)] = line.Substring(separator + 1);
                    }
                }
            } finally {
                reader.Close();
            }
        }

        public void Start() {}

        public void Destroy() {
            if (_isDirty) {
                Flush();
            }
        }

        public int GetInt(string key, int defaultValue = 0) {
            string value;
            int result;
            return _values.TryGetValue(key, out value) && int.TryParse(value, out result) ? result : defaultValue;
        }

        public void SetInt(string key, int value, bool saveInstantly) {
            SetString(key, value.ToString(), saveInstantly);
        }

        public bool GetBool(string key, bool defaultValue = false) {
            string value;
            bool result;
            // bool.TryParse accepts the "True" and "False" text that SetBool writes, ignoring
            // case.
            return _values.TryGetValue(key, out value) && bool.TryParse(value, out result) ? result : defaultValue;
        }

        public void SetBool(string key, bool value, bool saveInstantly) {
            SetString(key, value.ToString(), saveInstantly);
        }

        public string GetString(string key, string defaultValue = "") {
            string value;
            return _values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public void SetString(string key, string value, bool saveInstantly) {
            _values[key] = value;
            _isDirty = true;
            if (saveInstantly) {
                Flush();
            }
        }

        public bool HasKey(string key) {
            return _values.ContainsKey(key);
        }

        public void Flush() {
            EncryptedLocalWriter writer = new EncryptedLocalWriter(_filePath, _cryptKey, _cryptIV);
            try {
                foreach (KeyValuePair<string, string> pair in _values) {
                    writer.WriteLine(pair.Key + "=" + pair.Value);
                }
            } finally {
                writer.Close();
            }
            // The flag is cleared only after the writer closes, so an exception while writing
            // leaves the data marked dirty and Destroy flushes again.
            _isDirty = false;
        }
    }
}
