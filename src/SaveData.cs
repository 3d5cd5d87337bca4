/*
 * Wraps PlayerPrefs for ints, lists and serializable objects, storing lists and objects as JSON
 * strings. Getters return the caller's default only when the key is absent; a stored key is always
 * parsed as the requested type. Setters only stage values in PlayerPrefs, so call Save to flush
 * them promptly.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 端末へのデータ保存(PlayerPrefs + JsonUtility)
/// </summary>
public static class SaveData
{
    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    // JsonUtilityはリストを直接扱えないのでラッパーに入れて保存する
    public static List<T> GetList<T>(string key, List<T> defaultValue)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }
        // A key written by SetClass instead of SetList parses here with no list inside.
        return JsonUtility.FromJson<Utility.Wrapper<T>>(PlayerPrefs.GetString(key)).list;
    }

    public static void SetList<T>(string key, List<T> list)
    {
        PlayerPrefs.SetString(key, JsonUtility.ToJson(new Utility.Wrapper<T> { list = list }));
    }

    public static T GetClass<T>(string key, T defaultValue)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }
        return JsonUtility.FromJson<T>(PlayerPrefs.GetString(key));
    }

    public static void SetClass<T>(string key, T obj)
    {
        PlayerPrefs.SetString(key, JsonUtility.ToJson(obj));
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    // 保存データを全て消去
    public static void Clear()
    {
        PlayerPrefs.DeleteAll();
        // Flushes immediately so the deletion holds even without a later Save.
        PlayerPrefs.Save();
    }
}
