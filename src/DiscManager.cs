/*
 * Persists RuntimeData.MyProfileData as a JSON file under Application.persistentDataPath, using
 * Newtonsoft.Json. Load reads the file back and reports whether it was there, Save writes it, and
 * ClearData wipes PlayerPrefs and every file under that folder.
 */
using System;
using System.IO;
using Data;
using Newtonsoft.Json;
using UnityEngine;

public static class DiscManager
{
    private const string p_MyProfile = "MyProfileData.json";

    #region Load and Save Methods

    public static bool Load()
    {
        // Existence is checked before loading, so the return value tells whether saved data
        // existed even if parsing then fails.
        var profileFileExists = File.Exists(Path.Combine(Application.persistentDataPath, p_MyProfile));
        LoadMyProfileData();
        return profileFileExists;
    }

    public static void Save()
    {
        SaveMyProfileData();
    }

    #endregion


    #region Save And Load Proccesses

    private static void LoadMyProfileData()
    {
        var settings = new JsonSerializerSettings()
        {
            Converters = { new AdAlbomDataConverter(), new MediaDataConverter() }
        };
        // A missing or unreadable file, or a JSON null, yields null here, which is replaced by a
        // new MyProfileData, so loading never leaves the runtime profile null.
        RuntimeData.MyProfileData = LoadJson<MyProfileData>(p_MyProfile, settings) ?? new MyProfileData();
    }

    private static void SaveMyProfileData()
    {
        var settings = new JsonSerializerSettings()
        {
            Converters = { new MediaDataConverter() }
        };
        SaveJson(RuntimeData.MyProfileData, p_MyProfile, settings);
    }

    #endregion


    #region Save And Load Actions

    /// <summary>
    /// Any exception while reading or parsing is logged and swallowed, and default(T) is returned.
    /// </summary>
    private static T LoadJson<T>(string path, JsonSerializerSettings settings)
    {
        try
        {
            path = Path.Combine(Application.persistentDataPath, path);
            if (File.Exists(path))
            {
                var json = File.ReadAllText(path);
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError($"Error loading JSON from {path}: {ex.Message}");
        }
        return default;
    }

    /// <summary>
    /// Unlike LoadJson, this lets errors reach the caller.
    /// </summary>
    private static void SaveJson<T>(T obj, string path, JsonSerializerSettings settings)
    {
        path = Path.Combine(Application.persistentDataPath, path);
        var directory = Path.GetDirectoryName(path);
        if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);

        var json = JsonConvert.SerializeObject(obj, settings);
        File.WriteAllText(path, json);
    }

    /// <summary>
    /// The path is appended by plain concatenation, so the argument needs its own leading
    /// separator; the JSON is written without the converter settings.
    /// </summary>
    private static void SaveBinary<T>(T obj, string path)
    {
        path = Application.persistentDataPath + path;
        File.WriteAllText(path, JsonConvert.SerializeObject(obj));
    }

    /// <summary>
    /// Throws if the file is absent, unlike LoadJson.
    /// </summary>
    private static T LoadBinary<T>(string path)
    {
        path = Application.persistentDataPath + path;
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
    }

    #endregion


    public static void ClearData()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        ClearDirectoryContents(Application.persistentDataPath);
    }

    /// <summary>
    /// Deletes files at every level but leaves the emptied subdirectories in place; a missing
    /// directory is a no-op.
    /// </summary>
    private static void ClearDirectoryContents(string directoryPath)
    {
        if (Directory.Exists(directoryPath))
        {
            Array.ForEach(Directory.GetFiles(directoryPath), File.Delete);
            Array.ForEach(Directory.GetDirectories(directoryPath), dir =>
            {
                ClearDirectoryContents(dir);
            });
        }
    }
}
