/*
 * Scene singleton that restores the saved profile, sends the user down the logged-in, guest or
 * login path, and writes the profile to disk when the app loses focus, pauses or quits, or when
 * this object is disabled or destroyed. A stored token leads to OnAuthenticated, which raises
 * OnAuthentificated, fetches the profile (raising OnMyProfileDataUpdated when the request
 * succeeds) and fetches the location. _finalSaved lets only the first of OnDisable,
 * OnApplicationQuit and OnDestroy save, and LogOut sets it so that cleared data is not written
 * back. A coroutine sends a ping activity every 180 seconds.
 */
using System;
using System.Collections;
using System.IO;
using Data;
using Scriptables;
using UnityEngine;
using UI;
using Unity.Entities;
using UnityEngine.SceneManagement;

public class AppManager : MonoBehaviour
{
    public static AppManager Instance { get; private set; }

    /// <summary>
    /// IN, OTHERWISE UI MANAGEMENT WILL BE FAILED !
    /// Sadece OnMyProfileDataUpdated event'inden sonra gerekli event'leri çağırabilirsiniz:
    /// - OnProfileDataUpdated
    /// - OnMediaDataUpdated (OnMyProfileDataUpdated event'inden önce çağrılmamalı, aksi taktirde Media'lar assign edilirken problem olabilir.)
    /// - OnAdvertisementDataUpdated
    /// - OnAlbomActivityUpdated
    /// </summary>
    public static event Action OnMyProfileDataUpdated;

    public static event Action OnAuthentificated;
    public static event Action OnSceneInstantiated;


    #region Initialize

    private void Awake()
    {
        Instance = this;
        // _isCached is true when a profile file existed before loading; the load replaces
        // RuntimeData.MyProfileData either way.
        _isCached = DiscManager.Load(); //Verileri yüklüyor.
        CheckAuthentication();
        // Raised after the authentication check; SystemGroup subscribes to it to register its ECS
        // systems.
        OnSceneInstantiated?.Invoke();
    }

    private void Start()
    {
        filePath = Path.Combine(Application.persistentDataPath, "log.txt");
        // When the log file exists it is emptied, not deleted, at each start; filePath is static
        // so it can be read without the instance.
        if (File.Exists(filePath)) File.WriteAllText(filePath, string.Empty);
        StartCoroutine(ActivityPing());
    }

    private void OnDisable()
    {
        if (_finalSaved) return;
        DiscManager.Save();
        _finalSaved = true;
    }

    private void OnApplicationFocus(bool focus)
    {
        // Saves on focus loss and on pause leave _finalSaved untouched, so they can run any number
        // of times.
        if (!focus)
        {
            DiscManager.Save();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            DiscManager.Save();
        }
    }

    private void OnApplicationQuit()
    {
        if (_finalSaved) return;
        DiscManager.Save(); //Verileri kaydediyor.
        _finalSaved = true;
        // The quit activity is sent only when this is the first final save, so not after LogOut or
        // after an earlier OnDisable or OnDestroy.
        RequestManager.ActivityRequest("quit");
    }

    private void OnDestroy()
    {
        if (_finalSaved) return;
        DiscManager.Save(); //Verileri kaydediyor.
        _finalSaved = true;
    }

    #endregion


    #region DataLoading

    public void GetLocation()
    {
        RequestManager.GetLocation(locationData =>
        {
            RuntimeData.MyProfileData.Location = locationData;
            RequestManager.SendLocation(locationData);
        }, null);
    }

    private void CheckAuthentication()
    {
        // A missing AuthData and an empty token both count as logged out.
        if (string.IsNullOrEmpty(RuntimeData.MyProfileData.AuthData?.Token))
        {
            if (_needAutoGuestMode)
            {
                SetTimerForGuestMode(); //Bu yeni eklendi. Oyun başlayınca timer başlıyor.
            }
            else
            {
                UIManager.Instance.Authentificate();
            }
        }
        else
        {
            OnAuthenticated();
            RequestManager.ActivityRequest("enter");
        }
        // _needAutoGuestMode is static and cleared here, so only the first check in a run starts
        // the guest timer; later checks open the authentication UI.
        _needAutoGuestMode = false;
    }

    #endregion


    #region Scene Loaders

    public void OpenProfile(ProfileShortData profileShortData, RectTransform buttonRectTf)
    {
        // CurrentUserId is set before either page opens; a match with the user's own id opens the
        // own-profile page.
        RuntimeData.CurrentUserId = profileShortData.id;

        if (profileShortData.id == RuntimeData.MyProfileData.id)
            MenuManager.Instance.LoadAndOpenMyProfilePage(buttonRectTf);
        else
            MenuManager.Instance.LoadAndOpenOtherProfilePage(buttonRectTf);
    }

    #endregion

    public void SetTimerForGuestMode()
    {
        StartCoroutine(GuestModeTimer());
    }

    #region On Misc Events

    public void OnAuthenticated()
    {
        OnAuthentificated?.Invoke();
        LoadMyProfileData();
        GetLocation(); //Get Location Data
    }

    public void LoadMyProfileData(Action callback = null)
    {
        PopUpManager.Instance.ShowLoading();
        RequestManager.GetMyProfileData(
            myProfileData =>
            {
                PopUpManager.Instance.HideLoading();
                // Location and AuthData are copied onto the server data because the next
                // assignment replaces the whole object. A null response keeps the old profile but
                // still runs the callback and raises the event.
                if (myProfileData is not null)
                {
                    myProfileData.Location = RuntimeData.MyProfileData.Location;
                    myProfileData.AuthData = RuntimeData.MyProfileData.AuthData;
                    RuntimeData.MyProfileData = myProfileData; //Önemli bir satır!
                }

                callback?.Invoke();
                OnMyProfileDataUpdated?.Invoke();
            },
            (_, message) =>
            {
                // On error the callback still runs, but OnMyProfileDataUpdated is not raised.
                Debug.Log("MY PROF DATA ERROR");
                Debug.Log(message);
                PopUpManager.Instance.HideLoading();
                PopUpManager.Instance.ShowDisappearingPopUpPrefab(
                    string.Format(Messages.Instance.SomethingWentWrongGetingFormat, "data"));
                callback?.Invoke();
            });
    }

    public void LogOut()
    {
        RequestManager.ActivityRequest("logout");
        // Set before the data is cleared, so later OnDisable, OnApplicationQuit or OnDestroy calls
        // skip saving the wiped profile.
        _finalSaved = true;
        DiscManager.ClearData();
        RuntimeData.SetDefault();
        // The ECS default world is disposed before scene 0 reloads and a new one is built
        // afterwards, so the systems start from scratch.
        World.DefaultGameObjectInjectionWorld.Dispose();
        SceneManager.LoadScene(0);
        DefaultWorldInitialization.Initialize("Default World", false);
    }

    private IEnumerator ActivityPing()
    {
        while (true)
        {
            RequestManager.ActivityRequest("ping");
            yield return new WaitForSeconds(180);
        }
    }

    #endregion

    private bool _finalSaved;
    private static bool _isCached;
    public static string filePath;


    #region Login Protected

    private static bool _needAutoGuestMode = true;

    internal static IEnumerator GuestModeTimer()
    {
        // The limit is in minutes, e.g. 5 waits 300 seconds; the login prompt appears only if the
        // token is still null.
        yield return new WaitForSeconds(Settings.Instance.GuestModeLimitTime * 60);

        if (RuntimeData.MyProfileData.AuthData?.Token is null)
        {
            PopUpManager.Instance.ShowOneButtonPopUp("Now you need to be logged in to continue.",
                "Login", MenuManager.Instance.OpenLoginView);
        }
    }

    #endregion
}
