using UnityEngine;
using System.Text;

/*
 * PlayerPrefs tool for mobile and desktop targets
 * 
 * Works as a wrapper around UnityEngine.PlayerPrefs. Ints and floats are stored as strings. Offers syntax shortcuts for
 * expected functions of HasKey, GetString, GetInt and GetFloat which return the default value if the referenced key does not exist
 * or its value cannot be parsed.
 * 
 *
 * SYNTAX DEMO:
 *  string test = HPlayerPrefs.GetString("FIRST_NAME", "Bill");
 *  HPlayerPrefs.SetString("FIRST_NAME", "Bob");
 *  int levelsBeat = HPlayerPrefs.GetInt("NUM_COMPLETE", 0);
 *  float gamespeed = HPlayerPrefs.GetFloat("SPIN_SPD", 1.0f);
 * 
 *  HPlayerPrefs.Save();
 *  HPlayerPrefs.DeleteKey("FIRST_NAME");
 *  HPlayerPrefs.DeleteAll();
 * 
 */

public static class HPlayerPrefs {
  private const string JSON_PREFS = "skynest";
  private const string ARGV = "ios_profile";

  public static void DeleteAll() {
    PlayerPrefs.DeleteAll();
  }

  public static void DeleteKey(string key) {
    PlayerPrefs.DeleteKey(key);
  }

  public static void Save() {
    PlayerPrefs.Save();
  }

  public static bool HasKey(string key) {
    return PlayerPrefs.HasKey(key);
  }

  public static string GetString(string key, string defaultValue = "") {
    if(!HasKey(key)) return defaultValue;
    return Get(key);
  }

  /// <summary>
  /// Ints are stored as strings, so a value saved through PlayerPrefs.SetInt is read by GetString
  /// and fails to parse, giving the default.
  /// </summary>
  public static int GetInt(string key, int defaultValue = 0) {
    if(!HasKey(key)) return defaultValue;

    int i = defaultValue;
    // TryParse writes zero on failure, so the explicit default return is needed.
    if(!int.TryParse(Get(key), out i)) return defaultValue;

    return i;
  }

  public static float GetFloat(string key, float defaultValue = 0) {
    if(!HasKey(key)) return defaultValue;

    float value = defaultValue;
    // Parsing uses the current culture, as does ToString in SetFloat, so a value saved under one
    // decimal separator may not parse under another and falls back to the default.
    if(!float.TryParse(Get(key), out value)) return defaultValue;

    return value;
  }

  public static void SetFloat(string key, float value) {
    // Stored as text in the current culture's format.
    PlayerPrefs.SetString(key, value.ToString());
  }

  public static void SetInt(string key, int value) {
    PlayerPrefs.SetString(key, value.ToString());
  }

  public static void SetString(string key, string s) {
    PlayerPrefs.SetString(key, s);
  }

  private static string Get(string k) {
    return PlayerPrefs.GetString(k);
  }
}
