// Stand-in for UnityEngine.PlayerPrefs: int and float preferences by key, kept in memory, read
// on first use from the file PlayerPrefs.json in Engine.persistentDataPath and written there by
// Save(). Engine.Reset() forgets what is in memory, as a restart of the game would (the file stays,
// so the next use reads it again; what was set but not saved is lost). A key holds one kind of
// value: getting it as the other kind gives the default. The file:
//   { "int": { "key": 1 }, "float": { "key": 0.5 } }
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps set values in memory until Save is called, and Engine.Reset drops any that were not
    /// saved, unlike Unity, which also writes PlayerPrefs to disk when the application quits
    /// normally; only int and float keys exist here, while Unity also has string values, HasKey,
    /// DeleteKey and DeleteAll.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private static bool read;

        static PlayerPrefs()
        {
            Engine.onReset += Forget;
        }

        public static int GetInt(string key, int defaultValue)
        {
            ReadOnce();
            return ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            ReadOnce();
            floats.Remove(key);
            ints[key] = value;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            ReadOnce();
            return floats.TryGetValue(key, out float value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            ReadOnce();
            ints.Remove(key);
            floats[key] = value;
        }

        public static void Save()
        {
            ReadOnce();
            Directory.CreateDirectory(Engine.persistentDataPath);
            using (FileStream stream = File.Create(Path.Combine(Engine.persistentDataPath, FileName)))
            using (Utf8JsonWriter writer = UnitySerializer.CreateWriter(stream, true))
            {
                writer.WriteStartObject();
                writer.WriteStartObject("int");
                foreach (KeyValuePair<string, int> pair in ints)
                {
                    writer.WriteNumber(pair.Key, pair.Value);
                }
                writer.WriteEndObject();
                writer.WriteStartObject("float");
                foreach (KeyValuePair<string, float> pair in floats)
                {
                    writer.WritePropertyName(pair.Key);
                    UnitySerializer.WriteNumber(writer, pair.Value, true);
                }
                writer.WriteEndObject();
                writer.WriteEndObject();
            }
        }

        private static void Forget()
        {
            ints.Clear();
            floats.Clear();
            read = false;
        }

        private static void ReadOnce()
        {
            if (read)
            {
                return;
            }
            read = true;
            string file = Path.Combine(Engine.persistentDataPath, FileName);
            if (!File.Exists(file))
            {
                return;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    JsonElement root = document.RootElement;
                    if (root.TryGetProperty("int", out JsonElement intValues))
                    {
                        foreach (JsonProperty entry in intValues.EnumerateObject())
                        {
                            if (entry.Value.TryGetInt32(out int value))
                            {
                                ints[entry.Name] = value;
                            }
                        }
                    }
                    if (root.TryGetProperty("float", out JsonElement floatValues))
                    {
                        foreach (JsonProperty entry in floatValues.EnumerateObject())
                        {
                            if (UnitySerializer.TryReadDouble(entry.Value, out double value))
                            {
                                floats[entry.Name] = (float)value;
                            }
                        }
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is IOException)
            {
                Debug.LogWarning("PlayerPrefs: cannot read " + file + ": " + e.Message);
            }
        }
    }
}
