// Stand-in for Anti-Cheat Toolkit's ObscuredTypes: value holders with the conversions and
// operators the game uses (nothing is obscured here), and ObscuredPrefs, a key-value store kept
// in the plain prefs file (Prefs.cs). As with the real types, a holder has no public state, so
// XmlSerializer writes it as an empty element.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        private int value;

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt { value = value };
        }

        public static implicit operator int(ObscuredInt obscured)
        {
            return obscured.value;
        }

        public static ObscuredInt operator ++(ObscuredInt obscured)
        {
            return obscured.value + 1;
        }

        public static ObscuredInt operator --(ObscuredInt obscured)
        {
            return obscured.value - 1;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    public struct ObscuredBool
    {
        private bool value;

        public static implicit operator ObscuredBool(bool value)
        {
            return new ObscuredBool { value = value };
        }

        public static implicit operator bool(ObscuredBool obscured)
        {
            return obscured.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    public struct ObscuredDouble
    {
        private double value;

        public static implicit operator ObscuredDouble(double value)
        {
            return new ObscuredDouble { value = value };
        }

        public static implicit operator double(ObscuredDouble obscured)
        {
            return obscured.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    public sealed class ObscuredString
    {
        private string value;

        private ObscuredString()
        {
        }

        public static implicit operator ObscuredString(string value)
        {
            return value == null ? null : new ObscuredString { value = value };
        }

        public static implicit operator string(ObscuredString obscured)
        {
            return obscured?.value;
        }

        public override string ToString()
        {
            return value;
        }
    }

    public static class ObscuredPrefs
    {
        public static void SetString(string key, string value)
        {
            PrefsFile.Values[key] = value;
        }

        public static void SetInt(string key, int value)
        {
            PrefsFile.Values[key] = value;
        }

        /// <summary>An empty string for a missing key.</summary>
        public static string GetString(string key)
        {
            return PrefsFile.Values.TryGetValue(key, out object value) && value is string text ? text : string.Empty;
        }

        /// <summary>0 for a missing key.</summary>
        public static int GetInt(string key)
        {
            return PrefsFile.Values.TryGetValue(key, out object value) && value is int number ? number : 0;
        }

        public static void DeleteAll()
        {
            PrefsFile.Values.Clear();
        }

        /// <summary>
        /// Besides writing the whole store to the JSON file, this records a "prefs" event with the
        /// file's path for the host, which the library has no counterpart for.
        /// </summary>
        public static void Save()
        {
            PrefsFile.Write();
        }
    }
}
