// Small working replacement for Easy Save 2: values, lists and dictionaries saved by key, one text file per key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class ES2
{
    // File of a key under persistentDataPath/ES2; the key is escaped so any character is safe.
    static string PathOf(string key) { return Path.Combine(Application.persistentDataPath, "ES2", Uri.EscapeDataString(key)); }

    static void Write(string key, IEnumerable<string> lines)
    {
        string p = PathOf(key);
        Directory.CreateDirectory(Path.GetDirectoryName(p));
        File.WriteAllLines(p, lines);
    }

    static string[] Read(string key)
    {
        if (!Exists(key)) throw new InvalidOperationException("ES2: no data saved with key " + key);
        return File.ReadAllLines(PathOf(key));
    }

    // One value per line: strings escaped and marked with a quote, null as "null", numbers invariant.
    static string Enc(object v) { return v == null ? "null" : v is string s ? "\"" + Uri.EscapeDataString(s) : Convert.ToString(v, CultureInfo.InvariantCulture); }
    static T Dec<T>(string s) { return s == "null" ? default(T) : typeof(T) == typeof(string) ? (T)(object)Uri.UnescapeDataString(s.Substring(1)) : (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture); }

    public static void Save<T>(T value, string key) { Write(key, new[] { Enc(value) }); }
    public static void Save<T>(List<T> value, string key) { Write(key, value.Select(v => Enc(v))); }
    public static void Save<K, V>(Dictionary<K, V> value, string key) { Write(key, value.Select(p => Enc(p.Key) + "\t" + Enc(p.Value))); }

    public static T Load<T>(string key) { return Dec<T>(Read(key)[0]); }
    public static List<T> LoadList<T>(string key) { return Read(key).Select(Dec<T>).ToList(); }
    public static Dictionary<K, V> LoadDictionary<K, V>(string key)
    {
        return Read(key).Select(l => l.Split('\t')).ToDictionary(p => Dec<K>(p[0]), p => Dec<V>(p[1]));
    }

    public static bool Exists(string key) { return File.Exists(PathOf(key)); }
    public static void Delete(string key) { File.Delete(PathOf(key)); }
}
