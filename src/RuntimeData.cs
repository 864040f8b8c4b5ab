using System.Collections.Generic;
using Data;
using UnityEngine;

/// <summary>
/// State of the running session shared between the managers; SetDefault puts it back as after a
/// fresh start (logout).
/// </summary>
public static class RuntimeData
{
    private static MyProfileData _myProfileData = new MyProfileData();

    /// <summary>
    /// Never null: setting null keeps an empty profile.
    /// </summary>
    public static MyProfileData MyProfileData
    {
        get => _myProfileData;
        set => _myProfileData = value ?? new MyProfileData();
    }
    public static ProfileData<AdAlbomData, PersonalAlbomData> CurrentProfileData { get; set; }
    public static int CurrentUserId { get; set; }
    public static Page CurrentPage => Utility.CurrentPageSeter.CurrentPage;
    public static bool GameMode { get; set; }
    public static bool IsMediasSwapingAnimationActive { get; set; }
    public static bool RaycastEnabled { get; set; } = true;
    public static GameObject PivotedObject { get; set; }
    public static List<MyPersonalAlbomData> notUploadedPersonlAlboms = new List<MyPersonalAlbomData>();

    public static void SetDefault()
    {
        MyProfileData = new MyProfileData();
        CurrentProfileData = null;
        CurrentUserId = 0;
        GameMode = false;
        IsMediasSwapingAnimationActive = false;
        RaycastEnabled = true;
        PivotedObject = null;
        notUploadedPersonlAlboms = new List<MyPersonalAlbomData>();
    }
}
