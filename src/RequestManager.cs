/*
 * Static gateway that the rest of the app calls to reach the backend. Each public method picks an
 * endpoint address and packs its arguments into a form-encoded body, a JSON body or a path
 * segment. It then hands these, with the caller's success and error callbacks, to a request object
 * whose Post, Get or Delete sends it. Results come back only through the callbacks, so every
 * method returns at once with nothing to read. The feed queries also read the main camera and the
 * cached profile location, so both must exist when they are called. Texture downloads skip the
 * request objects and run as coroutines on a MonoBehaviour the caller supplies.
 */
using Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Data.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Request;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

/// <summary>
/// Holds no instance state; every member is static, so callers in any scene share the same endpoint
/// addresses.
/// </summary>
public class RequestManager
{
    /// <summary>
    /// Evaluated once on first use of the class; every relative endpoint below appends a path to
    /// this value, so it must end with a slash.
    /// </summary>
    private static readonly string _baseURL = Hosts.Map("https://api.adboard.example/api/");
	/// <summary>
	/// Expression-bodied, so the concatenation runs again on each access; only the base value is
	/// computed once.
	/// </summary>
	private static string _postAdURL => _baseURL + "posts/add";
	private static string _editAdURL => _baseURL + "posts/update";
	private static string _postPersonalAlbomURL => _baseURL + "users/media/add";
	private static string _editPersonalAlbomURL => _baseURL + "users/media/update";
	private static string _getUserProfileURL => _baseURL + "users/profile/other";
    private static string _getFeedsURL => _baseURL + "posts/list";
    /// <summary>
    /// Same path as the general feed; the two queries differ only by the "large" flag in their JSON
    /// bodies.
    /// </summary>
    private static string _getSpecialFeedURL => _baseURL + "posts/list";
    private static string _checkUsernameURL => _baseURL + "auth/login/check";
    private static string _loginURL => _baseURL + "auth/login";
    private static string _requireSignUpVerificationCodeURL => _baseURL + "auth/register";
    private static string _signUpVerificationURL => _baseURL + "auth/register/verify";
    /// <summary>
    /// On the host of the rest of password recovery, which issued the token.
    /// </summary>
    private static string _passwordRecoveryVerificationURL => Hosts.Map("https://api.app-backend.example/api/auth/password/verify");
    private static string _changePasswordURL => _baseURL + "users/password/update";
    private static string _sendReportURL => _baseURL + "reports/add";
    private static string _changeAdStatusURL => _baseURL + "posts/status/update";
    private static string _saveAdURL => _baseURL + "users/posts/save";
    private static string _unsaveAdsURL => _baseURL + "users/posts/remove";
    private static string _updateProfileMainMediaURL => _baseURL + "users/media/main";
    private static string _deletePersonalAlbomURL => _baseURL + "users/media/album/delete";
    private static string _deleteAdvertisementURL => _baseURL + "posts/delete";
    private static string _deleteAlbomMediaURL => _baseURL + "";
    private static string _updateStringValueURL => _baseURL + "users/profile/update";
    private static string _getMyProfileDataURL => _baseURL + "users/profile/me";
    /// <summary>
    /// Shares its path with _updateProfileMainMediaURL; DeleteMainMedia sends DELETE while
    /// UpdateProfileMainMedia posts media, so the HTTP verb selects the action.
    /// </summary>
    private static string _deleteMainMediaURL => _baseURL + "users/media/main";
    private static string _addViewToAdURL => _baseURL + "posts/views/update";
    private static string _addViewToPersonalAlbumURL => _baseURL + "users/views/update";
    private static string _activityURL => _baseURL + "users/activity";
    private static string _sendLocationURL => _baseURL + "users/location";
    private static string _getRejectedAdMessageURL => _baseURL + "posts/status-info";
    private static string _deleteAccountURL => _baseURL + "users/delete";
    private static string _blockUserURL => _baseURL + "users/block-user";
	private static string _reportPostURL => _baseURL + "posts/report-post";
	/// <summary>
	/// Ends with a slash because UnblockUser appends the id directly, e.g. id 5 gives
	/// users/unblock-user/5.
	/// </summary>
	private static string _unblockUserURL => _baseURL + "users/unblock-user/";
	private static string _getBlockedUsersURL => _baseURL + "users/blocked-users";
    private static string _reportOptionsURL => _baseURL + "text-options";
	
	
	/// <summary>
	/// Upload is done entirely by the request object; onSuccess receives a MyAdAlbomData, the same
	/// type as the input.
	/// </summary>
	public static void PostAdAlbom(MyAdAlbomData adAlbomData, Action<MyAdAlbomData> onSuccess, Action<int, string> onError)
	{
		AdvertisementPostReques postAd = new(_postAdURL, onSuccess, onError, adAlbomData);
		postAd.Post();

	}
	/// <summary>
	/// The removed ids and the changed and added media lists are passed unchanged, with link, to
	/// AdvertisementEditRequest, which sends them to the edit endpoint.
	/// </summary>
	public static void UpdateAdAlbom(int adId, string link, List<int> deletedMedias, List<MediaData> editedMedias, List<MediaData> newMedias, Action<List<MediaData>> onSuccess, Action<int, string> onError)
	{
		AdvertisementEditRequest updateAd = new(adId, link, deletedMedias, editedMedias, newMedias, _editAdURL, onSuccess, onError);
		updateAd.Post();
	}
	public static void PostPersonalAlbom(MyPersonalAlbomData myPersonalAlbomData, Action<MyPersonalAlbomData> onSuccess, Action<int, string> onError)
	{
		PersonalPostRequest postAlbom = new(_postPersonalAlbomURL, onSuccess, onError, myPersonalAlbomData);
		postAlbom.Post();
	}
	public static void UpdatePersonalAlbom(int albomId, List<int> deletedMedias, List<MediaData> editedMedias, List<MediaData> newMedias, Action<List<MediaData>> onSuccess, Action<int, string> onError)
	{
		PersonalPostEditRequest updateAlbom = new(albomId, deletedMedias, editedMedias, newMedias, _editPersonalAlbomURL, onSuccess, onError);
		updateAlbom.Post();
	}
	/// <summary>
	/// The user id becomes a trailing path segment, e.g. 42 yields users/profile/other/42 under the
	/// base; MediaDataConverter is registered so media entries in the response deserialize through
	/// it.
	/// </summary>
	public static void GetUserProfileGeneralData(int userId, Action<ProfileData<AdAlbomData, PersonalAlbomData>> onSuccess, Action<int, string> onError)
	{
        JsonSerializerSettings settings = new JsonSerializerSettings();
        settings.Converters.Add(new MediaDataConverter());
		UserSimpleRequest<ProfileData<AdAlbomData, PersonalAlbomData>> request = 
			new(_getUserProfileURL + string.Format("/{0}", userId), onSuccess, onError, null, settings, true);
		request.Get();
	}
	public static void GetFeedAlboms(Action<List<AdAndOwnerData>> onSuccess, Action<int, string> onError)
	{
        JsonSerializerSettings settings = new JsonSerializerSettings();
        settings.Converters.Add(new AdAlbomDataConverter());
		settings.Converters.Add(new MediaDataConverter());

        // Distance is the main camera's distance from the world origin at call time, so
        // Camera.main must be non-null. If the cached profile has no Location, iso, region and
        // city are still sent, as JSON nulls.
        string body = new JObject()
		{
			{ "distance", Camera.main.transform.position.magnitude },
			{ "iso", RuntimeData.MyProfileData.Location?.iso },
			{ "region", RuntimeData.MyProfileData.Location?.region },
			{ "city", RuntimeData.MyProfileData.Location?.city },
			{"large", false }
		}.ToString();
		// Sent as UTF-8 JSON, unlike most calls here, which use form encoding.
		StringContent postArgs = new StringContent(body, Encoding.UTF8, "application/json");
		UserSimpleRequest<List<AdAndOwnerData>> request =
			new(_getFeedsURL, onSuccess, onError, postArgs, settings);
		request.Post();
	}
	/// <summary>
	/// Builds the same location body as GetFeedAlboms and adds count and offset as JSON numbers.
	/// </summary>
	public static void GetSpecialAds(int count, int offset, Action<List<SpecialAdAndOwnerData>> onSuccess, Action<int, string> onError)
	{
		JsonSerializerSettings settings = new JsonSerializerSettings();
		settings.Converters.Add(new AdAlbomDataConverter());
		settings.Converters.Add(new MediaDataConverter());

		 string body = new JObject()
		{
			{ "distance", Camera.main.transform.position.magnitude },
			{ "iso", RuntimeData.MyProfileData.Location?.iso },
			{ "region", RuntimeData.MyProfileData.Location?.region },
			{ "city", RuntimeData.MyProfileData.Location?.city },
			{"count", count },
			{ "offset", offset},

			{ "large", true }
		}.ToString();
		StringContent postArgs = new StringContent(body, Encoding.UTF8, "application/json");
		UserSimpleRequest<List<SpecialAdAndOwnerData>> request =
			new(_getSpecialFeedURL, onSuccess, onError, postArgs, settings);
		request.Post();
	}
	public static void GetLocation(Action<Data.LocationData> onSuccess, Action<int, string> onError)
	{
		// No URL is passed, so whatever address is used comes from LocationGetRequest itself.
		LocationGetRequest request = new(null, onSuccess, onError);
		request.Get();
	}
	/// <summary>
	/// The country code is inserted raw into the image path, e.g. "DE" gives .../DE/flat/64.png;
	/// the MonoBehaviour is passed on to Get, not kept here.
	/// </summary>
	public static void GetCountryFlag(MonoBehaviour monoBehaviour, string countryCode, Action<Texture2D> onSuccess, Action<int, string> onError)
	{
		CountryFlagGetRequest request =
			new(Hosts.Map("https://flagsapi.com/" + countryCode + "/flat/64.png"), onSuccess, onError);
		request.Get(monoBehaviour);
	}


	public static void CheckLoginAvailability(string username, Action<bool> onSuccess, Action<int, string> onError)
	{
		LoginAvailabilityCheckingGetRequest request = new(username, _checkUsernameURL, onSuccess, onError);
		request.Get();
	}
	public static void Login(string username, string password, Action<Data.Response.Login> onSuccess, Action<int, string> onError)
	{
		LoginPost request = new(username, password, _loginURL, onSuccess, onError);
		request.Get();
	}
	public static void RequireSignUpVerificationCode(string username, string password, Action<AuthVerification> onSuccess, Action<int, string> onError)
	{
		RequireSignUpVerificationCodePostRequest request = new(username, password, _requireSignUpVerificationCodeURL, onSuccess, onError);
		request.Get();
	}
	/// <summary>
	/// Both verification entry points share VerifyCode and differ only in target host and path.
	/// </summary>
	public static void VerifySignUpCode(string verificationToken, string code, Action<AuthVerification> onSuccess, Action<int, string> onError)
	{
		VerifyCode(_signUpVerificationURL, verificationToken, code, onSuccess, onError);
	}
	public static void VerifyPasswordRecoveryCode(string verificationToken, string code, Action<AuthVerification> onSuccess, Action<int, string> onError)
	{
		VerifyCode(_passwordRecoveryVerificationURL, verificationToken, code, onSuccess, onError);
	}
	/// <summary>
	/// The code the user received, checked against the token of the request that sent it; the
	/// answer's Data.Token is a session token.
	/// </summary>
	private static void VerifyCode(string url, string verificationToken, string code, Action<AuthVerification> onSuccess, Action<int, string> onError)
	{
		// Form-encoded with the keys token and code, identical for sign-up and password recovery.
		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("token", verificationToken),
			new KeyValuePair<string, string>("code", code)
		});
		UserSimpleRequest<AuthVerification> request =
			new(url, onSuccess, onError, postArgs);
		request.Post();
	}
	public static void ChangePassword(string oldPas, string newPas, Action<string> onSuccess, Action<int, string> onError)
	{
		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("oldPassword", oldPas),
			new KeyValuePair<string,string>("newPassword", newPas)
		});
		// onSuccess receives the response body read as a string.
		UserSimpleRequest<string> request =
			new(_changePasswordURL, onSuccess, onError, postArgs);
		request.Post();
	}
	public static void SendReport(string message, Action<string> onSuccess, Action<int, string> onError)
	{
		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("content", message)
		});
		UserSimpleRequest<string> request =
			new(_sendReportURL, onSuccess, onError, postArgs);
		request.Post();
	}


	/// <summary>
	/// Builds the same form as ActivateAd, status Active plus duration, for the shared status
	/// endpoint; onSuccess receives a DateTime read from the response.
	/// </summary>
	public static void ReadvertiseAd(int adId, int duration, Action<DateTime> onSuccess, Action<int, string> onError)
	{

		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("adId", adId.ToString()),
			new KeyValuePair<string,string>("status", AdStatus.Active.ToString()),
			new KeyValuePair<string,string>("duration", duration.ToString())
		});
		UserSimpleRequest<DateTime> request =
			new(_changeAdStatusURL, onSuccess, onError, postArgs);
		request.Post();
	}

	public static void ActivateAd(int adId, int duration, Action<DateTime> onSuccess, Action<int, string> onError)
	{

		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("adId", adId.ToString()),
			new KeyValuePair<string,string>("status", AdStatus.Active.ToString()),
			new KeyValuePair<string,string>("duration", duration.ToString())
		});
		UserSimpleRequest<DateTime> request =
			new(_changeAdStatusURL, onSuccess, onError, postArgs);
		request.Post();
	}
	public static void StopAd(int adId, Action<string> onSuccess, Action<int, string> onError)
	{
		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("adId", adId.ToString()),
			new KeyValuePair<string,string>("status", AdStatus.Stoped.ToString())
		});
		UserSimpleRequest<string> request =
			new(_changeAdStatusURL, onSuccess, onError, postArgs);
		request.Post();
	}

	public static void SaveAd(int adId, Action<string> onSuccess, Action<int, string> onError = null)
	{
		Debug.Log(adId);

		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("adId", adId.ToString())
		});
		UserSimpleRequest<string> request =
			new(_saveAdURL, onSuccess, onError, postArgs);
		request.Post();
	}
	public static void UnsaveAds(List<int> adIds, Action<string> onSuccess, Action<int, string> onError = null)
    {
		// The id list travels as one JSON array string inside a form field, e.g. [3, 7] becomes
		// ids=[3,7] after URL encoding.
		string adIdsString = JsonConvert.SerializeObject(adIds);
		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("ids", adIdsString),
		});
		UserSimpleRequest<string> request =
			new(_unsaveAdsURL, onSuccess, onError, postArgs);
		request.Post();
	}
	/// <summary>
	/// Media upload is delegated to MediaPostRequest, with the response read as a string.
	/// </summary>
	public static void UpdateProfileMainMedia(MediaData mediaData, Action<string> onSuccess, Action<int, string> onError = null)
	{
		MediaPostRequest<string> request = new(mediaData, _updateProfileMainMediaURL, onSuccess, onError);
		request.Post();
	}
	/// <summary>
	/// One form shape, a JSON array of ids, serves several delete endpoints; type only chooses the
	/// URL.
	/// </summary>
	public static void DeleteUserData(List<int> ids, UserDataType type, Action<string> onSuccess, Action<int, string> onError)
	{
		string adIdsString = JsonConvert.SerializeObject(ids);
		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("ids", adIdsString),
		});
		// Any UserDataType not listed falls through to _deleteAlbomMediaURL.
		string url = type switch
        {
			UserDataType.ProfileMainMedia => _deleteMainMediaURL,
			UserDataType.PersonalAlbom => _deletePersonalAlbomURL,
			UserDataType.Advertisement => _deleteAdvertisementURL,
			_ => _deleteAlbomMediaURL,
		};

		UserSimpleRequest<string> request =
			new(url, onSuccess, onError, postArgs);
		request.Post();
	}
	/// <summary>
	/// Sends no body; the DELETE verb, not the path, distinguishes this call from setting the main
	/// media.
	/// </summary>
	public static void DeleteMainMedia(Action<string> onSuccess, Action<int, string> onError)
    {
		UserSimpleRequest<string> request =
			new(_deleteMainMediaURL, onSuccess, onError);
		request.Delete();
	}
	public static void UpdateStringData(string value, StringInfo type, Action<string> onSuccess, Action<int, string> onError)
	{
		// Maps the enum to a form key; any value other than Name, Bio or Email, including members
		// added later, is sent as phone.
		string parameter = type switch
		{
			StringInfo.Name => "name",
			StringInfo.Bio => "bio",
			StringInfo.Email => "email",
			_ => "phone"
		};
		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>(parameter, value)
		});
		UserSimpleRequest<string> request =
			new(_updateStringValueURL, onSuccess, onError, postArgs);
		request.Post();
	}

	/// <summary>
	/// Ignoring nulls leaves existing defaults on MyProfileData when the server sends null, and
	/// ignoring missing members stops unknown response fields from failing deserialization.
	/// </summary>
	public static void GetMyProfileData(Action<MyProfileData> onSuccess, Action<int, string> onError)
    {
		JsonSerializerSettings settings = new JsonSerializerSettings()
		{
			NullValueHandling = NullValueHandling.Ignore,
			MissingMemberHandling = MissingMemberHandling.Ignore
		};
		settings.Converters.Add(new MediaDataConverter());
		UserSimpleRequest<MyProfileData> request =
			new(_getMyProfileDataURL, onSuccess, onError,null, settings);
		request.Get();
	}


	public static void AddViewToAd(int id, Action<string> onSuccess, Action<int, string> onError)
    {
		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("adId", id.ToString()),
		});
		UserSimpleRequest<string> request =
			new(_addViewToAdURL, onSuccess, onError, postArgs);
		request.Post();
	}
	/// <summary>
	/// Uses the key id, whereas AddViewToAd uses adId.
	/// </summary>
	public static void AddViewToPersonalAlbum(int id, Action<string> onSuccess, Action<int, string> onError)
    {
		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("id", id.ToString()),
		});
		UserSimpleRequest<string> request =
			new(_addViewToPersonalAlbumURL, onSuccess, onError, postArgs);
		request.Post();
	}
	/// <summary>
	/// Fire-and-forget: both callbacks are null, so neither success nor failure reaches the caller.
	/// </summary>
	public static void ActivityRequest(string action)
    {
		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("action", action),
		});
		UserSimpleRequest<string> request =
			new(_activityURL, null, null, postArgs);
		request.Post();
	}

	/// <summary>
	/// Serializes the whole location object as JSON; with no callbacks the response is discarded.
	/// </summary>
	public static void SendLocation(Data.LocationData locationData)
    {
		var body = JsonConvert.SerializeObject(locationData);
		var postArgs = new StringContent(body, Encoding.UTF8, "application/json");
		UserSimpleRequest<string> request =
			new(_sendLocationURL, null, null, postArgs);
		request.Post();
	}

	public static void GetRejectedAdMessage(int id, Action<string> onSuccess, Action<int, string> onError)
    {
		Debug.Log(id);
		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("adId",id.ToString())
		});
		UserSimpleRequest<string> request =
			new(_getRejectedAdMessageURL, onSuccess, (code, message) => { Debug.Log(message); onError?.Invoke(code, message); }, postArgs);
		request.Post();
	}

	/// <summary>
	/// urlTail is appended with no separator, so it must be a relative path; e.g. a tail a/b yields
	/// the base followed by a/b.
	/// </summary>
	public static void GetPrivacyPolicy(string urlTail, Action<string> onSuccess, Action<int, string> onError)
	{
		UserSimpleRequest<string> request =
			new(_baseURL + urlTail, onSuccess, onError);
		request.Get();
	}
	public static void DeleteAccount(string password, Action<string> onSuccess, Action<int, string> onError)
    {
		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("password",password)
		});
		UserSimpleRequest<string> request =
			new(_deleteAccountURL, onSuccess, onError, postArgs);
		request.Post();
	}
	/// <summary>
	/// Only ReportType.post maps to report_post; every other report type requests the block_user
	/// option group.
	/// </summary>
	public static void GetReporOptions(ReportType reportType, Action<List<ReportView.Option>> onSuccess, Action<int, string> onError = null)
    {
		string group = reportType switch
        {
			ReportType.post => "report_post",
			_ => "block_user"
		};
		FormUrlEncodedContent postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
		{
			new KeyValuePair<string, string>("group",group)
		});
		UserSimpleRequest<List<ReportView.Option>> request =
			new(_reportOptionsURL, onSuccess, onError, postArgs);
		request.Post();
	}
	public static void GetBlockedUsers(Action<List<ProfileShortData>> onSuccess, Action<int, string> onError = null)
    {
		UserSimpleRequest<List<Data.ProfileShortData>> request =
			new(_getBlockedUsersURL, onSuccess, onError);
		request.Get();
	}
	/// <summary>
	/// The report type picks both the endpoint and the id key. post sends post_id to report-post,
	/// and any other type sends blocked_id to block-user.
	/// </summary>
	public static void Report(int id, ReportType reportType, string reason, Action<string> onSuccess, Action<int, string> onError = null)
    {
		FormUrlEncodedContent postArgs;
		string url;
        if (reportType == ReportType.post)
        {
			postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
			{
				new KeyValuePair<string, string>("post_id",id.ToString()),
				new KeyValuePair<string, string>("reason",reason)
			});
			url = _reportPostURL;
		}
		else
        {
			postArgs = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
			{
				new KeyValuePair<string, string>("blocked_id",id.ToString()),
				new KeyValuePair<string, string>("reason",reason)
			});
			url = _blockUserURL;
		}
		Debug.Log(url);
		UserSimpleRequest<string> request =
			new(url, onSuccess, onError, postArgs);
		request.Post();
	}
	/// <summary>
	/// No body; the user id is carried only as the last path segment.
	/// </summary>
	public static void UnblockUser(int id, Action<string> onSuccess, Action<int, string> onError)
    {
		UserSimpleRequest<string> request =
			new(_unblockUserURL + id.ToString(), onSuccess, onError);
		request.Delete();
	}

	/// <summary>
	/// Runs as a coroutine on monoBehaviour rather than through a request class; onSuccess is a
	/// UnityAction and no error callback exists.
	/// </summary>
	public static void DownloadTexture(MonoBehaviour monoBehaviour, string url, UnityAction<Texture2D> onSuccess, bool retryIfNoConnection = true)
	{
		// Local iterator, so a retry can restart it with the same captured url, callback and flag.
		IEnumerator Download()
		{
			// Unity's overloaded null check also treats a destroyed component as null, so a retry
			// started after the owner is destroyed ends quietly.
			if (monoBehaviour == null)
				yield break;
			using UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);

			yield return request.SendWebRequest();

			// Only Success reaches onSuccess. While retryIfNoConnection is true, connection errors
			// are retried with no limit or delay. Any other failure, such as an HTTP error status,
			// ends without a callback.
			if (request.result == UnityWebRequest.Result.Success)
				onSuccess?.Invoke(DownloadHandlerTexture.GetContent(request));
			else if (retryIfNoConnection && request.result == UnityWebRequest.Result.ConnectionError)
				monoBehaviour.StartCoroutine(Download());
		}

		monoBehaviour.StartCoroutine(Download());
	}
}
