/*
 * Wraps a server-backed game platform layer for a Unity game. A lazily created singleton that
 * survives scene loads sits behind static methods and handles save data, account login and
 * binding, rankings, missions, purchases, ads, notifications and asset bundle caching. Each server
 * call builds a Hashtable, fills in device and session fields with addBaseData, signs it in
 * createFormWithMD5 and posts it in a coroutine; parseRequestWithJson then dispatches on a state
 * string and ends the flow through a ListenPack, which clears its slot and sends the result to a
 * listener GameObject by method name. Native Android features go through static calls on a plugin
 * class, which answers by sending messages to this object's GameObject name. Local state lives in
 * an ObscuredPrefs entry holding FileData, and in PlayerPrefs for the uid, the user name and the
 * downloaded bundle list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;


/// <summary>
/// Static facade over a MonoBehaviour singleton. The instance receives native plugin callbacks and
/// runs the request and download coroutines, so Update and the on* handlers run on that instance
/// and not on the static side.
/// </summary>
public class ZendeNex : MonoBehaviour
{
	/// <summary>
	/// LanguageSetting sends "zh_tw" or "en_us" to the plugin, while addBaseData sends "zh" or "en"
	/// in the lang field of each request.
	/// </summary>
	public enum Language
	{
		ZH_TW,
		EN_US
	}
	

	/// <summary>
	/// Platform account entry built from comma-separated plugin data in the order id, name, image
	/// URL. image is filled later by loadImageFromNet and destroyed by ClearPlatformGuests or by
	/// the next friend query.
	/// </summary>
	public class User
	{
		public string id;
		public string name;
		public string imgUrl;
		public Texture2D image;
	}

	/// <summary>
	/// Filled by the ACTION_RANKING case of parseRequestWithJson. Each Rank pairs the player's own
	/// rank with the ordered list of top entries for that category.
	/// </summary>
	public class Ranking
	{
		public struct Order
		{
			/// <summary>
			/// Taken from the google_id field of each list entry.
			/// </summary>
			public string gameID;
			public string name;
			/// <summary>
			/// Parsed with int.Parse from a string field named after the category, such as score or
			/// coin.
			/// </summary>
			public int value;
		}
		
		public struct Rank
		{
			public int rank;
			public Order[] order;
		}
		
		public Rank score;
		public Rank diamond;
		public Rank coin;
		public Rank level;
	}

	/// <summary>
	/// Built from one element of the decoded wall array in the ACTION_MISSION_WALL_LIST case. prize
	/// must decode as a boxed int for the cast there to succeed.
	/// </summary>
	public class Mission
	{
		public string id;
		public string name;
		public string description;
		public string iconUrl;
		public string downloadID;
		public int prize;
	}


	/// <summary>
	/// Negative codes passed to callbackOnFailed. parseRequestWithJson maps server err_code strings
	/// onto them: for example, common_3 becomes ERROR_CODE_OLDER_VERSION and user_set_name_2
	/// becomes ERROR_CODE_USER_NAME_DUPLICATE.
	/// </summary>
	public const int ERROR_CODE_NETWORK_NOT_REACHABLE  = -100;
	public const int ERROR_CODE_TIME_OUT               = -200;
	public const int ERROR_CODE_OLDER_VERSION          = -300;
	public const int ERROR_CODE_ACCOUNT_FAILED         = -400;
	public const int ERROR_CODE_ACCESS_FAILED          = -500;
	public const int ERROR_CODE_MAINTAINING            = -501;
	public const int ERROR_CODE_IRREGULAR              = -600;
	public const int ERROR_CODE_ID_CHANGED             = -700;
	public const int ERROR_CODE_UPLOAD_FAILED          = -800;
	public const int ERROR_CODE_NOT_SUPPORT            = -900;
	public const int ERROR_CODE_USER_NAME_DUPLICATE    = -1000;
	public const int ERROR_CODE_USER_NAME_FORMAT       = -1100;

	/// <summary>
	/// Setting DEV_DEBUG marks it as chosen, so init will not force it back to true, and pushes the
	/// value to the native plugin. It also adds dev=true to each request and turns on the Debug.Log
	/// tracing throughout.
	/// </summary>
	public static bool DEV_DEBUG { get { return devDebug; } set { devDebugInit = true; devDebug = value; setNativeDebug(devDebug); } }
	/// <summary>
	/// Forwarded to the plugin's SetRemoteDebug; nothing else in this class reads the value.
	/// </summary>
	public static bool DEV_DEBUG_REMOTE { get { return devDebugRemote; } set { devDebugRemote = value; setNativeRemoteDebug(devDebugRemote); } }
	/// <summary>
	/// Values used off the mobile platforms: IsAppInstalled returns DEV_INSTALLED_APP,
	/// loginPlatform builds the game ID from DEV_GAME_ID and the user from DEV_USER_NAME,
	/// getVersion keeps DEV_APP_VERSION unless on Android, and hasNetwork returns DEV_HAS_NETWORK.
	/// </summary>
	public static bool DEV_INSTALLED_APP = false;
	public static string DEV_GAME_ID = "This_Is_Develop_ID";
	public static string DEV_USER_NAME = "ZendeNexDeveloper";
	public static string DEV_APP_VERSION = "1.0.0";
	public static bool DEV_HAS_NETWORK = true;
	/// <summary>
	/// Extra wait in seconds after each tracked request finishes, before its response is handled; 0
	/// disables it.
	/// </summary>
	public static float DEV_EXTRA_LOADING = 0f;
	/// <summary>
	/// Stall limit in seconds for onHttpRequestReceive. The clock restarts whenever download
	/// progress changes, and a value of 0 or less waits with no limit.
	/// </summary>
	public static float WWW_TIME_OUT = 10f;

	/// <summary>
	/// The setter stores the value on the instance first, so addBaseData uses it for later requests
	/// even on platforms where no native call follows.
	/// </summary>
	public static Language LanguageSetting 
	{
		get { return Instance().usingLanguage; }
		set 
		{ 
			Instance().usingLanguage = value;
			if(Application.platform == RuntimePlatform.Android)
			{
				// Each Android call creates a new AndroidJavaClass for the plugin and calls it
				// statically, so no Java object is held on the C# side between calls.
				AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
				string s_lang = Instance().usingLanguage == Language.ZH_TW ? "zh_tw" : "en_us";
				cls_Plugin.CallStatic("SetUsingLanguage", s_lang);
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
			}
		}
	}

	/// <summary>
	/// Takes the app key from the path segment just before the first "/v". For "srv/abc/v2/",
	/// indexStop is 7 and the backward search finds the slash at 3, so the key is "abc". The URL
	/// must contain "/v"; otherwise the Substring length comes out negative and the call throws.
	/// </summary>
	public static void InitializeWithUrl(string serverUrl, string hashKey)
	{
		int indexStop = serverUrl.IndexOf("/v");
		int indexStart = 0;
		if(indexStop != -1)
		{
			// Searches backwards from the character before "/v". A result of -1 means there is no
			// earlier slash, and the next step then starts the key at 0.
			indexStart = serverUrl.LastIndexOf("/", indexStop-1);
		}
			
		if(indexStart == -1)
		{
			indexStart = 0;
		}
		else
		{
			indexStart++;
		}
		
		Instance().setData(serverUrl.Substring(indexStart, indexStop - indexStart), serverUrl, hashKey);
	}
	
	/// <summary>
	/// Builds the URL from the base server constant, the key and the native version code: key "abc"
	/// with version code 5 gives a path ending in "abc/v5/". Off Android, getServerVersion returns
	/// 0, so the path ends in "/v0/".
	/// </summary>
	public static void InitializeWithAppKey(string appKey, string hashKey)
	{
		Instance().setData(appKey, SERVER_URL + appKey + "/v" + Instance().getServerVersion() + "/", hashKey);
	}

	/// <summary>
	/// Raw server err_code string from the last tracked response. onHttpRequestReceive resets it to
	/// empty before each response is judged, so timeouts and transport errors leave it empty.
	/// </summary>
	public static string GetServerErrorCode()
	{
		return Instance().errorCodeStamp;
	}

	public static bool HasNetwork()
	{
		return Instance().hasNetwork();
	}

	/// <summary>
	/// Turns the 60-second system_ping in Update on or off. Update keeps counting while the ping is
	/// off, so re-enabling it after a minute sends a ping on the next frame.
	/// </summary>
	public static void SetBackgoundUploadStatistics(bool isUpload)
	{
		Instance().isUploadSystemPing = isUpload;
	}

	/// <summary>
	/// Zero until a response carries a uid or loadSystem restores one from PlayerPrefs.
	/// </summary>
	public static int GetUID()
	{
		return Instance().uid;
	}

	/// <summary>
	/// Sends a caller-built request. The base fields are added into the caller's own Hashtable,
	/// every value must be a string for createFormWithMD5, and on result true the listener gets the
	/// raw WWW object rather than parsed data.
	/// </summary>
	public static void HttpRequestToServer(Hashtable parameter, GameObject listener, string callbackOnSuccess, string callbackOnFailed=null)
	{
		Instance().httpRequestToServer(parameter, listener, callbackOnSuccess, callbackOnFailed);
	}

	//--- 內部平台功能 start

	public static void CheckVersion(GameObject listener, string callbackOnSuccess, string callbackOnFailed)
	{
		// checkVersionPack doubles as a busy flag shared with InitializeAndSyncServer. It is
		// cleared only by deleteListenPack, when the flow ends through callSuccess or callFailed.
		if(Instance().checkVersionPack != null)
		{
			if(DEV_DEBUG)
			{
				Debug.Log("You can't call CheckVersion since this API is still working!!");
			}
			return;
		}
		Instance().checkVersionPack = new ListenPack();
		Instance().checkVersionPack.listener = listener;
		Instance().checkVersionPack.callbackOnSuccess = callbackOnSuccess;
		Instance().checkVersionPack.callbackOnFailed = callbackOnFailed;
		// With a network, this pings first under the ACTION_CHECK_VERSION state and then continues
		// into login binding or token registration. Without one, it goes straight to
		// connectRegisterToken, which succeeds at once if a token is already saved.
		Instance().connectVersionCheck();
	}

	/// <summary>
	/// Same flow as CheckVersion, without the ping step.
	/// </summary>
	public static void InitializeAndSyncServer(GameObject listener, string callbackOnSuccess, string callbackOnFailed=null)
	{
		if(Instance().checkVersionPack != null)
		{
			if(DEV_DEBUG)
			{
				Debug.Log("You can't call InitializeAndSyncServer since this API is still working!!");
			}
			return;
		}
		Instance().checkVersionPack = new ListenPack();
		Instance().checkVersionPack.listener = listener;
		Instance().checkVersionPack.callbackOnSuccess = callbackOnSuccess;
		Instance().checkVersionPack.callbackOnFailed = callbackOnFailed;

		// With no network, connectRegisterToken still reports success when a token is stored, so a
		// returning player can start offline; a first run fails with
		// ERROR_CODE_NETWORK_NOT_REACHABLE.
		if(!HasNetwork())
		{
			Instance().connectRegisterToken(Instance().checkVersionPack);
		}
		else
		{
			// Binds through the platform login when a game ID is stored; otherwise only registers
			// a token.
			Instance().onReceiveNewestVersion();
		}
	}

	/// <summary>
	/// True once a platform ID has been bound and saved; an empty gameID means there is no binding.
	/// </summary>
	public static bool IsBindingLoginID()
	{
		return Instance().gameFile.gameID != string.Empty;
	}

	/// <summary>
	/// Asks the plugin on Android; every other platform reports false.
	/// </summary>
	public static bool IsLoginPlatform()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			return cls_Plugin.CallStatic<bool>("IsLoginGPGS");
		}
		else
		{
			return false;
		}
	}

	public static void ReportProgress(string achievementID)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("GPGSReportProgress", achievementID);
		}
	}

	public static void ReportScore(long score, string leaderboardID)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("GPGSReportScore", leaderboardID, score);
		}
	}
	
	/// <summary>
	/// The guard checks loginAndBindPack, but that slot is filled later inside
	/// connectLoginAndBindID, so the pack built here becomes the busy marker only once that call
	/// runs.
	/// </summary>
	public static void LoginAndBindID(GameObject listener, string callbackOnSuccess, string callbackOnFailed)
	{
		if(Instance().loginAndBindPack != null)
		{
			if(DEV_DEBUG)
			{
				Debug.Log("You can't call LoginAndBindID since this API is still working!!");
			}
			return;
		}
		ListenPack pack = new ListenPack();
		pack.listener = listener;
		pack.callbackOnSuccess = callbackOnSuccess;
		pack.callbackOnFailed = callbackOnFailed;
		Instance().connectLoginAndBindID(pack);
	}

	/// <summary>
	/// Signs in without driving the bind flow. loginPlatform returns early when a user with an id
	/// is already present, and the login callbacks skip onReceiveGameID while loginOnBackground is
	/// set.
	/// </summary>
	public static void LoginPlatformOnBackground()
	{
		Instance().loginPlatform(true);
	}
	
	/// <summary>
	/// Resets every FileData field, including the token, game data and rating. saveFile then writes
	/// the current timeCounterJson back in, so timers survive the reset.
	/// </summary>
	public static void LogoutAndUnbind()
	{
		Instance().logoutPlatform();
		Instance().gameFile = FileData.NewFile();
		Instance().saveFile();
	}

	/// <summary>
	/// Stores the string as the game data and saves at once. gameFileToJson and FileData.toJson
	/// later decode it and cast it to a Hashtable, so it must hold a JSON object.
	/// </summary>
	public static void SaveGameData(string gameDataStr)
	{
		Instance().gameFile.gameData = gameDataStr;
		Instance().saveFile();
	}

	public static string GetGameData()
	{
		return Instance().gameFile.gameData;
	}

	/// <summary>
	/// Returns the same snapshot the upload calls send as the data field, built from the live timer
	/// table.
	/// </summary>
	public static string GetUploadData()
	{
		return Instance().gameFileToJson();
	}

	/// <summary>
	/// Fire-and-forget upload. With no network it does nothing, and a value of -1 or null leaves
	/// that field out of the request.
	/// </summary>
	public static void UploadGameData(string userName=null, int userLevel=-1, int userCoin=-1, int userScore=-1, int useDiamond=-1, Hashtable custom=null)
	{
		Instance().connectUploadDataWithoutResponse(userName, userLevel, userCoin, userScore, useDiamond, custom);
	}

	/// <summary>
	/// Tracked upload. The reply is handled under the ACTION_DATA_UPLOAD_2 state, which maps a
	/// false result to ERROR_CODE_UPLOAD_FAILED.
	/// </summary>
	public static void UploadGameData(GameObject listener, string callbackOnSuccess, string callbackOnFailed,
					string userName=null, int userLevel=-1, int userCoin=-1, int userScore=-1, int useDiamond=-1, Hashtable custom=null)
	{
		ListenPack pack = new ListenPack();
		pack.listener = listener;
		pack.callbackOnSuccess = callbackOnSuccess;
		pack.callbackOnFailed = callbackOnFailed;
		Instance().connectUploadData(pack, userName, userLevel, userCoin, userScore, useDiamond, custom);
	}

	public static void UploadUserName(string userName, GameObject listener, string callbackOnSuccess, string callbackOnFailed)
	{
		ListenPack pack = new ListenPack();
		pack.listener = listener;
		pack.callbackOnSuccess = callbackOnSuccess;
		pack.callbackOnFailed = callbackOnFailed;
		if(!Instance().hasNetwork())
		{
			pack.callFailed(ERROR_CODE_NETWORK_NOT_REACHABLE);
			return;
		}
		Hashtable table = new Hashtable();
		table.Add(KEY_ACTION, ACTION_SET_USER_NAME);
		Instance().addBaseData(table);
		table.Add("name", userName);
		// The name is held as pending here and copied into userName only when the
		// ACTION_SET_USER_NAME reply reports success.
		Instance().userNameUploadStamp = userName;
		Instance().httpRequestToServer(Instance().createFormWithMD5(table), ACTION_SET_USER_NAME, pack);
	}

	public static string GetUserName()
	{
		return Instance().userName;
	}

	/// <summary>
	/// Saves at once; the version travels with uploads and is read back from server data in
	/// jsonToGameFile.
	/// </summary>
	public static void SetGameDataVersion(int version)
	{
		Instance().gameFile.gameDataVersion = version;
		Instance().saveFile();
	}
	
	public static int GetGameDataVersion()
	{
		return Instance().gameFile.gameDataVersion;
	}

	/// <summary>
	/// All four billing calls share purchasePack, so the latest caller's listener receives whatever
	/// the next billing callback delivers. Off Android nothing is sent and the callback never
	/// fires.
	/// </summary>
	public static void QueryItems(GameObject listener, string callback, string[] productDetails)
	{
		Instance().purchasePack = new ListenPack();
		Instance().purchasePack.listener = listener;
		Instance().purchasePack.callbackOnSuccess = callback;
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			// The plugin answers by calling onQueryItems on the GameObject with this name.
			cls_Plugin.CallStatic("QueryIAB", GAME_OBJECT_NAME, "onQueryItems", productDetails);
		}
	}

	public static void PurchaseItem(GameObject listener, string callback, string productID)
	{
		Instance().purchasePack = new ListenPack();
		Instance().purchasePack.listener = listener;
		Instance().purchasePack.callbackOnSuccess = callback;
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("IABPurchase", GAME_OBJECT_NAME, "onPurchaseItem", productID);
		}
	}
	
	public static void QuerySubscription(GameObject listener, string callback, string[] productDetails)
	{
		Instance().purchasePack = new ListenPack();
		Instance().purchasePack.listener = listener;
		Instance().purchasePack.callbackOnSuccess = callback;
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("QuerySubscriptionStatus", GAME_OBJECT_NAME, "onQuerySubscription", productDetails);
		}
	}
	
	public static void SubscribeItem(GameObject listener, string callback, string productID)
	{
		Instance().purchasePack = new ListenPack();
		Instance().purchasePack.listener = listener;
		Instance().purchasePack.callbackOnSuccess = callback;
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("Subscribe", GAME_OBJECT_NAME, "onSubscribeItem", productID);
		}
	}
	
	/// <summary>
	/// Forwards the store payload and signature to the server for checking. Any false result maps
	/// to ERROR_CODE_IRREGULAR, with the server's err_code left in errorCodeStamp.
	/// </summary>
	public static void PurchaseComplete(string payload, string signature, GameObject listener, string callbackOnSuccess, string callbackOnFailed)
	{
		ListenPack pack = new ListenPack();
		pack.listener = listener;
		pack.callbackOnSuccess = callbackOnSuccess;
		pack.callbackOnFailed = callbackOnFailed;
		if(!Instance().hasNetwork())
		{
			pack.callFailed(ERROR_CODE_NETWORK_NOT_REACHABLE);
			return;
		}
		Hashtable table = new Hashtable();
		table.Add(KEY_ACTION, ACTION_PURCHASE_COMPLETE);
		table.Add("google_payload", payload);
		table.Add("google_signature", signature);
		Instance().addBaseData(table);
		Instance().httpRequestToServer(Instance().createFormWithMD5(table), ACTION_PURCHASE_COMPLETE, pack);
	}

	public static void RegisterNotification(string id, string iconName, string title, string message, int delay, int repeatInterval)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("RegisterNotification", id, iconName, title, message, delay, repeatInterval);
		}
	}
	
	public static void CancelNotification(string id)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("CancelNotification", id);
		}
	}
	
	public static void Support(string name, string coin, string gem)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("Support", name, coin, gem);
		}
	}

	public static void CurrencyUpdate(string value)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("CurrencyUpdate", value);
		}
	}

	public static void WinRateUpdate(string value)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("WinRateUpdate", value);
		}
	}

	/// <summary>
	/// The parsed Ranking is passed to callbackOnSuccess and also kept for GetRanking.
	/// </summary>
	public static void QueryRanking(GameObject listener, string callbackOnSuccess, string callbackOnFailed)
	{
		ListenPack pack = new ListenPack();
		pack.listener = listener;
		pack.callbackOnSuccess = callbackOnSuccess;
		pack.callbackOnFailed = callbackOnFailed;
		Instance().connectRanking(pack);
	}

	public static Ranking GetRanking()
	{
		return Instance().ranking;
	}
	
	/// <summary>
	/// Stores one listener and three method names that serve every later ad event. Off mobile, the
	/// failure callback fires before this method returns.
	/// </summary>
	public static void LoadInterstitialAd(string admobPublisherID, GameObject listener,
	                                      string callbackOnSuccess, string callbackOnFailed, string callbackOnClosed)
	{
		Instance().admobPublisherID = admobPublisherID;
		Instance().admobListener = listener;
		Instance().callbackOnAdmobSuccess = callbackOnSuccess;
		Instance().callbackOnAdmobFailed = callbackOnFailed;
		Instance().callbackOnAdmobClosed = callbackOnClosed;
		Instance().loadAdmobInterstitial();
	}
	
	/// <summary>
	/// Does nothing unless a load has succeeded and no close has been reported since.
	/// </summary>
	public static void ShowInterstitialAd()
	{
		if(IsInterstitialAdReady())
		{
			Instance().showAdmobInterstitial();
		}
	}
	
	public static bool IsInterstitialAdReady()
	{
		return Instance().isAdmobInterstitialReady();
	}
	
	public static User GetPlatformUser()
	{
		return Instance().currentUser;
	}
	
	public static User[] GetPlatformFriends()
	{
		return Instance().friendUsers;
	}
	
	/// <summary>
	/// The callback receives the new User array. With no network, or on a non-mobile platform, it
	/// receives an empty array at once.
	/// </summary>
	public static void QueryPlatformFriends(GameObject listener, string callback)
	{
		if(Instance().queryFriendsPack != null)
		{
			if(DEV_DEBUG)
			{
				Debug.Log("You can't call QueryPlatformFriends since this API is still working!!");
			}
			return;
		}
		Instance().queryFriendsPack = new ListenPack();
		Instance().queryFriendsPack.listener = listener;
		Instance().queryFriendsPack.callbackOnSuccess = callback;
		Instance().queryPlatformFriends();
	}

	/// <summary>
	/// ids are matched against the last friend query. The callback fires once after all matched
	/// images have loaded, or at once when no image needs downloading.
	/// </summary>
	public static void LoadFriendImages(string[] ids, GameObject listener, string callback)
	{
		ListenPack pack = new ListenPack();
		pack.listener = listener;
		pack.callbackOnSuccess = callback;
		Instance().loadFriendImages(pack, ids);
	}

	/// <summary>
	/// Guests are appended to guestUsers, not replaced. With isLoadImage set, the callback waits
	/// until their images have loaded.
	/// </summary>
	public static void QueryPlatformGuests(string[] ids, bool isLoadImage, GameObject listener, string callback)
	{
		if(Instance().queryGuestsPack != null)
		{
			if(DEV_DEBUG)
			{
				Debug.Log("You can't call QueryPlatformGuests since this API is still working!!");
			}
			return;
		}
		Instance().queryGuestsPack = new ListenPack();
		Instance().queryGuestsPack.listener = listener;
		Instance().queryGuestsPack.callbackOnSuccess = callback;
		Instance().queryPlatformGuests(ids, isLoadImage);
	}
	
	public static List<User> GetPlatformGuests()
	{
		return Instance().guestUsers;
	}

	public static void LoadGuestImages(string[] ids, GameObject listener, string callback)
	{
		ListenPack pack = new ListenPack();
		pack.listener = listener;
		pack.callbackOnSuccess = callback;
		Instance().loadGuestImages(pack, ids);
	}

	/// <summary>
	/// With no ids, every guest is dropped and its texture destroyed. With ids, each matching entry
	/// is removed, scanning backwards so RemoveAt does not skip the next element, and entries
	/// sharing an id are all removed.
	/// </summary>
	public static void ClearPlatformGuests(string[] ids=null)
	{
		if(Instance().guestUsers != null)
		{
			if(ids == null)
			{
				for(int i=0; i<Instance().guestUsers.Count; i++)
				{
					if(Instance().guestUsers[i].image != null)
					{
						Destroy(Instance().guestUsers[i].image);
					}
				}
				Instance().guestUsers.Clear();
			}
			else
			{
				for(int i=0; i<ids.Length; i++)
				{
					for(int j=Instance().guestUsers.Count-1; j>=0; j--)
					{
						if(Instance().guestUsers[j].id == ids[i])
						{
							if(Instance().guestUsers[j].image != null)
							{
								Destroy(Instance().guestUsers[j].image);
							}
							Instance().guestUsers.RemoveAt(j);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// ids are joined with commas, so {"a","b","c"} becomes "a,b,c". The callback receives the
	/// server's data field as an unparsed string.
	/// </summary>
	public static void QueryScore(string[] ids, GameObject listener, string callbackOnSuccess, string callbackOnFailed)
	{
		ListenPack pack = new ListenPack();
		pack.listener = listener;
		pack.callbackOnSuccess = callbackOnSuccess;
		pack.callbackOnFailed = callbackOnFailed;
		Instance().connectRankingWithID(pack, ids);
	}

	/// <summary>
	/// The Mission array goes to the callback and stays readable through GetMissionWall.
	/// </summary>
	public static void LoadMissionWall(GameObject listener, string callbackOnSuccess, string callbackOnFailed)
	{
		ListenPack pack = new ListenPack();
		pack.listener = listener;
		pack.callbackOnSuccess = callbackOnSuccess;
		pack.callbackOnFailed = callbackOnFailed;
		Instance().connectMissionWallList(pack);
	}

	public static Mission[] GetMissionWall()
	{
		return Instance().missions;
	}

	/// <summary>
	/// On success the callback receives the server's prize as an int.
	/// </summary>
	public static void CompleteMission(string missionID, GameObject listener, string callbackOnSuccess, string callbackOnFailed)
	{
		ListenPack pack = new ListenPack();
		pack.listener = listener;
		pack.callbackOnSuccess = callbackOnSuccess;
		pack.callbackOnFailed = callbackOnFailed;
		Instance().connectMissionComplete(pack, missionID);
	}
	
	public static bool IsRatingApp()
	{
		return Instance().gameFile.gameRate;	//app內部記錄使用者有無評價過
	}
	
	/// <summary>
	/// Only records the flag locally and saves. The server sees it when a later upload sends
	/// game_rate.
	/// </summary>
	public static void RatingApp()
	{
		Instance().gameFile.gameRate = true;	//app內部記錄使用者有無評價過
		Instance().saveFile();
	}

	//--- 內部平台功能 end

	//--- 公告牆部分 start

	public static void InitOfferWall()
	{
		// Needs appkey and hashKey, so an Initialize method must run first. The plugin reports
		// rewards to onOfferWallReceive and debug changes to onDebugLogRequest.
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("InitOfferWall", Instance().appkey, Instance().hashKey, GAME_OBJECT_NAME, "onOfferWallReceive", "onDebugLogRequest");
		}
	}

	/// <summary>
	/// Rewards arrive later through onOfferWallReceive as an int. deleteListenPack never clears
	/// this pack, so it stays until it is replaced.
	/// </summary>
	public static void ShowOfferWall(GameObject rewardListener, string rewardCallback)
	{
		Instance().offerwallPack = new ListenPack();
		Instance().offerwallPack.listener = rewardListener;
		Instance().offerwallPack.callbackOnSuccess = rewardCallback;
		Instance().offerwallPack.callbackOnFailed = null;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("ShowOfferWall");
		}
	}
	
	public static void ShowAd()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("ShowAd");
		}
	}

	//傳入的Callback函數中，只有一個string[]為傳出的訊息

	public static void GetLobbyPopupMessage(GameObject listener, string callback, bool hasPlayed)
	{
		Instance().lobbyMessagePack = new ListenPack();
		Instance().lobbyMessagePack.listener = listener;
		Instance().lobbyMessagePack.callbackOnSuccess = callback;
		Instance().lobbyMessagePack.callbackOnFailed = null;
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("GetLobbyPopupMessage", GAME_OBJECT_NAME, "onGetLobbyPopupMessage", hasPlayed);
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{

		}
	}

	/// <summary>
	/// Synchronous variant. The plugin's string is split on "&lt;sp&gt;" with empty pieces dropped,
	/// so "a&lt;sp&gt;&lt;sp&gt;b" gives {"a","b"}. A null or empty string gives null, and so does
	/// any non-Android platform.
	/// </summary>
	public static string[] GetLobbyPopupMessage(bool hasPlayed)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			string message = cls_Plugin.CallStatic<string>("GetLobbyPopupMessage", hasPlayed);
			if(string.IsNullOrEmpty(message))
			{
				return null;
			}
			else
			{
				string[] result = message.Split(new string[] {"<sp>"}, System.StringSplitOptions.RemoveEmptyEntries);
				return result;
			}
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
		
		return null;
	}

	/// <summary>
	/// Reuses offerwallPack, so a reward reported after confirming goes to this listener through
	/// onOfferWallReceive.
	/// </summary>
	public static void ConfirmLobbyPopupMessage(GameObject rewardListener, string rewardCallback)
	{
		Instance().offerwallPack = new ListenPack();
		Instance().offerwallPack.listener = rewardListener;
		Instance().offerwallPack.callbackOnSuccess = rewardCallback;
		Instance().offerwallPack.callbackOnFailed = null;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("ConfirmLobbyPopupMessage");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
	}

	//--- 公告牆部分 end


	//--- 資源下載 start

	public static bool HasAnyAssetBundle()
	{
		// The flag is set to 1 only after a full disk download finishes in
		// loadAssetBundlesFromNet.
		return PlayerPrefs.GetInt(PLAYER_PREF_HAS_RESOURCE, 0) == 1;
	}

	/// <summary>
	/// Stores the server's bundle list for LoadAssetBundleToDisk. The callback receives true when
	/// any server entry is new or has a different version from the saved list.
	/// </summary>
	public static void CheckAssetBundleNeedDownloadOrUpdate(GameObject listener, string callbackOnSuccess, string callbackOnFailed)
	{
		ListenPack pack = new ListenPack();
		pack.listener = listener;
		pack.callbackOnSuccess = callbackOnSuccess;
		pack.callbackOnFailed = callbackOnFailed;
		Instance().connectGameContent(pack);
	}

	public static void LoadAssetBundleToDisk(GameObject listener, string callbackOnSuccess, string callbackOnFailed, string callbackOnUpdate)
	{
		// assetBundleListStamp is set only by a successful ACTION_CONTENT reply.
		if(Instance().assetBundleListStamp == null)
		{
			if(DEV_DEBUG)
			{
				Debug.Log("you need call CheckAssetBundleNeedDownloadOrUpdate() first before LoadAssetBundleToDisk()");
			}
			if(listener != null)
			{
				listener.SendMessage(callbackOnFailed, ERROR_CODE_IRREGULAR, SendMessageOptions.RequireReceiver);
			}
			return;
		}
		if(Instance().assetBundlePack != null)
		{
			if(DEV_DEBUG)
			{
				Debug.Log("You can't call LoadAssetBundleToDisk since this API is still working!!");
			}
			return;
		}
		Instance().assetBundlePack = new ListenPack();
		Instance().assetBundlePack.listener = listener;
		Instance().assetBundlePack.callbackOnSuccess = callbackOnSuccess;
		Instance().assetBundlePack.callbackOnFailed = callbackOnFailed;
		Instance().assetBundlePack.callbackOnUpdate = callbackOnUpdate;
		Instance().loadAllAssetBundlesToDisk();
	}
	
	/// <summary>
	/// null keys end at once with a null argument; otherwise each key is loaded in order and the
	/// end callback fires after the last one. Keys already in memory must be unloaded first, since
	/// assetBundleTable.Add throws on a key that is already present.
	/// </summary>
	public static void LoadAssetBundleToMemory(string[] keys, GameObject listener, string callbackOnEnd, string callbackOnUpdate)
	{
		if(keys == null)
		{
			if(listener != null)
			{
				listener.SendMessage(callbackOnEnd, null, SendMessageOptions.RequireReceiver);
			}
			return;
		}
		if(Instance().assetBundlePack != null)
		{
			if(DEV_DEBUG)
			{
				Debug.Log("You can't call LoadAssetBundleToMemory since this API is still working!!");
			}
			return;
		}
		Instance().assetBundlePack = new ListenPack();
		Instance().assetBundlePack.listener = listener;
		Instance().assetBundlePack.callbackOnSuccess = callbackOnEnd;
		Instance().assetBundlePack.callbackOnUpdate = callbackOnUpdate;
		Instance().loadAssetBundlesToMemory(keys);
	}
	
	/// <summary>
	/// Missing keys are skipped, because the Hashtable indexer returns null for them;
	/// unloadAllLoadedObjects is passed straight to AssetBundle.Unload.
	/// </summary>
	public static void UnloadAssetBundleFromMemory(string[] keys, bool unloadAllLoadedObjects=false)
	{
		if(keys == null)
		{
			return;
		}
		for(int i=0; i<keys.Length; i++)
		{
			AssetBundle ab = (AssetBundle) Instance().assetBundleTable[keys[i]];
			if(ab != null)
			{
				ab.Unload(unloadAllLoadedObjects);
			}
			Instance().assetBundleTable.Remove(keys[i]);
		}
	}
	
	/// <summary>
	/// Keys come from the saved disk list, not from what is loaded in memory.
	/// </summary>
	public static string[] GetAssetBundleKeys()
	{
		string[] output = new string[Instance().assetBundleList.Count];
		for(int i=0; i<output.Length; i++)
		{
			output[i] = (string)((Hashtable)Instance().assetBundleList[i])[KEY_CONTENT_KEY];
		}
		return output;
	}
	
	public static AssetBundle GetAssetBundleFromMemory(string key)
	{
		return (AssetBundle) Instance().assetBundleTable[key];
	}

	/// <summary>
	/// The isPlaying check avoids creating the runtime GameObject outside play mode.
	/// Caching.CleanCache empties the whole cache, not only these bundles.
	/// </summary>
	public static void ClearAssetBundle()
	{
		if(Application.isPlaying)
		{
			Instance().assetBundleList = new ArrayList();
			Instance().assetBundleListStamp = null;
		}
		PlayerPrefs.DeleteKey(PLAYER_PREF_ASSETBUNDLE);
		PlayerPrefs.DeleteKey(PLAYER_PREF_HAS_RESOURCE);
		Caching.CleanCache();
	}
	
	/// <summary>
	/// Writes a fresh FileData straight to ObscuredPrefs without touching the live instance. A
	/// running instance therefore still holds the old data and writes it back on its next saveFile.
	/// </summary>
	public static void ClearRecordData()
	{
		PlayerPrefs.DeleteAll();
		FileData newFile = FileData.NewFile();
		newFile.timeCounters = JSON.JsonEncode(new Hashtable());
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("ZendeNex", newFile.toJson());
	}
	
	//--- 資源下載 end
	

	public static void ScheduleTimer(string key, double timeOffset=0)
	{
		// Stores the start time minus the offset as DateTime.ToBinary text. With timeOffset 30,
		// the stored time is 30 seconds ago, so GetTimerInterval reports about 30 straight away.
		Instance().timeCounterJson[key] = System.DateTime.Now.AddSeconds(-timeOffset).ToBinary().ToString();
		Instance().saveFile();
	}
	
	public static double GetTimerInterval(string key)
	{
		// -1 marks a key that was never scheduled; real intervals are zero or more unless the
		// clock moves back.
		if(!Instance().timeCounterJson.Contains(key))
		{
			return -1;
		}
		
		// FromBinary restores the local-time kind that ToBinary wrote.
		System.DateTime pastTime = System.DateTime.FromBinary(long.Parse((string)Instance().timeCounterJson[key]));
		return (System.DateTime.Now - pastTime).TotalSeconds;
	}

	//--- misc advise api start

	public static string GetAppVersion()
	{
		return Instance().getVersion();
	}
	
	public static string GetAppIdentifier()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			return cls_Plugin.CallStatic<string>("GetPackageName");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
		
		return string.Empty;
	}
	
	public static string GetAppName()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			return cls_Plugin.CallStatic<string>("GetAppName");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
		return string.Empty;
	}
	
	/// <summary>
	/// On any platform other than Android this returns the fixed text "UnityEditor", which
	/// addBaseData then sends as device_id.
	/// </summary>
	public static string GetIMEI()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			return cls_Plugin.CallStatic<string>("GetIMEI");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
		return "UnityEditor";
	}

	public static bool IsAppInstalled(string appIdentifier)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			return cls_Plugin.CallStatic<bool>("IsAppInstalled", appIdentifier);
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
		return DEV_INSTALLED_APP;
	}
	
	/// <summary>
	/// Android gets the store app-scheme link, and any other platform gets the web store page. A
	/// null identifier means this app's own package name.
	/// </summary>
	public static string GetAppURL(string appIdentifier=null)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			return "market://details?id=" + (appIdentifier == null ? GetAppIdentifier() : appIdentifier);
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
		return "https://play.google.com/store/apps/details?id=" + (appIdentifier == null ? GetAppIdentifier() : appIdentifier);
	}

	public static void Share(string title, string subject, string body, object media=null)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject imgUri = null;
			
			if(media != null && media is Texture2D)
			{
				Texture2D texture = (Texture2D) media;
				byte[] screenshot = texture.EncodeToPNG();
				string Path= Application.persistentDataPath + "/share.png";
				System.IO.FileStream fs = System.IO.File.Open(Path, System.IO.FileMode.Create);
				System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fs);
				writer.Write(screenshot);
				fs.Close ();
				
				AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
				imgUri = uriClass.CallStatic<AndroidJavaObject>("parse", "file://"+Path);
			}
			
			AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
			intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), title);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);
			if(imgUri != null)
			{
				intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), imgUri);
				intentObject.Call<AndroidJavaObject>("setType", "image/*");
			}
			else
			{
				intentObject.Call<AndroidJavaObject>("setType", "text/plain");
			}
			
			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");  
			
			// createChooser makes the system ask which app should receive the share; the chooser
			// title is fixed.
			AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share:"); 
			currentActivity.Call("startActivity", jChooser);
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
	}
	
	public static void AndroidNotification(int iconID, string title, string subject, long duration)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass (ANDROID_PLUGIN);
			cls_Plugin.CallStatic("ScheduleNotification", iconID, title, subject, duration);
		}
		
	}
	
	public static void AndroidNotification(int notifyID, int iconID, string title, string subject, long duration)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass (ANDROID_PLUGIN);
			cls_Plugin.CallStatic("ScheduleNotification", notifyID, iconID, title, subject, duration);
		}
	}
	
	public static void AndroidCancelNotification()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass (ANDROID_PLUGIN);
			cls_Plugin.CallStatic("CancelNotification");
		}
	}
	
	public static void AndroidCancelNotification(int notifyID)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass (ANDROID_PLUGIN);
			cls_Plugin.CallStatic("CancelNotification", notifyID);
		}
	}

	//--- misc advise api end

	private static bool devDebug = true;
	/// <summary>
	/// Set by the DEV_DEBUG setter. While it is false, init forces DEV_DEBUG on, which also pushes
	/// the setting to the plugin.
	/// </summary>
	private static bool devDebugInit = false;
	private static bool devDebugRemote = false;
	private const string SERVER_URL = "http://mapps.game-backend.example/";
	private const string ANDROID_PLUGIN = "com.zendenex.androidplugin.Plugin";
	/// <summary>
	/// Name given to the runtime GameObject. The plugin receives this name so its callbacks can
	/// find the on* methods on this object.
	/// </summary>
	private const string GAME_OBJECT_NAME = "ZendeNexRunTime";
	
	private const string STRING_NONE = "";
	private const string JSON_NONE = "{}";
	/// <summary>
	/// Form fields that addBaseData adds to every request, plus hash, which createFormWithMD5 adds,
	/// and result and data, which are read from replies.
	/// </summary>
	private const string KEY_ACTION = "action";
	private const string KEY_DEVICE_ID  = "device_id";
	private const string KEY_TOKEN  = "token";
	private const string KEY_VERSION  = "version";
	private const string KEY_SYSTEM  = "system";
	private const string KEY_DEVELOP  = "dev";
	private const string KEY_LANGUAGE = "lang";
	private const string KEY_HASH  = "hash";
	private const string KEY_RESULT  = "result";
	private const string KEY_DATA  = "data";
	
	private const string KEY_NAME = "name";
	private const string KEY_LEVEL = "level";
	private const string KEY_COIN = "coin";
	private const string KEY_SCORE = "score";
	private const string KEY_DIAMOND = "diamond";
	
	private const string KEY_RANK = "rank";
	private const string KEY_GOOGLE_ID = "google_id";
	private const string KEY_LIST = "list";
	
	/// <summary>
	/// Fields of each bundle record in the content list. version is stored as a string and parsed
	/// with int.Parse whenever Caching is called.
	/// </summary>
	private const string KEY_CONTENT_KEY = "key";
	private const string KEY_CONTENT_URL = "url";
	private const string KEY_CONTENT_VERSION = "version";
	
	private const string KEY_DEVICE_TYPE = "type";
	private const string KEY_DEVICE_VALUE = "value";
	
	private const string KEY_QUERY_IDS = "ids";
	
	private const string KEY_WALL = "wall";
	private const string KEY_WALL_ID = "id";
	private const string KEY_WALL_NAME = "name";
	private const string KEY_WALL_DESCRIPTION = "description";
	private const string KEY_WALL_URL = "logo_url";
	private const string KEY_WALL_DOWNLOAD_ID = "download_id";
	private const string KEY_WALL_PRIZE = "prize";
	
	private const string KEY_HAS_ACCOUNT = "has_account";
	
	private const string KEY_ERROR_CODE = "err_code";
	private const string KEY_ERROR_MESSAGE = "err_msg";
	private const string KEY_ERROR_DATA = "err_data";

	private const string KEY_UID = "uid";
	/// <summary>
	/// Same text as KEY_NAME, so any reply that carries name, not only the set-name reply, updates
	/// userName in parseRequestWithJson.
	/// </summary>
	private const string KEY_USER_NAME = "name";
	
	/// <summary>
	/// Values of the action field, which double as the state names parseRequestWithJson switches
	/// on. ACTION_CHECK_VERSION and ACTION_DATA_UPLOAD_2 name reply states only; their requests
	/// carry system_ping and user_update as the action.
	/// </summary>
	private const string ACTION_CUSTOM_REQUEST = "ACTION_CUSTOM_REQUEST";
	private const string ACTION_CHECK_VERSION = "ACTION_CHECK_VERSION";
	private const string ACTION_PING = "system_ping";
	private const string ACTION_REMOVE_ADS = "game_remove_ads";
	private const string ACTION_REGISTER = "user_register";
	private const string ACTION_DATA_UPLOAD = "user_update";
	private const string ACTION_DATA_UPLOAD_2 = "ACTION_DATA_UPLOAD_2";
	private const string ACTION_GAMBLE_DATA_UPLOAD = "ACTION_GAMBLE_DATA_UPLOAD";
	private const string ACTION_EXIST = "user_is_exists";
	private const string ACTION_BIND = "user_bind";
	private const string ACTION_DATA_DOWNLOAD = "user_load";
	private const string ACTION_RANKING = "game_rank";
	private const string ACTION_CONTENT = "game_content";
	private const string ACTION_UPLOAD_PIC = "user_upload_pic";
	private const string ACTION_INFO_DOWNLOAD = "user_get_info";
	private const string ACTION_MISSION_WALL_LIST = "offerwall_list";
	private const string ACTION_MISSION_WALL_REDEEM = "offerwall_redeem";
	private const string ACTION_SET_USER_NAME = "user_set_name";
	private const string ACTION_PURCHASE_COMPLETE = "purchase_complete";
	
	private const string VALUE_IOS = "ios";
	private const string VALUE_APPLE = "apple";
	private const string VALUE_ANDROID = "android";
	private const string VALUE_GOOGLE = "google";
	private const string VALUE_TRUE  = "true";
	private const string VALUE_FALSE  = "false";
	private const string VALUE_ZH_TW = "zh";
	private const string VALUE_EN_US = "en";

	/// <summary>
	/// Server err_code values. common_3, common_4 and common_5 are caught for every action before
	/// any per-state handling.
	/// </summary>
	private const string VALUE_ERR_COMMON_1 = "common_1";
	private const string VALUE_ERR_COMMON_2 = "common_2";
	private const string VALUE_ERR_COMMON_3 = "common_3";
	private const string VALUE_ERR_COMMON_4 = "common_4";
	private const string VALUE_ERR_COMMON_5 = "common_5";
	
	/// <summary>
	/// user_bind_3 on a bind request leads to loading the account's server data instead of failing.
	/// </summary>
	private const string VALUE_ERR_USER_BIND_1 = "user_bind_1";
	private const string VALUE_ERR_USER_BIND_2 = "user_bind_2";
	private const string VALUE_ERR_USER_BIND_3 = "user_bind_3";
	private const string VALUE_ERR_USER_BIND_4 = "user_bind_4";
	private const string VALUE_ERR_USER_LOAD_1 = "user_load_1";
	private const string VALUE_ERR_USER_LOAD_2 = "user_load_2";

	private const string VALUE_ERR_MISSION_WALL_1 = "offerwall_list_1";

	private const string VALUE_ERR_SET_USER_NAME_1 = "user_set_name_1";
	private const string VALUE_ERR_SET_USER_NAME_2 = "user_set_name_2";

	private const string VALUE_ERR_PURCHASE_VERIFY = "purchase_complete_1";
	private const string VALUE_ERR_PURCHASE_DUPLICATE = "purchase_complete_2";
	
	/// <summary>
	/// Field names of the game record as exchanged with the server. They differ from the camel-case
	/// names that FileData.toJson uses in local storage.
	/// </summary>
	private const string JSONKEY_TOKEN = "game_token";
	private const string JSONKEY_ID = "game_id";
	private const string JSONKEY_UID = "game_uid";
	private const string JSONKEY_NAME = "user_name";
	private const string JSONKEY_VERSION = "game_version";
	private const string JSONKEY_DATA = "game_data";
	private const string JSONKEY_TIME_COUNTER = "time_counter";
	private const string JSONKEY_RATING = "game_rate";
	private const string JSONKEY_REPORT = "data_report";	//假參數，只是為了報告資料中的型態
	
	private const string JSONKEY_SIGNIN_CONTINUOUS = "signin_continuous";
	private const string JSONKEY_SIGNIN_TODAY = "signin_today";
	private const string JSONKEY_SIGNIN_ELAPSED = "signin_elapsed";
	private const string JSONKEY_SIGNIN_NEXT = "signin_next";
	private const string JSONKEY_TREASURE_COIN = "treasure_coin";
	private const string JSONKEY_TREASURE_NEXT = "treasure_next";
	
	/// <summary>
	/// PlayerPrefs keys: the saved bundle list as JSON, a 0/1 flag for a completed download, and
	/// the uid and name record encoded by StringToUnicode.
	/// </summary>
	private const string PLAYER_PREF_ASSETBUNDLE = "ZendeNexAssetbundle";
	private const string PLAYER_PREF_HAS_RESOURCE = "ZendeNexHasResource";
	private const string PLAYER_PREF_SYSTEM = "ZendeNexSystem";
	/// <summary>
	/// Set inside Instance before init runs.
	/// </summary>
	private static ZendeNex _instance;

	/// <summary>
	/// Game save record, stored as JSON in ObscuredPrefs under the key "ZendeNex"; the binary form
	/// is read only when loadFile moves a file on disk into ObscuredPrefs. Because it is a struct,
	/// code edits gameFile in place through the field and never through a copy.
	/// </summary>
	[System.Serializable]
	private struct FileData
	{
		//平台登入TOKEN
		public string gameToken;

		//平台登入ID
		public string gameID;

		//遊戲資料
		public string gameData;

		//遊戲資料版本
		public int gameDataVersion;

		//特製計時器
		public string timeCounters;

		//遊戲評分狀態
		public bool gameRate;
		
		/// <summary>
		/// Defaults: empty token and ID, "{}" for game data and timers, version 0, not rated.
		/// </summary>
		public static FileData NewFile()
		{
			FileData data = new FileData();
			data.gameToken = string.Empty;
			data.gameID = string.Empty;
			data.gameData = ZendeNex.JSON_NONE;
			data.timeCounters = ZendeNex.JSON_NONE;
			data.gameRate = false;
			return data;
		}
		
		/// <summary>
		/// gameData and timeCounters are decoded so they nest as JSON objects rather than quoted
		/// strings. Each must hold a JSON object for the Hashtable cast to succeed.
		/// </summary>
		public string toJson()
		{
			Hashtable data = new Hashtable();
			data["gameToken"] = this.gameToken;
			data["gameID"] = this.gameID;
			data["gameData"] = (Hashtable) JSON.JsonDecode(this.gameData);
			data["gameDataVersion"] = this.gameDataVersion;
			data["timeCounters"] = (Hashtable) JSON.JsonDecode(this.timeCounters);
			data["gameRate"] = this.gameRate;

			return JSON.JsonEncode(data);
		}
		
		/// <summary>
		/// Reverse of toJson. The int and bool casts need the decoder to yield those boxed types,
		/// and a missing gameDataVersion or gameRate throws on unboxing.
		/// </summary>
		public void toObject(string jsonText)
		{
			Hashtable data = (Hashtable) JSON.JsonDecode(jsonText);
			this.gameToken = (string) data["gameToken"];
			this.gameID = (string) data["gameID"];
			this.gameData = JSON.JsonEncode(data["gameData"]);
			this.gameDataVersion = (int) data["gameDataVersion"];
			this.timeCounters = JSON.JsonEncode(data["timeCounters"]);
			this.gameRate = (bool) data["gameRate"];
		}
		
	}

	/// <summary>
	/// Restricts the BinaryFormatter in loadFile to FileData. Any other type name throws
	/// SerializationException, which loadFile catches and logs.
	/// </summary>
	private sealed class FileDataBinder : SerializationBinder
	{
		public override System.Type BindToType(string assemblyName, string typeName)
		{
			if(typeName == typeof(FileData).FullName)
			{
				return typeof(FileData);
			}
			throw new SerializationException("Unexpected type in save file: " + typeName);
		}
	}
	
	/// <summary>
	/// One pending callback target: a GameObject plus the method names called on it by SendMessage.
	/// RequireReceiver makes Unity log an error when the listener has no such method.
	/// </summary>
	private class ListenPack
	{
		public GameObject listener;
		public string callbackOnSuccess;
		public string callbackOnFailed;
		public string callbackOnUpdate;

		/// <summary>
		/// The pack leaves its slot before the listener runs, so the listener can start the same
		/// API again from inside the callback without hitting the busy guard.
		/// </summary>
		public void callSuccess(object param=null)
		{
			ZendeNex.Instance().deleteListenPack(this);
			if(listener != null)
			{
				listener.SendMessage(callbackOnSuccess, param, SendMessageOptions.RequireReceiver);
			}
		}

		/// <summary>
		/// A null callbackOnFailed means a failure only releases the slot and is otherwise dropped.
		/// </summary>
		public void callFailed(int errorCode)
		{
			ZendeNex.Instance().deleteListenPack(this);
			if(listener != null && callbackOnFailed != null)
			{
				listener.SendMessage(callbackOnFailed, errorCode, SendMessageOptions.RequireReceiver);
			}
		}

		/// <summary>
		/// Progress reports do not release the slot; the callers in this class pass values from 0
		/// to 1.
		/// </summary>
		public void callUpdate(float progress)
		{
			if(listener != null)
			{
				listener.SendMessage(callbackOnUpdate, progress, SendMessageOptions.RequireReceiver);
			}
		}
	}





	/// <summary>
	/// Ad listener and method names set by LoadInterstitialAd and reused for every ad event.
	/// </summary>
	private GameObject admobListener;
	private string callbackOnAdmobSuccess;
	private string callbackOnAdmobFailed;
	private string callbackOnAdmobClosed;

	private Language usingLanguage;
	/// <summary>
	/// Live save record; saveFile persists it.
	/// </summary>
	private FileData gameFile;

	private User currentUser;
	private User[] friendUsers;
	/// <summary>
	/// Grows across guest queries until ClearPlatformGuests removes entries; null until the first
	/// query.
	/// </summary>
	private List<User> guestUsers;

	private Mission[] missions;

	private Ranking ranking;

	private string admobPublisherID;

	private int uid;
	private string userName;
	private string userNameUploadStamp;
	private string appkey;
	private string serverUrl;
	private string hashKey;
	private string errorCodeStamp;

	/// <summary>
	/// Platform ID from the latest login. It is kept apart from gameFile.gameID until the server
	/// flow accepts it.
	/// </summary>
	private string receivedGameID;
	
	/// <summary>
	/// True when the login runs inside InitializeAndSyncServer or CheckVersion. In that case an
	/// unbound device only registers a token and skips the account lookup.
	/// </summary>
	private bool isInitLogin;

	private bool isInterstitialAdReady;
	
	/// <summary>
	/// Real-time accumulator for the ping timer. timeStamp holds the last frame's
	/// realtimeSinceStartup, and realTimeDelta the difference between frames.
	/// </summary>
	private float timeCount;
	private float timeStamp;
	private float realTimeDelta;
	private bool isUploadSystemPing;
	
	/// <summary>
	/// assetBundleList is the saved record of bundles on disk. assetBundleListStamp is the server
	/// list from the last content check, and stays null until one succeeds.
	/// </summary>
	private ArrayList assetBundleList;
	private ArrayList assetBundleListStamp;
	
	/// <summary>
	/// Index of the bundle or key being processed, retry count for the current download, and number
	/// of bundles in the current pass. Update reads the index and the total to compute progress.
	/// </summary>
	private int assetBundleLoadIndex;
	private int assetBundleLoadCount;
	private int assetBundleTotal;

	/// <summary>
	/// Non-null only while a bundle request is in flight, which is what makes Update report
	/// progress.
	/// </summary>
	private WWW assetBundleDownload;
	/// <summary>
	/// Bundles loaded into memory, keyed by content key.
	/// </summary>
	private Hashtable assetBundleTable;

	private Hashtable systemDataJson;
	/// <summary>
	/// Timers, mapping each key to DateTime.ToBinary text. saveFile folds this table back into
	/// gameFile.timeCounters.
	/// </summary>
	private Hashtable timeCounterJson;
	
	private bool loginOnBackground;

	/// <summary>
	/// Shared by friend and guest image batches: one flag per requested id, plus a guard so the
	/// completion callback fires once. Starting a new batch replaces the state of any batch still
	/// loading.
	/// </summary>
	private bool[] imgsLoadFlag;
	private bool imgsAllLoadCompleteFlag;
	private bool loadWithImageFlag;
	/// <summary>
	/// Cleared when the uid changes, so setOfferwallUID sends the new value once.
	/// </summary>
	private bool uidSetFlag;

	/// <summary>
	/// Busy markers: for the APIs that check them, a non-null slot makes the API refuse another
	/// call.
	/// </summary>
	private ListenPack checkVersionPack;
	private ListenPack loginAndBindPack;
	private ListenPack queryFriendsPack;
	private ListenPack queryGuestsPack;
	private ListenPack offerwallPack;
	private ListenPack lobbyMessagePack;
	private ListenPack purchasePack;
	private ListenPack assetBundlePack;

	/// <summary>
	/// Lazily creates the runtime GameObject and component on first use. _instance is assigned
	/// before init, so any Instance call made during init returns this object instead of creating
	/// another. DontDestroyOnLoad keeps callbacks and coroutines alive across scene loads.
	/// </summary>
	private static ZendeNex Instance()
	{
		if(_instance == null)
		{
			GameObject runtimeObject = new GameObject(GAME_OBJECT_NAME);
			_instance = runtimeObject.AddComponent<ZendeNex>();
			_instance.init();
			DontDestroyOnLoad(runtimeObject);
		}
		return _instance;
	}

	/// <summary>
	/// Called from callSuccess and callFailed. Five of the eight slots are cleared here;
	/// offerwallPack, lobbyMessagePack and purchasePack stay set until replaced. It also lets
	/// setOfferwallUID push a newly received uid.
	/// </summary>
	private void deleteListenPack(ListenPack pack)
	{
		setOfferwallUID();
		// The checks are independent ifs because one pack can sit in two slots: the bind flow
		// started by InitializeAndSyncServer stores checkVersionPack as loginAndBindPack too.
		if(pack == checkVersionPack)
		{
			checkVersionPack = null;
		}
		if(pack == loginAndBindPack)
		{
			loginAndBindPack = null;
		}
		if(pack == queryFriendsPack)
		{
			queryFriendsPack = null;
		}
		if(pack == queryGuestsPack)
		{
			queryGuestsPack = null;
		}
		if(pack == assetBundlePack)
		{
			assetBundlePack = null;
		}
	}

	/// <summary>
	/// Order matters here: loadFile fills gameFile and timeCounterJson before anything saves, and
	/// the bundle list and system record are restored before any request can use them.
	/// </summary>
	private void init()
	{
		if(!devDebugInit)
		{
			// Goes through the setter, so the plugin is told as well.
			DEV_DEBUG = true;
		}

		admobPublisherID = string.Empty;
		errorCodeStamp = string.Empty;

		isInterstitialAdReady = false;
		loginOnBackground = false;
		
		isUploadSystemPing = true;
		
		loadFile();
		
		// A missing key and a stored "{}" both yield an empty list.
		string sAssetBundle = PlayerPrefs.GetString(PLAYER_PREF_ASSETBUNDLE, JSON_NONE);
		if(sAssetBundle == JSON_NONE)
		{
			assetBundleList = new ArrayList();
		}
		else
		{
			assetBundleList = (ArrayList) JSON.JsonDecode(sAssetBundle);
		}
		assetBundleTable = new Hashtable();
		
		loadSystem();
		
	}
	
	/// <summary>
	/// Stores the key used by InitOfferWall, the URL every request posts to, and the secret
	/// appended before hashing.
	/// </summary>
	private void setData(string appkey, string serverUrl, string hashKey)
	{
		this.appkey = appkey;
		this.serverUrl = serverUrl;
		this.hashKey = hashKey;
	}

	/// <summary>
	/// Measures real time, so the ping interval ignores Time.timeScale. The first frame sees a
	/// delta of 0 because timeStamp starts at 0.
	/// </summary>
	private void Update()
	{
		if(timeStamp == 0)
		{
			timeStamp = Time.realtimeSinceStartup;
		}
		realTimeDelta = Time.realtimeSinceStartup - timeStamp;
		timeStamp = Time.realtimeSinceStartup;
		
		timeCount += realTimeDelta;
		// Every 60 seconds of real time, a signed system_ping is posted without waiting for a
		// reply.
		if(isUploadSystemPing && timeCount >= 60)
		{
			timeCount = 0;
			Hashtable table = new Hashtable();
			table.Add(KEY_ACTION, ACTION_PING);
			addBaseData(table);
			StartCoroutine(sendHttpRequestWithoutResponse(createFormWithMD5(table)));
		}

		if(assetBundleDownload != null)
		{
			// Progress is spread evenly over the bundles. With 4 bundles, index 1 and the current
			// download half done, progress is 1*0.25 + 0.5*0.25 = 0.375.
			float progress = (assetBundleTotal == 0) ? 0 : 1f / assetBundleTotal;
			progress = (assetBundleLoadIndex * progress) + (assetBundleDownload.progress * progress);
			assetBundlePack.callUpdate(progress);
		}
	}

	//複寫檔案包, 這可以用在平台登入登出的時候
	private void saveFile()
	{
		// Timers live in timeCounterJson between saves, so they are folded into the record first;
		// otherwise the saved copy would be stale.
		this.gameFile.timeCounters = JSON.JsonEncode(this.timeCounterJson);
		
		if(DEV_DEBUG)
		{
			Debug.Log("ZendeNex.saveFile(): " +  JSON.JsonEncode(this.gameFile));
		}

		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("ZendeNex", this.gameFile.toJson());
	}


	//讀取檔案包
	private void loadFile()
	{
		// A file on disk is moved into ObscuredPrefs only when the prefs entry is absent. On
		// success the file is deleted; on any exception it is left in place and the error is only
		// logged.
		if(File.Exists(getFilePath()) && !CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("ZendeNex"))
		{
			try
			{
				using (FileStream fileStream = new FileStream(getFilePath(), FileMode.Open))
				{
					BinaryFormatter binaryFormatter = new BinaryFormatter();
					binaryFormatter.Binder = new FileDataBinder();
					this.gameFile = (FileData) binaryFormatter.Deserialize(fileStream);
					if(DEV_DEBUG)
					{
						Debug.Log("ZendeNex generate serialize file: " + gameFile.toJson());
					}
					CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("ZendeNex", this.gameFile.toJson());
				}

				File.Delete(getFilePath());
			}
			catch(System.Exception e)
			{
				if(DEV_DEBUG)
				{
					Debug.Log("loadFile and generate structure errer = " + e);
				}
			}
		}

		// Resets to defaults first; when no prefs entry exists, the record stays at these
		// defaults.
		gameFile = FileData.NewFile();
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("ZendeNex"))
		{
			string jsonText = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("ZendeNex", JSON_NONE);
			if(DEV_DEBUG)
			{
				Debug.Log("loadFile obscured data = " + jsonText);
			}
			this.gameFile.toObject(jsonText);
		}

		// The null check covers a record whose timers were never written.
		if(gameFile.timeCounters == null || gameFile.timeCounters == string.Empty)
		{
			timeCounterJson = new Hashtable();
		}
		else
		{
			timeCounterJson = (Hashtable) JSON.JsonDecode(gameFile.timeCounters);
		}

		if(DEV_DEBUG)
		{
			Debug.Log("ZendeNex.loadFile(): " +  JSON.JsonEncode(this.gameFile));
		}
	}

	private static string getFilePath()
	{
		string path = string.Empty;
		
		path = Application.persistentDataPath;
		path += "/ZendeNex";
		return path;
	}
	
	/// <summary>
	/// Replaces the whole record with the server's copy from user_load. An empty string leaves the
	/// defaults and keeps the current timeCounterJson; otherwise the timer table is rebuilt from
	/// the server data.
	/// </summary>
	private void jsonToGameFile(string json)
	{
		this.gameFile = FileData.NewFile();
		if(json == null || json == string.Empty)
		{
			return;
		}
		
		Hashtable data = (Hashtable) JSON.JsonDecode(json);
		this.gameFile.gameToken = (string) data[JSONKEY_TOKEN];
		this.gameFile.gameID = (string) data[JSONKEY_ID];
		this.gameFile.gameDataVersion = (int) data[JSONKEY_VERSION];
		this.gameFile.gameData = JSON.JsonEncode((Hashtable) data[JSONKEY_DATA]);
		this.gameFile.timeCounters = JSON.JsonEncode((Hashtable) data[JSONKEY_TIME_COUNTER]);

		//為了讓資料回溯到對應版本不會造成異常需補上缺值
		this.gameFile.gameRate = data.Contains(JSONKEY_RATING) ? (bool) data[JSONKEY_RATING] : false;

		timeCounterJson = (Hashtable) JSON.JsonDecode(gameFile.timeCounters);
	}
	
	/// <summary>
	/// Timers come from the live timeCounterJson, so timer changes not yet saved are still sent.
	/// </summary>
	private string gameFileToJson()
	{
		Hashtable data = new Hashtable();
		data[JSONKEY_TOKEN] = this.gameFile.gameToken;
		data[JSONKEY_ID] = this.gameFile.gameID;
		data[JSONKEY_VERSION] = this.gameFile.gameDataVersion;
		data[JSONKEY_DATA] = (Hashtable) JSON.JsonDecode(this.gameFile.gameData);
		data[JSONKEY_TIME_COUNTER] = this.timeCounterJson;
		data[JSONKEY_RATING] = this.gameFile.gameRate;

		//回報用資駁傳送
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// On mobile this adds data_report holding "String type = System.String", since GetType
			// on a string gives System.String.
			string str = "String type = ";
			str += str.GetType();
			data[JSONKEY_REPORT] = str;
		}
		
		return JSON.JsonEncode(data);
	}

	/// <summary>
	/// The record goes through StringToUnicode before being stored in PlayerPrefs, and
	/// PlayerPrefs.Save writes it at once.
	/// </summary>
	private void saveSystem()
	{
		systemDataJson[JSONKEY_UID] = uid;
		systemDataJson[JSONKEY_NAME] = (userName == null ? string.Empty : userName);

		string json = JSON.JsonEncode(systemDataJson);
		if(DEV_DEBUG)
		{
			Debug.Log("ZendeNex.saveSystem(): " + json);
		}
		PlayerPrefs.SetString(PLAYER_PREF_SYSTEM, StringToUnicode(json == string.Empty ? JSON_NONE : json));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Only a value other than the literal "{}" is decoded; that literal is the default when the
	/// key is missing. saveSystem never stores it raw, because even "{}" is encoded.
	/// </summary>
	private void loadSystem()
	{
		string json = PlayerPrefs.GetString(PLAYER_PREF_SYSTEM, JSON_NONE);
		if(json != JSON_NONE)
		{
			json = UnicodeToString(json);
		}
		if(DEV_DEBUG)
		{
			Debug.Log("ZendeNex.loadSystem(): " + json);
		}
		if(json == JSON_NONE)
		{
			systemDataJson = new Hashtable();
		}
		else
		{
			systemDataJson = (Hashtable) JSON.JsonDecode(json);
		}
		
		if(systemDataJson.Contains(JSONKEY_UID))
		{
			// The int cast needs the JSON decoder to return an int for the uid.
			uid = (int) systemDataJson[JSONKEY_UID];
		}
		if(systemDataJson.Contains(JSONKEY_NAME))
		{
			userName = (string) systemDataJson[JSONKEY_NAME];
		}
	}

	//--- staff for unicode
	
	private string StringToUnicode(string srcText)
	{
		string dst = "";
		char[] src = srcText.ToCharArray();
		
		for(int i=0; i<src.Length; i++)
		{
			byte[] bytes = System.Text.Encoding.Unicode.GetBytes(src[i].ToString());
			string hexString = "\\u" + bytes[1].ToString("X2") + bytes[0].ToString("X2");
			dst += hexString;
		}
		
		return dst;
	} 
	
	
	
	private string UnicodeToString(string srcText)
	{
		string dst = "";
		string src = srcText;
		
		int len = srcText.Length / 6;
		for(int i=0; i<= len - 1; i++)
		{
			string str = "";
			
			str = src.Substring(0, 6).Substring(2);
			
			src = src.Substring(6);
			
			byte[] bytes = new byte[2];
			bytes[1] = byte.Parse(int.Parse(str.Substring(0,2), System.Globalization.NumberStyles.HexNumber).ToString());
			bytes[0] = byte.Parse(int.Parse(str.Substring(2), System.Globalization.NumberStyles.HexNumber).ToString());
			dst += System.Text.Encoding.Unicode.GetString(bytes);
		}

		return dst;
	}


	//--- staff for server api start

	private void connectVersionCheck()
	{
		if(!hasNetwork())
		{
			connectRegisterToken(checkVersionPack);
		}
		else
		{
			Hashtable table = new Hashtable();
			table.Add(KEY_ACTION, ACTION_PING);
			addBaseData(table);
			// The request carries system_ping but is tracked under ACTION_CHECK_VERSION, and that
			// state decides how the reply is handled.
			httpRequestToServer(createFormWithMD5(table), ACTION_CHECK_VERSION, checkVersionPack);
		}
	}

	private void onReceiveNewestVersion()
	{
		if(gameFile.gameID != string.Empty)
		{
			connectLoginAndBindID(checkVersionPack, true);
		}
		else
		{
			connectRegisterToken(checkVersionPack);
		}
	}

	/// <summary>
	/// A saved token ends the flow with success at once. Only a device without a token posts
	/// user_register, and the ACTION_REGISTER case saves the token that comes back.
	/// </summary>
	private void connectRegisterToken(ListenPack pack)
	{
		//已取得TOKEN忽略此請求
		//已有token, ignore
		if(gameFile.gameToken != string.Empty)
		{
			pack.callSuccess();
			return;
		}
		
		//無網路, net not reachable
		if(!hasNetwork())
		{
			pack.callFailed(ERROR_CODE_NETWORK_NOT_REACHABLE);
			return;
		}
		
		// 連線 connect
		Hashtable table = new Hashtable();
		table.Add(KEY_ACTION, ACTION_REGISTER);
		addBaseData(table);
		httpRequestToServer(createFormWithMD5(table), ACTION_REGISTER, pack);
	}

	/// <summary>
	/// Claims loginAndBindPack before checking the network, so a failure here releases that slot
	/// through callFailed. loginPlatform then reaches onReceiveGameID through the native callback
	/// on Android, or directly on non-mobile platforms.
	/// </summary>
	private void connectLoginAndBindID(ListenPack pack, bool initLogin=false)
	{
		loginAndBindPack = pack;
		
		if(!hasNetwork())
		{
			loginAndBindPack.callFailed(ERROR_CODE_NETWORK_NOT_REACHABLE);
			return;
		}

		isInitLogin = initLogin;
		loginPlatform();
	}

	/// <summary>
	/// Picks the bind path from the stored and received IDs. No stored ID during start-up only
	/// registers a token; no stored ID otherwise asks user_is_exists; a matching ID registers a
	/// token; a different ID fails with ERROR_CODE_ID_CHANGED and leaves the stored ID unchanged.
	/// </summary>
	private void onReceiveGameID()
	{
		if(gameFile.gameID == string.Empty)
		{
			if(isInitLogin)
			{
				connectRegisterToken(loginAndBindPack);
			}
			else
			{
				Hashtable table = new Hashtable();
				table.Add(KEY_ACTION, ACTION_EXIST);
				addBaseData(table);
				table.Add(KEY_DEVICE_VALUE, receivedGameID);
				httpRequestToServer(createFormWithMD5(table), ACTION_EXIST, loginAndBindPack);
			}
		}
		else if(gameFile.gameID == receivedGameID)
		{
			connectRegisterToken(loginAndBindPack);
		}
		else
		{
			loginAndBindPack.callFailed(ERROR_CODE_ID_CHANGED);
		}
	}

	/// <summary>
	/// Sends the ID that the ACTION_EXIST case has already copied into gameFile.gameID.
	/// </summary>
	private void connectBindTokenAndID(ListenPack pack)
	{
		if(!hasNetwork())
		{
			pack.callFailed(ERROR_CODE_NETWORK_NOT_REACHABLE);
			return;
		}
		
		Hashtable table = new Hashtable();
		table.Add(KEY_ACTION, ACTION_BIND);
		addBaseData(table);
		table.Add(KEY_DEVICE_VALUE, gameFile.gameID);
		httpRequestToServer(createFormWithMD5(table), ACTION_BIND, pack);
	}

	/// <summary>
	/// Asks for the server copy of the save linked to gameFile.gameID; the ACTION_DATA_DOWNLOAD
	/// case replaces the local record with it.
	/// </summary>
	private void connectLoadServerData(ListenPack pack)
	{
		if(!hasNetwork())
		{
			pack.callFailed(ERROR_CODE_NETWORK_NOT_REACHABLE);
			return;
		}

		Hashtable table = new Hashtable();
		table.Add(KEY_ACTION, ACTION_DATA_DOWNLOAD);
		addBaseData(table);
		table.Add(KEY_DEVICE_VALUE, gameFile.gameID);
		httpRequestToServer(createFormWithMD5(table), ACTION_DATA_DOWNLOAD, pack);
	}


	/// <summary>
	/// Same fields as connectUploadData, posted with no reply handling. Custom values are cast to
	/// string and added with Hashtable.Add, so a custom key equal to one already in the table, such
	/// as name, throws ArgumentException.
	/// </summary>
	private void connectUploadDataWithoutResponse(string name, int level, int coin, int score, int diamond, Hashtable custom)
	{
		if(hasNetwork())
		{
			Hashtable table = new Hashtable();
			table.Add(KEY_ACTION, ACTION_DATA_UPLOAD);
			addBaseData(table);
			table.Add(KEY_DATA, gameFileToJson());
			if(name != null)
			{
				table.Add(KEY_NAME, name);
			}
			if(level != -1)
			{
				table.Add(KEY_LEVEL, level.ToString());
			}
			if(coin != -1)
			{
				table.Add(KEY_COIN, coin.ToString());
			}
			if(score != -1)
			{
				table.Add(KEY_SCORE, score.ToString());
			}
			if(diamond != -1)
			{
				table.Add(KEY_DIAMOND, diamond.ToString());
			}
			if(custom != null)
			{
				foreach(string cKey in custom.Keys)
				{
					string cValue = (string) custom[cKey];
					table.Add(cKey, cValue);
				}
			}
			StartCoroutine(sendHttpRequestWithoutResponse(createFormWithMD5(table)));
		}
	}

	private void connectUploadData(ListenPack pack, string name, int level, int coin, int score, int diamond, Hashtable custom)
	{
		if(!hasNetwork())
		{
			pack.callFailed(ERROR_CODE_NETWORK_NOT_REACHABLE);
			return;
		}

		Hashtable table = new Hashtable();
		table.Add(KEY_ACTION, ACTION_DATA_UPLOAD);
		addBaseData(table);
		table.Add(KEY_DATA, gameFileToJson());
		if(name != null)
		{
			table.Add(KEY_NAME, name);
		}
		if(level != -1)
		{
			table.Add(KEY_LEVEL, level.ToString());
		}
		if(coin != -1)
		{
			table.Add(KEY_COIN, coin.ToString());
		}
		if(score != -1)
		{
			table.Add(KEY_SCORE, score.ToString());
		}
		if(diamond != -1)
		{
			table.Add(KEY_DIAMOND, diamond.ToString());
		}
		if(custom != null)
		{
			foreach(string cKey in custom.Keys)
			{
				string cValue = (string) custom[cKey];
				table.Add(cKey, cValue);
			}
		}
		// The ACTION_DATA_UPLOAD_2 state makes parseRequestWithJson answer the pack, unlike the
		// untracked upload.
		httpRequestToServer(createFormWithMD5(table), ACTION_DATA_UPLOAD_2, pack);
	}

	private void connectGameContent(ListenPack pack)
	{
		if(!hasNetwork())
		{
			pack.callFailed(ERROR_CODE_NETWORK_NOT_REACHABLE);
			return;
		}
		
		Hashtable table = new Hashtable();
		table.Add(KEY_ACTION, ACTION_CONTENT);
		addBaseData(table);
		httpRequestToServer(createFormWithMD5(table), ACTION_CONTENT, pack);
		
	}

	private void connectRanking(ListenPack pack)
	{
		if(!hasNetwork())
		{
			pack.callFailed(ERROR_CODE_NETWORK_NOT_REACHABLE);
			return;
		}
		
		Hashtable table = new Hashtable();
		table.Add(KEY_ACTION, ACTION_RANKING);
		addBaseData(table);
		httpRequestToServer(createFormWithMD5(table), ACTION_RANKING, pack);
	}

	private void connectRankingWithID(ListenPack pack, string[] ids)
	{
		if(!hasNetwork())
		{
			pack.callFailed(ERROR_CODE_NETWORK_NOT_REACHABLE);
			return;
		}
		
		Hashtable table = new Hashtable();
		table.Add(KEY_ACTION, ACTION_INFO_DOWNLOAD);
		addBaseData(table);

		string queryIds = string.Empty;
		for(int i=0; i<ids.Length; i++)
		{
			// Appends a comma after every id except the last.
			queryIds = queryIds + ids[i] + (i == ids.Length - 1 ? string.Empty : ",");
		}
		table.Add(KEY_QUERY_IDS, queryIds);

		httpRequestToServer(createFormWithMD5(table), ACTION_INFO_DOWNLOAD, pack);
	}
	
	private void connectMissionWallList(ListenPack pack)
	{
		if(!hasNetwork())
		{
			pack.callFailed(ERROR_CODE_NETWORK_NOT_REACHABLE);
			return;
		}
		
		Hashtable table = new Hashtable();
		table.Add(KEY_ACTION, ACTION_MISSION_WALL_LIST);
		addBaseData(table);
		httpRequestToServer(createFormWithMD5(table), ACTION_MISSION_WALL_LIST, pack);
	}

	private void connectMissionComplete(ListenPack pack, string missionID)
	{
		if(!hasNetwork())
		{
			pack.callFailed(ERROR_CODE_NETWORK_NOT_REACHABLE);
			return;
		}
		
		Hashtable table = new Hashtable();
		table.Add(KEY_ACTION, ACTION_MISSION_WALL_REDEEM);
		addBaseData(table);
		table.Add(KEY_WALL_ID, missionID);
		httpRequestToServer(createFormWithMD5(table), ACTION_MISSION_WALL_REDEEM, pack);
	}
	
	//--- staff for server api end

	private static void setNativeDebug(bool debug)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("SetDebug", debug);
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
	}

	private static void setNativeRemoteDebug(bool debug)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("SetRemoteDebug", debug);
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
	}

	/// <summary>
	/// With no network this returns without any callback, so callers check the network first. Each
	/// foreground login replaces currentUser before the platform answers.
	/// </summary>
	private void loginPlatform(bool onBackground=false)
	{
		if(!hasNetwork())
		{
			return;
		}
		
		this.loginOnBackground = onBackground;
		if(loginOnBackground && currentUser != null && currentUser.id != string.Empty)
		{
			return;
		}
		
		currentUser = new User();
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("LoginGPGS", GAME_OBJECT_NAME, "onPlatformLoginSuccess", "onPlatformLoginFailed");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
		else
		{
			// Off mobile, the ID is built from the URL segment before the last "/v": for
			// "srv/abc/v0/" it is DEV_GAME_ID + "_abc", so each app key gets its own ID.
			int indexStop = serverUrl.LastIndexOf("/v");
			int indexStart = serverUrl.LastIndexOf("/", indexStop-1);
			receivedGameID = DEV_GAME_ID + "_" + serverUrl.Substring(indexStart+1, indexStop-indexStart-1);
			currentUser.id = receivedGameID;
			currentUser.name = DEV_USER_NAME;
			
			if(!loginOnBackground)
			{
				onReceiveGameID();
			}
		}
	}
	
	private void logoutPlatform()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("LogoutGPGS");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
	}
	
	private void onPlatformLoginSuccess(string message)
	{
		// Cleared first, so a platform that fills nothing passes an empty ID on to
		// onReceiveGameID.
		receivedGameID = string.Empty;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			string[] param = message.Split(',');
			currentUser.id = receivedGameID = param[0];
			currentUser.name = param[1];
			
			string imgUrl = param[2];
			currentUser.imgUrl = imgUrl;
			if(!string.IsNullOrEmpty(imgUrl))
			{
				// Everything after "sz=" is replaced with 128, so "pic?sz=200&x=1" becomes
				// "pic?sz=128" and any later parameters are dropped.
				int indexSz = imgUrl.LastIndexOf("sz=");
				if(indexSz != -1)
				{
					imgUrl = imgUrl.Substring(0, indexSz + 3) + 128;	//預設會是200，我們縮為128以符合大部分的大小接可
				}
				StartCoroutine(loadImageFromNet(imgUrl, 0));
			}
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
		
		if(!loginOnBackground)
		{
			onReceiveGameID();
		}
	}
	
	/// <summary>
	/// A failed foreground login falls back to token registration, so the pack still ends; after a
	/// failed background login nothing follows.
	/// </summary>
	private void onPlatformLoginFailed(string message)
	{
		if(!loginOnBackground)
		{
			connectRegisterToken(loginAndBindPack);
		}
	}


	//--- admob start
	private void loadAdmobInterstitial()
	{
		// Marked not ready until onAdLoadedSuccess runs.
		isInterstitialAdReady = false;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("LoadInterstitialAd", admobPublisherID, GAME_OBJECT_NAME, "onAdLoadedSuccess", "onAdLoadedFailed", "onAdClosed");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
		else
		{
			Debug.Log("AdMob Loaded Failed because THIS is NOT a mobile platform");
			// Reports failure synchronously, so the caller's failure method runs during
			// LoadInterstitialAd.
			onAdLoadedFailed(null);
		}
	}
	
	private void showAdmobInterstitial()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("DisplayInterstitial");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
		else
		{
			Debug.Log("AdMob can not show because THIS is NOT a mobile platform");
		}
	}
	
	private bool isAdmobInterstitialReady()
	{
		return isInterstitialAdReady;
	}
	
	private void onAdLoadedSuccess(string message)
	{
		isInterstitialAdReady = true;
		if(admobListener != null)
		{
			admobListener.SendMessage(callbackOnAdmobSuccess, null, SendMessageOptions.RequireReceiver);
		}
	}
	
	private void onAdLoadedFailed(string message)
	{
		isInterstitialAdReady = false;
		if(admobListener != null)
		{
			admobListener.SendMessage(callbackOnAdmobFailed, null, SendMessageOptions.RequireReceiver);
		}
	}
	
	/// <summary>
	/// A shown ad is spent, so a new LoadInterstitialAd is needed before the next
	/// ShowInterstitialAd.
	/// </summary>
	private void onAdClosed(string message)
	{
		isInterstitialAdReady = false;
		if(admobListener != null)
		{
			admobListener.SendMessage(callbackOnAdmobClosed, null, SendMessageOptions.RequireReceiver);
		}
	}
	//--- admob end
	
	//--- OfferWall start
	
	private void setOfferwallUID()
	{
		// Sends each uid at most once. uid 0 means none has been received, and
		// parseRequestWithJson resets uidSetFlag when the uid changes.
		if(uid == 0 || uidSetFlag)
		{
			return;
		}
		uidSetFlag = true;
		
		if(DEV_DEBUG)
		{
			Debug.Log("setOfferwallUID = " + uid);
		}
		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("SetUID", uid.ToString());
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
	}
	
	/// <summary>
	/// reward must be integer text for int.Parse; with no listener set, the reward is dropped.
	/// </summary>
	private void onOfferWallReceive(string reward)
	{
		if(offerwallPack != null && offerwallPack.listener != null)
		{
			offerwallPack.listener.SendMessage(offerwallPack.callbackOnSuccess, int.Parse(reward), SendMessageOptions.RequireReceiver);
		}
	}
	
	/// <summary>
	/// bool.Parse accepts "true" or "false" in any letter case; any other text throws.
	/// </summary>
	private void onDebugLogRequest(string value)
	{
		DEV_DEBUG = bool.Parse(value);
	}

	/// <summary>
	/// Unlike the synchronous GetLobbyPopupMessage, an empty message gives the listener an empty
	/// array, not null.
	/// </summary>
	private void onGetLobbyPopupMessage(string message)
	{
		if(lobbyMessagePack != null && lobbyMessagePack.listener != null)
		{
			string[] messages;
			if(string.IsNullOrEmpty(message))
			{
				messages = new string[] {};
			}
			else
			{
				messages = message.Split(new string[] {"<sp>"}, System.StringSplitOptions.RemoveEmptyEntries);
			}
			lobbyMessagePack.listener.SendMessage(lobbyMessagePack.callbackOnSuccess, messages, SendMessageOptions.RequireReceiver);
		}
	}

	//--- OfferWall end
	
	//--- InAppBilling start
	
	private void onQueryItems(string message)
	{
		// Items are separated by "<end>" and fields by "<sp>", with empty pieces dropped:
		// "p1<sp>10<end>p2<sp>20" gives {{"p1","10"},{"p2","20"}}.
		string[][] messages;
		if(string.IsNullOrEmpty(message))
		{
			messages = new string[][] {};
		}
		else
		{
			string[] items = message.Split(new string[] {"<end>"}, System.StringSplitOptions.RemoveEmptyEntries);
			string[][] temp = new string[items.Length][];
			for(int i=0; i<items.Length; i++)
			{
				string[] item = items[i].Split(new string[] {"<sp>"}, System.StringSplitOptions.RemoveEmptyEntries);
				temp[i] = item;
			}
			messages = temp;
		}
		
		if(purchasePack != null && purchasePack.listener != null)
		{
			purchasePack.listener.SendMessage(purchasePack.callbackOnSuccess, messages, SendMessageOptions.RequireReceiver);
		}
	}
	
	private void onPurchaseItem(string message)
	{
		// Unlike the query handlers, this has no empty check, so message must not be null because
		// Split is called on it directly.
		string[] messages = message.Split(new string[] {"<sp>"}, System.StringSplitOptions.RemoveEmptyEntries);
		if(purchasePack != null && purchasePack.listener != null)
		{
			purchasePack.listener.SendMessage(purchasePack.callbackOnSuccess, messages, SendMessageOptions.RequireReceiver);
		}
	}
	
	private void onQuerySubscription(string message)
	{
		// Same "<end>" and "<sp>" layout as onQueryItems.
		string[][] messages;
		if(string.IsNullOrEmpty(message))
		{
			messages = new string[][] {};
		}
		else
		{
			string[] items = message.Split(new string[] {"<end>"}, System.StringSplitOptions.RemoveEmptyEntries);
			string[][] temp = new string[items.Length][];
			for(int i=0; i<items.Length; i++)
			{
				string[] item = items[i].Split(new string[] {"<sp>"}, System.StringSplitOptions.RemoveEmptyEntries);
				temp[i] = item;
			}
			messages = temp;
		}
		
		if(purchasePack != null && purchasePack.listener != null)
		{
			purchasePack.listener.SendMessage(purchasePack.callbackOnSuccess, messages, SendMessageOptions.RequireReceiver);
		}
	}
	
	private void onSubscribeItem(string message)
	{
		string[] messages = message.Split(new string[] {"<sp>"}, System.StringSplitOptions.RemoveEmptyEntries);
		if(purchasePack != null && purchasePack.listener != null)
		{
			purchasePack.listener.SendMessage(purchasePack.callbackOnSuccess, messages, SendMessageOptions.RequireReceiver);
		}
	}
	
	//--- InAppBilling end
	
	
	//--- Platform API
	private void addBaseData(Hashtable table)
	{
		// Fills only keys the caller has not set, so a request can override any base field.
		// GetIMEI returns a non-empty value off Android, so getDeviceID is reached only when the
		// Android plugin returns null or empty. system and type are fixed to the Android values on
		// every platform.
		if(!table.Contains(KEY_DEVICE_ID))
		{
			string imei = GetIMEI();
			if(string.IsNullOrEmpty(imei))
			{
				imei = getDeviceID();
			}
			table.Add(KEY_DEVICE_ID, imei);
		}
		if(!table.Contains(KEY_TOKEN))
		{
			table.Add(KEY_TOKEN, gameFile.gameToken);
		}
		if(!table.Contains(KEY_VERSION))
		{
			table.Add(KEY_VERSION, getServerVersion().ToString());
		}
		if(!table.Contains(KEY_SYSTEM))
		{
			table.Add(KEY_SYSTEM, VALUE_ANDROID);
		}
		if(!table.Contains(KEY_DEVICE_TYPE))
		{
			table.Add(KEY_DEVICE_TYPE, VALUE_GOOGLE);
		}
		// dev is present only while DEV_DEBUG is on, and because it is a field, it also becomes
		// part of the signed values.
		if(DEV_DEBUG && !table.Contains(KEY_DEVELOP))
		{
			table.Add(KEY_DEVELOP, VALUE_TRUE);
		}
		if(!table.Contains(KEY_LANGUAGE))
		{
			table.Add(KEY_LANGUAGE, (usingLanguage == Language.ZH_TW ? VALUE_ZH_TW : VALUE_EN_US));
		}
	}

	private string getDeviceID()
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
		return "This_is_Unity_Editor_develop";
	}

	private string getVersion()
	{
		string version = DEV_APP_VERSION;

		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			version = cls_Plugin.CallStatic<string>("GetVersionName");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
		
		return version;
	}

	/// <summary>
	/// Drops the dots, so "1.2.3" gives "123".
	/// </summary>
	private string getVersionWithoutDot()
	{
		string version = getVersion();
		version = version.Replace(".", string.Empty);
		return version;
	}

	/// <summary>
	/// Version code of the Android package, 0 elsewhere. It is sent as version in every request and
	/// placed in the URL by InitializeWithAppKey.
	/// </summary>
	private int getServerVersion()
	{
		if(Application.platform != RuntimePlatform.Android)
		{
			return 0;
		}
		AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
		return cls_Plugin.CallStatic<int>("GetVersionCode");
	}

	private void queryPlatformFriends()
	{
		if(!hasNetwork())
		{
			// Reports an empty list instead of failing, so an offline caller still gets its
			// callback.
			onQueryFriendsSuccess(string.Empty);
			return;
		}

		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("QueryGooglePlusFriends", GAME_OBJECT_NAME, "onQueryFriendsSuccess");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
		else
		{
			onQueryFriendsSuccess(string.Empty);
		}
	}
	
	/// <summary>
	/// Reads triples of id, name and image URL: "a,Ann,u1,b,Bob,u2" splits into 6 parts and gives 2
	/// users, while an empty string splits into one part and gives 0. Previous friend textures are
	/// destroyed before the array is replaced.
	/// </summary>
	private void onQueryFriendsSuccess(string data)
	{
		if(friendUsers != null)
		{
			for(int i=0; i<friendUsers.Length; i++)
			{
				Destroy(friendUsers[i].image);
			}
		}
		
		string[] splitData = data.Split(',');
		friendUsers = new User[splitData.Length/3];

		for(int i=0; i<friendUsers.Length; i++)
		{
			friendUsers[i] = new User();
			friendUsers[i].id = splitData[i*3];
			friendUsers[i].name = splitData[i*3 + 1];
			friendUsers[i].imgUrl = splitData[i*3 + 2];
		}
		
		// Releases queryFriendsPack and hands the new array to the listener.
		queryFriendsPack.callSuccess(friendUsers);
	}

	/// <summary>
	/// Starts one download per id that maps to a friend with a usable URL; an empty, null or "null"
	/// URL counts as already done.
	/// </summary>
	private void loadFriendImages(ListenPack pack, string[] ids)
	{
		if(ids == null || ids.Length <= 0)
		{
			pack.callSuccess();
			return;
		}
		
		imgsLoadFlag = new bool[ids.Length];
		imgsAllLoadCompleteFlag = false;
		bool emptyImageFlag = true;
		for(int i=0; i<ids.Length; i++)
		{
			int index = findFriendIndex(ids[i]);
			imgsLoadFlag[i] = false;
			if(index == -1)
			{
				continue;
			}
			string imgUrl = friendUsers[index].imgUrl;
			int indexSz = imgUrl.LastIndexOf("sz=");
			if(indexSz != -1)
			{
				imgUrl = imgUrl.Substring(0, indexSz + 3) + "128";	//預設會是200，我們縮為128以符合大部分的大小
			}
			if(DEV_DEBUG)
			{
				Debug.Log("friend " + friendUsers[index].name + " imgUrl = " + imgUrl);
			}

			if(imgUrl == null || imgUrl == string.Empty || imgUrl == "null")
			{
				imgsLoadFlag[i] = true;
				continue;
			}
			StartCoroutine(loadImageFromNet(imgUrl, 1, i, index, pack));
			emptyImageFlag = false;
		}
		// No download was started, so success is reported here; otherwise the last download to
		// finish in loadImageFromNet reports it.
		if(emptyImageFlag)
		{
			imgsAllLoadCompleteFlag = true;
			if(DEV_DEBUG)
			{
				Debug.Log("All friends have no image");
			}
			pack.callSuccess();
		}
	}

	/// <summary>
	/// Linear search in friendUsers, which a friend query must have filled first.
	/// </summary>
	private int findFriendIndex(string id)
	{
		for(int i=0; i<friendUsers.Length; i++)
		{
			if(id == friendUsers[i].id)
			{
				return i;
			}
		}
		
		//Search fails if the friendUsers has no passed ID.
		return -1;
	}
	
	private void queryPlatformGuests(string[] ids, bool isLoadImage)
	{
		// Saved for onQueryGuestsSuccess, which uses it to choose between loading images and
		// finishing.
		loadWithImageFlag = isLoadImage;

		if(!hasNetwork())
		{
			onQueryGuestsSuccess(string.Empty);
			return;
		}

		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass cls_Plugin = new AndroidJavaClass(ANDROID_PLUGIN);
			cls_Plugin.CallStatic("QueryGooglePlusGuests", ids, GAME_OBJECT_NAME, "onQueryGuestsSuccess");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
		else
		{
			onQueryGuestsSuccess(string.Empty);
		}
	}
	
	/// <summary>
	/// Same comma triples as the friend data. The new ids are collected so that only this query's
	/// guests have their images loaded.
	/// </summary>
	private void onQueryGuestsSuccess(string data)
	{
		if(guestUsers == null)
		{
			guestUsers = new List<User>();
		}
		
		string[] splitData = data.Split(',');
		string[] ids = new string[splitData.Length/3];
		
		for(int i=0; i<ids.Length; i++)
		{
			User guest = new User();
			guest.id = splitData[i*3];
			guest.name = splitData[i*3 + 1];
			guest.imgUrl = splitData[i*3 + 2];
			guestUsers.Add(guest);
			ids[i] = guest.id;
		}

		if(loadWithImageFlag)
		{
			loadGuestImages(queryGuestsPack, ids);
		}
		else
		{
			queryGuestsPack.callSuccess();
		}
	}
	
	/// <summary>
	/// Works like loadFriendImages but over guestUsers, using the same shared flags; an empty ids
	/// array reports success at once.
	/// </summary>
	private void loadGuestImages(ListenPack pack, string[] ids)
	{
		imgsLoadFlag = new bool[ids.Length];
		imgsAllLoadCompleteFlag = false;
		bool emptyImageFlag = true;
		for(int i=0; i<ids.Length; i++)
		{
			int index = findGuestIndex(ids[i]);
			imgsLoadFlag[i] = false;
			if(index == -1)
			{
				continue;
			}
			string imgUrl = guestUsers[index].imgUrl;
			int indexSz = imgUrl.LastIndexOf("sz=");
			if(indexSz != -1)
			{
				imgUrl = imgUrl.Substring(0, indexSz + 3) + "128";	//預設會是200，我們縮為128以符合大部分的大小
			}
			if(DEV_DEBUG)
			{
				Debug.Log("guest " + guestUsers[index].name + " imgUrl = " + imgUrl);
			}

			if(imgUrl == null || imgUrl == string.Empty || imgUrl == "null")
			{
				imgsLoadFlag[i] = true;
				continue;
			}

			StartCoroutine(loadImageFromNet(imgUrl, 2, i, index, pack));
			emptyImageFlag = false;
		}
		if(emptyImageFlag)
		{
			imgsAllLoadCompleteFlag = true;
			if(DEV_DEBUG)
			{
				Debug.Log("All guests have no image");
			}
			pack.callSuccess();
		}
	}

	/// <summary>
	/// Returns the first match, so when an id is repeated, the earliest entry receives the image.
	/// </summary>
	private int findGuestIndex(string id)
	{
		for(int i=0; i<guestUsers.Count; i++)
		{
			if(id == guestUsers[i].id)
			{
				return i;
			}
		}
		
		//Search fails if the guestUsers has no passed ID.
		return -1;
	}

	/// <summary>
	/// Reachability only says that some network is available, not that the server answers; the
	/// request timeout covers the rest.
	/// </summary>
	private bool hasNetwork()
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
		return DEV_HAS_NETWORK;
	}
	
	//--- Connect api
	
	private WWWForm createFormWithMD5(Hashtable table)
	{
		// Signs the request. Values, ordered by key with ArrayList.Sort, are joined with "|",
		// hashKey is appended, and the lowercase MD5 hex goes in the hash field: for b="2", a="1"
		// and hashKey "K", the digest input is "1|2K". Every value must be a string, because the
		// cast throws otherwise. A null value is sent as an empty field and adds nothing to the
		// digest input.
		WWWForm form = new WWWForm();
		
		ArrayList orderKeys = new ArrayList();
		ICollection keyCollector = table.Keys;
		foreach(string k in keyCollector)
		{
			if(DEV_DEBUG && !(table[k] is string))
			{
				Debug.Log("key = " + k + " value = " + table[k]);
			}
			string value = (string) table[k];
			form.AddField(k, value == null ? string.Empty : value);
			orderKeys.Add(k);
		}
		
		// Sorting makes the digest independent of the order in which the Hashtable enumerates its
		// keys.
		orderKeys.Sort();
		//KEY a-z 排序
		
		string mdKey = string.Empty;
		for(int i=0; i<orderKeys.Count; i++)
		{
			if(i == orderKeys.Count-1)
			{
				mdKey += table[(string) orderKeys[i]];
			}
			else
			{
				mdKey = mdKey + table[(string) orderKeys[i]] + "|";
			}
		}

		mdKey += hashKey;
		mdKey = to32MD5(mdKey);
		form.AddField(KEY_HASH, mdKey);
		
		if(DEV_DEBUG)
		{
			Hashtable hash = new Hashtable();
			for(int i=0; i<orderKeys.Count; i++)
			{
				string key = (string) orderKeys[i];
				hash[key] = (string) table[key];
			}
			hash[KEY_HASH] = mdKey;
			Debug.Log("HttpRequest url = " + serverUrl + " WWWForm = " + JSON.JsonEncode(hash));
		}
		return form;
	}

	//Encode the string as MD5 with 32 chars to get a uniform length string.
	private string to32MD5(string str)
	{
		// Hashes the UTF-8 bytes, and each of the 16 digest bytes becomes two lowercase hex
		// digits.
		MD5 md5Hasher = MD5.Create();
		string output = string.Empty;
		byte[] str_msg = md5Hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str));
		
		for(int i=0; i<str_msg.Length; i++)
		{
			output += str_msg[i].ToString("x2");
		}
		
		return output;
	}

	/// <summary>
	/// Hashes UTF-16LE bytes, so its result differs from to32MD5 for the same text: "A" is hashed
	/// as the bytes 41 00 here, but as 41 there.
	/// </summary>
	public string GetMd5Sum(string str)
	{
		// First we need to convert the string into bytes, which
		// means using a text encoder.
		System.Text.Encoder enc = System.Text.Encoding.Unicode.GetEncoder();
		
		// Create a buffer large enough to hold the string
		byte[] unicodeText = new byte[str.Length * 2];
		enc.GetBytes(str.ToCharArray(), 0, str.Length, unicodeText, 0, true);
		
		// Now that we have a byte array we can ask the CSP to hash it
		MD5 md5 = new MD5CryptoServiceProvider();
		byte[] result = md5.ComputeHash(unicodeText);
		
		// Build the final string by converting each byte
		// into hex and appending it to a StringBuilder
		StringBuilder sb = new StringBuilder();
		for (int i=0;i<result.Length;i++) 
		{
			sb.Append(result[i].ToString("x2"));
		}
		
		// And return it
		return sb.ToString();
	}

	
	/// <summary>
	/// Posts the form and waits without looking at the result, so failures go unreported.
	/// </summary>
	private IEnumerator sendHttpRequestWithoutResponse(WWWForm data)
	{
		WWW www = new WWW(serverUrl, data);
		yield return www;
	}


	/// <summary>
	/// Serves the public HttpRequestToServer with the caller's table and routes the reply through
	/// the ACTION_CUSTOM_REQUEST branch.
	/// </summary>
	private void httpRequestToServer(Hashtable table, GameObject listener, string callbackOnSuccess, string callbackOnFailed)
	{
		addBaseData(table);
		ListenPack pack = new ListenPack();
		pack.listener = listener;
		pack.callbackOnSuccess = callbackOnSuccess;
		pack.callbackOnFailed = callbackOnFailed;
		StartCoroutine(onHttpRequestReceive(createFormWithMD5(table), ACTION_CUSTOM_REQUEST, pack));
	}

	private void httpRequestToServer(WWWForm data, string state, ListenPack pack)
	{
		StartCoroutine(onHttpRequestReceive(data, state, pack));
	}
	
	/// <summary>
	/// Waits frame by frame until the request is done, reports an error, or stalls. duration grows
	/// by Time.deltaTime and resets whenever progress changes, so with WWW_TIME_OUT at 10, a
	/// request stuck at the same progress for 10 seconds of game time fails with
	/// ERROR_CODE_TIME_OUT.
	/// </summary>
	private IEnumerator onHttpRequestReceive(WWWForm data, string state, ListenPack pack)
	{
		WWW www = new WWW(serverUrl, data);
		float duration = 0;
		float progress = www.progress;
		while(!www.isDone && (WWW_TIME_OUT <= 0 || duration < WWW_TIME_OUT) && string.IsNullOrEmpty(www.error))
		{
			duration += Time.deltaTime;
			if(progress != www.progress)
			{
				duration = 0;
				progress = www.progress;
			}
			yield return 0;
		}

		if(DEV_EXTRA_LOADING > 0)
		{
			yield return new WaitForSeconds(DEV_EXTRA_LOADING);
		}

		errorCodeStamp = string.Empty;
		if(WWW_TIME_OUT > 0 && duration >= WWW_TIME_OUT)
		{
			if(DEV_DEBUG)
			{
				Debug.Log("WWW time out!! duration = " + duration + " Action = " + state);
			}
			pack.callFailed(ERROR_CODE_TIME_OUT);
		}
		else if(www.error != null && www.error != string.Empty)
		{
			if(DEV_DEBUG)
			{
				Debug.Log("WWW Error: " + www.error);
			}
			pack.callFailed(ERROR_CODE_ACCESS_FAILED);
		}
		else
		{
			parseRequestWithJson(www, www.text.Trim(), state, pack);
		}
	}
	
	/// <summary>
	/// Decodes the reply, handles errors common to every action, stores any uid and name the reply
	/// carries, then finishes the pack according to state. A reply that does not decode to a JSON
	/// object fails with ERROR_CODE_ACCESS_FAILED.
	/// </summary>
	private void parseRequestWithJson(WWW www, string jsonStr, string state, ListenPack pack)
	{
		if(DEV_DEBUG)
		{
			Debug.Log("Action = " + state + " WWW receive: " + jsonStr);
		}

		Hashtable root;
		try
		{
			root = (Hashtable) JSON.JsonDecode(jsonStr);
			if(root == null)
			{
				if(DEV_DEBUG)
				{
					Debug.Log("Json parse failed, root is null");
				}
				pack.callFailed(ERROR_CODE_ACCESS_FAILED);
				return;
			}
		}
		catch(System.Exception e)
		{
			if(DEV_DEBUG)
			{
				Debug.Log("Json parse error!! Exception: " + e);
			}
			pack.callFailed(ERROR_CODE_ACCESS_FAILED);
			return;
		}

		//通用錯誤
		//舊版本
		if((string) root[KEY_RESULT] == VALUE_FALSE)
		{
			// These three codes end any flow at once with a fixed error, before the per-state
			// handling runs.
			if((string) root[KEY_ERROR_CODE] == VALUE_ERR_COMMON_3)
			{
				errorCodeStamp = (string) root[KEY_ERROR_CODE];
				pack.callFailed(ERROR_CODE_OLDER_VERSION);
				return;
			}
			else if((string) root[KEY_ERROR_CODE] == VALUE_ERR_COMMON_4)
			{
				errorCodeStamp = (string) root[KEY_ERROR_CODE];
				pack.callFailed(ERROR_CODE_ACCOUNT_FAILED);
				return;
			}
			else if((string) root[KEY_ERROR_CODE] == VALUE_ERR_COMMON_5)
			{
				errorCodeStamp = (string) root[KEY_ERROR_CODE];
				pack.callFailed(ERROR_CODE_MAINTAINING);
				return;
			}
			else if(root.Contains(KEY_ERROR_CODE))
			{
				// Other codes are only recorded here; the state handling below decides the
				// outcome.
				errorCodeStamp = (string) root[KEY_ERROR_CODE];
			}
		}

		//version 1.4.0
		bool setUserInfo = false;
		// A changed uid clears uidSetFlag, so the next finished pack passes the new uid to the
		// plugin, and saveSystem persists it below.
		if(root.Contains(KEY_UID))
		{
			int originUid = uid;
			uid = toInt(root[KEY_UID]);	//ws返回可能存在的int或是string
			if(originUid != uid)
			{
				uidSetFlag = false;
			}
			setUserInfo = true;
		}
		if(root.Contains(KEY_USER_NAME))
		{
			userName = toString(root[KEY_USER_NAME]);
			setUserInfo = true;
		}
		if(setUserInfo)
		{
			saveSystem();
		}

		// Custom requests end here. Result true passes the WWW object straight to the success
		// method, any other result goes through callFailed, and with no listener nothing is
		// called.
		if(state == ACTION_CUSTOM_REQUEST)
		{
			if(pack.listener != null)
			{
				if((string) root[KEY_RESULT] == VALUE_TRUE)
				{
					pack.listener.SendMessage(pack.callbackOnSuccess, www, SendMessageOptions.RequireReceiver);
				}
				else
				{
					pack.callFailed(ERROR_CODE_IRREGULAR);
				}
			}
			return;
		}

		switch(state)
		{
		case ACTION_CHECK_VERSION:
			// Any reply other than the outdated-version code continues into binding, even a false
			// result with some other err_code.
			if((string) root[KEY_RESULT] == VALUE_TRUE || (string) root[KEY_ERROR_CODE] != VALUE_ERR_COMMON_3)
			{
				onReceiveNewestVersion();
			}
			else
			{
				errorCodeStamp = (string) root[KEY_ERROR_CODE];
				if(DEV_DEBUG)
				{
					Debug.Log("ACTION_CHECK_VERSION error!! THIS should not be happened!! error code = " + errorCodeStamp);
				}
				pack.callFailed(ERROR_CODE_IRREGULAR);
			}
			break;

		case ACTION_REGISTER:
			if((string) root[KEY_RESULT] == VALUE_TRUE)
			{
				// The new token is saved before success is reported, so any later
				// connectRegisterToken ends at once.
				gameFile.gameToken = (string) root[KEY_TOKEN];
				saveFile();
				pack.callSuccess();
			}
			else
			{
				errorCodeStamp = (string) root[KEY_ERROR_CODE];
				if(DEV_DEBUG)
				{
					Debug.Log("ACTION_REGISTER error!! THIS should not be happened!! error code = " + errorCodeStamp);
				}
				pack.callFailed(ERROR_CODE_IRREGULAR);
			}
			break;

		case ACTION_EXIST:
			if((string) root[KEY_RESULT] == VALUE_TRUE)
			{
				// The platform ID is adopted here. If an account exists its data is downloaded;
				// otherwise the ID is bound to this device's token.
				gameFile.gameID = receivedGameID;
				if((string) root[KEY_HAS_ACCOUNT] == VALUE_TRUE)
				{
					connectLoadServerData(pack);
				}
				else
				{
					connectBindTokenAndID(pack);
				}
			}
			else
			{
				// A false result drops the platform binding and falls back to token registration.
				logoutPlatformAndClearID(pack);
			}
			break;

		case ACTION_BIND:
			if((string) root[KEY_RESULT] == VALUE_TRUE)
			{
				gameFile.gameID = receivedGameID;
				connectRegisterToken(pack);
			}
			else if((string) root[KEY_ERROR_CODE] == VALUE_ERR_USER_BIND_3)
			{
				// Treats the ID as already bound and loads that account's server data instead of
				// failing.
				gameFile.gameID = receivedGameID;
				connectLoadServerData(pack);
			}
			else
			{
				logoutPlatformAndClearID(pack);
			}
			break;

		case ACTION_DATA_DOWNLOAD:
			if((string) root[KEY_RESULT] == VALUE_TRUE)
			{
				// The server record replaces the local one, token included. If that record's ID
				// differs from the platform ID just received, the binding is dropped and only a
				// token is registered.
				jsonToGameFile((string) root[KEY_DATA]);
				gameFile.gameToken = (string) root[KEY_TOKEN];
				if(gameFile.gameID != string.Empty && gameFile.gameID != receivedGameID)
				{
					logoutPlatformAndClearID(pack);
				}
				else
				{
					gameFile.gameID = receivedGameID;
					saveFile();
					connectRegisterToken(pack);
				}
			}
			else
			{
				logoutPlatformAndClearID(pack);
			}
			break;

		case ACTION_DATA_UPLOAD_2:
			if((string) root[KEY_RESULT] == VALUE_TRUE)
			{
				pack.callSuccess();
			}
			else
			{
				pack.callFailed(ERROR_CODE_UPLOAD_FAILED);
			}
			break;

		case ACTION_CONTENT:
			if((string) root[KEY_RESULT] == VALUE_TRUE)
			{
				// The bundle list arrives as a JSON string inside data. forceDownloadAll stays
				// true only if every server entry matches the saved entry at the same index by
				// version: 2 saved entries against 3 from the server stops at index 2, so the
				// callback gets true, while an empty server list gives false.
				assetBundleListStamp = (ArrayList) JSON.JsonDecode((string) root[KEY_DATA]);
				bool forceDownloadAll = true;
				int count = assetBundleListStamp.Count;
				for(int i=0; i<count; i++)
				{
					if(i < assetBundleList.Count)
					{
						if( ((Hashtable)assetBundleListStamp[i]).Contains(KEY_CONTENT_VERSION) &&
						   ((Hashtable)assetBundleList[i]).Contains(KEY_CONTENT_VERSION) &&
						    ((Hashtable)assetBundleListStamp[i])[KEY_CONTENT_VERSION].Equals(((Hashtable)assetBundleList[i])[KEY_CONTENT_VERSION]))
						{
							continue;
						}
					}
					forceDownloadAll = false;
					break;
				}

				pack.callSuccess(!forceDownloadAll);
			}
			else
			{
				errorCodeStamp = (string) root[KEY_ERROR_CODE];
				if(DEV_DEBUG)
				{
					Debug.Log("ACTION_CONTENT error!! THIS should not be happened!! error code = " + errorCodeStamp);
				}
				pack.callFailed(ERROR_CODE_IRREGULAR);
			}
			break;
			
		case ACTION_RANKING:
			if((string) root[KEY_RESULT] == VALUE_TRUE)
			{
				// data is a JSON string. Each category present fills its Rank, while an absent one
				// gets an empty Rank whose order array is null. rank must decode as an int and
				// each value must be integer text.
				Hashtable data = (Hashtable) JSON.JsonDecode((string) root[KEY_DATA]);
				
				//Score
				ranking = new Ranking();
				ranking.score = new Ranking.Rank();
				if(data.Contains(KEY_SCORE))
				{
					Hashtable score = (Hashtable) data[KEY_SCORE];
					ArrayList scores = (score.Contains(KEY_LIST) ? (ArrayList) score[KEY_LIST] : null);
					ranking.score.rank = (int) score[KEY_RANK];
					ranking.score.order = new Ranking.Order[scores == null ? 0 : scores.Count];
					for(int i=0; i<ranking.score.order.Length; i++)
					{
						Hashtable singleData = (Hashtable) scores[i];
						ranking.score.order[i] = new Ranking.Order();
						ranking.score.order[i].name = (string) singleData[KEY_NAME];
						ranking.score.order[i].value = int.Parse((string) singleData[KEY_SCORE]);
						ranking.score.order[i].gameID = (string) singleData[KEY_GOOGLE_ID];
					}
				}
				
				//Diamond
				if(data.Contains(KEY_DIAMOND))
				{
					Hashtable diamond = (Hashtable) data[KEY_DIAMOND];
					ArrayList diamonds = (diamond.Contains(KEY_LIST) ? (ArrayList) diamond[KEY_LIST] : null);
					ranking.diamond.rank = (int) diamond[KEY_RANK];
					ranking.diamond.order = new Ranking.Order[diamonds == null ? 0 : diamonds.Count];
					for(int i=0; i<ranking.diamond.order.Length; i++)
					{
						Hashtable singleData = (Hashtable) diamonds[i];
						ranking.diamond.order[i] = new Ranking.Order();
						ranking.diamond.order[i].name = (string) singleData[KEY_NAME];
						ranking.diamond.order[i].value = int.Parse((string) singleData[KEY_DIAMOND]);
						ranking.diamond.order[i].gameID = (string) singleData[KEY_GOOGLE_ID];
					}
				}
				else
				{
					ranking.diamond = new Ranking.Rank();
				}
				
				//Coin
				if(data.Contains(KEY_COIN))
				{
					Hashtable coin = (Hashtable) data[KEY_COIN];
					ArrayList coins = (coin.Contains(KEY_LIST) ? (ArrayList) coin[KEY_LIST] : null);
					ranking.coin.rank = (int) coin[KEY_RANK];
					ranking.coin.order = new Ranking.Order[coins == null ? 0 : coins.Count];
					for(int i=0; i<ranking.coin.order.Length; i++)
					{
						Hashtable singleData = (Hashtable) coins[i];
						ranking.coin.order[i] = new Ranking.Order();
						ranking.coin.order[i].name = (string) singleData[KEY_NAME];
						ranking.coin.order[i].value = int.Parse((string) singleData[KEY_COIN]);
						ranking.coin.order[i].gameID = (string) singleData[KEY_GOOGLE_ID];
					}
				}
				else
				{
					ranking.coin = new Ranking.Rank();
				}
				
				//Level
				if(data.Contains(KEY_LEVEL))
				{
					Hashtable level = (Hashtable) data[KEY_LEVEL];
					ArrayList levels = (level.Contains(KEY_LIST) ? (ArrayList) level[KEY_LIST] : null);
					ranking.level.rank = (int) level[KEY_RANK];
					ranking.level.order = new Ranking.Order[levels == null ? 0 : levels.Count];
					for(int i=0; i<ranking.level.order.Length; i++)
					{
						Hashtable singleData = (Hashtable) levels[i];
						ranking.level.order[i] = new Ranking.Order();
						ranking.level.order[i].name = (string) singleData[KEY_NAME];
						ranking.level.order[i].value = int.Parse((string) singleData[KEY_LEVEL]);
						ranking.level.order[i].gameID = (string) singleData[KEY_GOOGLE_ID];
					}
				}
				else
				{
					ranking.level = new Ranking.Rank();
				}

				pack.callSuccess(ranking);
			}
			else
			{
				errorCodeStamp = (string) root[KEY_ERROR_CODE];
				if(DEV_DEBUG)
				{
					Debug.Log("ACTION_RANKING error!! THIS should not be happened!! error code = " + errorCodeStamp);
				}
				pack.callFailed(ERROR_CODE_IRREGULAR);
			}
			break;

		case ACTION_INFO_DOWNLOAD:
			if((string) root[KEY_RESULT] == VALUE_TRUE)
			{
				pack.callSuccess((string) root[KEY_DATA]);
			}
			else
			{
				errorCodeStamp = (string) root[KEY_ERROR_CODE];
				if(DEV_DEBUG)
				{
					Debug.Log("ACTION_INFO_DOWNLOAD error!! THIS should not be happened!! error code = " + errorCodeStamp);
				}
				pack.callFailed(ERROR_CODE_IRREGULAR);
			}
			break;
		
		case ACTION_MISSION_WALL_LIST:
			if((string) root[KEY_RESULT] == VALUE_TRUE)
			{
				// wall holds a JSON array as a string; missions is replaced even when the array is
				// empty.
				ArrayList array = (ArrayList) JSON.JsonDecode((string) root[KEY_WALL]);
				missions = new Mission[array.Count];
				for(int i=0; i<missions.Length; i++)
				{
					Hashtable table = (Hashtable) array[i];
					missions[i] = new Mission();
					missions[i].id = (string) table[KEY_WALL_ID];
					missions[i].name = (string) table[KEY_NAME];
					missions[i].description = (string) table[KEY_WALL_DESCRIPTION];
					missions[i].iconUrl = (string) table[KEY_WALL_URL];
					missions[i].downloadID = (string) table[KEY_WALL_DOWNLOAD_ID];
					missions[i].prize = (int) table[KEY_WALL_PRIZE];
				}
				pack.callSuccess(missions);
			}
			else if((string) root[KEY_ERROR_CODE] == VALUE_ERR_MISSION_WALL_1)
			{
				errorCodeStamp = (string) root[KEY_ERROR_CODE];
				// offerwall_list_1 maps to ERROR_CODE_NOT_SUPPORT; any other code maps to
				// ERROR_CODE_IRREGULAR below.
				pack.callFailed(ERROR_CODE_NOT_SUPPORT);
			}
			else
			{
				errorCodeStamp = (string) root[KEY_ERROR_CODE];
				if(DEV_DEBUG)
				{
					Debug.Log("ACTION_MISSION_WALL_LIST error!! THIS should not be happened!! error code = " + errorCodeStamp);
				}
				pack.callFailed(ERROR_CODE_IRREGULAR);
			}
			break;
			
		case ACTION_MISSION_WALL_REDEEM:
			if((string) root[KEY_RESULT] == VALUE_TRUE)
			{
				//WWW中已有Server給予獎勵的資訊，底下直接回傳獎勵
				pack.callSuccess((int) root[KEY_WALL_PRIZE]);
			}
			else
			{
				errorCodeStamp = (string) root[KEY_ERROR_CODE];
				if(DEV_DEBUG)
				{
					Debug.Log("ACTION_MISSION_WALL_REDEEM error!! THIS should not be happened!! error code = " + errorCodeStamp);
				}
				pack.callFailed(ERROR_CODE_IRREGULAR);
			}
			break;

		case ACTION_SET_USER_NAME:
			if((string) root[KEY_RESULT] == VALUE_TRUE)
			{
				// The pending name becomes current only now, overriding any name field read from
				// the same reply above.
				userName = userNameUploadStamp;
				saveSystem();
				pack.callSuccess();
			}
			else
			{
				errorCodeStamp = (string) root[KEY_ERROR_CODE];
				// user_set_name_1 maps to the format error and user_set_name_2 to the
				// duplicate-name error; anything else is irregular.
				if(errorCodeStamp == VALUE_ERR_SET_USER_NAME_1)
				{
					pack.callFailed(ERROR_CODE_USER_NAME_FORMAT);
				}
				else if(errorCodeStamp == VALUE_ERR_SET_USER_NAME_2)
				{
					pack.callFailed(ERROR_CODE_USER_NAME_DUPLICATE);
				}
				else
				{
					if(DEV_DEBUG)
					{
						Debug.Log("ACTION_SET_USER_NAME error!! THIS should not be happened!! error code = " + errorCodeStamp);
					}
					pack.callFailed(ERROR_CODE_IRREGULAR);
				}
			}
			break;
			
		case ACTION_PURCHASE_COMPLETE:
			if((string) root[KEY_RESULT] == VALUE_TRUE)
			{
				pack.callSuccess();
			}
			else
			{
				errorCodeStamp = (string) root[KEY_ERROR_CODE];
				pack.callFailed(ERROR_CODE_IRREGULAR);
			}
			break;
			
		// An unknown state ends without calling the pack, so its slot stays held; a new state
		// needs its own case.
		default:
			break;
		}
	}
	

	//--- tool and minor method

	private void logoutPlatformAndClearID(ListenPack pack)
	{
		// Used by the failed bind paths in parseRequestWithJson. It signs out, clears and saves
		// the ID, then lets connectRegisterToken end the flow, which succeeds at once when a token
		// is already saved.
		logoutPlatform();
		gameFile.gameID = string.Empty;
		saveFile();
		connectRegisterToken(pack);
	}

	/// <summary>
	/// Accepts null, integer text, int or float. A float is truncated toward zero, so 3.9f gives 3,
	/// and text that is not an integer throws from int.Parse.
	/// </summary>
	private int toInt(object value)
	{
		if(value == null)
		{
			return 0;
		}
		else if(value is string)
		{
			return int.Parse((string) value);
		}
		else if(value is int)
		{
			return (int) value;
		}
		else if(value is float)
		{
			return (int) (float) value;
		}
		else
		{
			Debug.Log("value is not a correct int type = " + value);
			return 0;
		}
	}
	
	/// <summary>
	/// Same rules as toInt, and also accepts a boxed long.
	/// </summary>
	private long toLong(object value)
	{
		if(value == null)
		{
			return 0;
		}
		else if(value is string)
		{
			return long.Parse((string) value);
		}
		else if(value is int)
		{
			return (int) value;
		}
		else if(value is long)
		{
			return (long) value;
		}
		else if(value is float)
		{
			return (long) (float) value;
		}
		else
		{
			Debug.Log("value is not a correct long type = " + value);
			return 0;
		}
	}
	
	/// <summary>
	/// Accepts null, numeric text parsed with the current culture, int or float; any other type
	/// gives 0.
	/// </summary>
	private float toFloat(object value)
	{
		if(value == null)
		{
			return 0;
		}
		else if(value is string)
		{
			return float.Parse((string) value);
		}
		else if(value is int)
		{
			return (int) value;
		}
		else if(value is float)
		{
			return (float) value;
		}
		else
		{
			Debug.Log("value is not a correct float type = " + value);
			return 0;
		}
	}
	
	/// <summary>
	/// Only a bool true or the exact text "true" gives true; "True" gives false.
	/// </summary>
	private bool toBool(object value)
	{
		if(value == null)
		{
			return false;
		}
		else if(value is bool)
		{
			return (bool) value;
		}
		else if(value is string)
		{
			return ((string) value == VALUE_TRUE ? true : false);
		}
		else
		{
			Debug.Log("value is not a correct bool type = " + value);
			return false;
		}
	}

	/// <summary>
	/// int and float are formatted with ToString; any other non-null type is logged and gives an
	/// empty string.
	/// </summary>
	private string toString(object value)
	{
		if(value == null)
		{
			return string.Empty;
		}
		else if(value is string)
		{
			return (string) value;
		}
		else if(value is int)
		{
			return value.ToString();
		}
		else if(value is float)
		{
			return value.ToString();
		}
		else
		{
			Debug.Log("value is not a correct string type = " + value);
			return string.Empty;
		}
	}

	//--- assetbundle method

	private void loadAllAssetBundlesToDisk()
	{
		// Resets the counters shared with Update and works through assetBundleListStamp one bundle
		// per coroutine; an empty list succeeds at once.
		assetBundleLoadIndex = 0;
		assetBundleLoadCount = 0;
		assetBundleTotal = Instance().assetBundleListStamp.Count;
		if(assetBundleTotal == 0)
		{
			assetBundlePack.callSuccess();
			return;
		}
		StartCoroutine(loadAssetBundlesFromNet());
	}
	
	/// <summary>
	/// Downloads the bundle at assetBundleLoadIndex unless that URL and version are already cached.
	/// A failed download is retried by restarting this coroutine: the first three failures set
	/// assetBundleLoadCount to 1, 2 and 3 and each retries, so the fourth failure ends the pass
	/// with ERROR_CODE_ACCESS_FAILED.
	/// </summary>
	private IEnumerator loadAssetBundlesFromNet()
	{
		Hashtable resStamp = (Hashtable) assetBundleListStamp[assetBundleLoadIndex];
		
		string url = (string) resStamp[KEY_CONTENT_URL];
		string version = (string) resStamp[KEY_CONTENT_VERSION];
		// The version text must be an integer for int.Parse.
		bool hasCache = Caching.IsVersionCached(url, int.Parse(version));
		if(!hasCache)
		{
			assetBundleDownload = WWW.LoadFromCacheOrDownload(url, int.Parse(version));
			yield return assetBundleDownload;
		}
		
		if(!hasCache && assetBundleDownload.assetBundle == null)
		{
			string downloadError = assetBundleDownload.error;
			assetBundleDownload = null;

			assetBundleLoadCount ++;
			if(assetBundleLoadCount <= 3)
			{
				StartCoroutine(loadAssetBundlesFromNet());
			}
			else
			{
				if(DEV_DEBUG)
				{
					Debug.Log("WWW assetBundleDownload Error: " + downloadError);
				}
				assetBundlePack.callFailed(ERROR_CODE_ACCESS_FAILED);
			}
		}
		else
		{
			// The saved record at the same index is overwritten, or a new one is appended past the
			// end, so the saved list follows the server list's order.
			Hashtable resRec;
			if(assetBundleLoadIndex < assetBundleList.Count)
			{
				resRec = (Hashtable) assetBundleList[assetBundleLoadIndex];
			}
			else
			{
				resRec = new Hashtable();
				assetBundleList.Add(resRec);
			}
			
			resRec[KEY_CONTENT_KEY] = resStamp[KEY_CONTENT_KEY];
			resRec[KEY_CONTENT_URL] = resStamp[KEY_CONTENT_URL];
			resRec[KEY_CONTENT_VERSION] = resStamp[KEY_CONTENT_VERSION];

			// The bundle is unloaded right away: this pass only fills the cache, and
			// loadAssetBundlesFromDisk loads from that cache later.
			if(assetBundleDownload != null)
			{
				assetBundleDownload.assetBundle.Unload(false);
				assetBundleDownload = null;
			}
			
			// The retry count restarts for each bundle.
			assetBundleLoadIndex ++;
			assetBundleLoadCount = 0;
			if(assetBundleLoadIndex < assetBundleTotal)
			{
				StartCoroutine(loadAssetBundlesFromNet());
			}
			else
			{
				// The list and the has-resource flag reach PlayerPrefs only after every bundle has
				// succeeded, so an interrupted pass leaves the earlier list in PlayerPrefs.
				assetBundlePack.callUpdate(1);
				PlayerPrefs.SetString(PLAYER_PREF_ASSETBUNDLE, JSON.JsonEncode(assetBundleList));
				PlayerPrefs.SetInt(PLAYER_PREF_HAS_RESOURCE, 1);
				assetBundlePack.callSuccess();
			}
		}
	}
	
	
	/// <summary>
	/// Loads the requested keys one per coroutine, looking up each key in the saved list.
	/// </summary>
	private void loadAssetBundlesToMemory(string[] keys)
	{
		assetBundleLoadIndex = 0;
		assetBundleLoadCount = 0;
		assetBundleTotal = Instance().assetBundleList.Count;
		StartCoroutine(loadAssetBundlesFromDisk(keys));
	}
	
	/// <summary>
	/// For keys[assetBundleLoadIndex], the first saved record with that key is loaded through the
	/// cache at its recorded version. A key with no record, or a load that yields no bundle, leaves
	/// that key absent from assetBundleTable.
	/// </summary>
	private IEnumerator loadAssetBundlesFromDisk(string[] keys)
	{
		for(int i=0; i<assetBundleTotal; i++)
		{
			Hashtable res = (Hashtable) assetBundleList[i];
			if(keys[assetBundleLoadIndex] == (string) res[KEY_CONTENT_KEY])
			{
				assetBundleDownload = WWW.LoadFromCacheOrDownload((string) res[KEY_CONTENT_URL], int.Parse((string) res[KEY_CONTENT_VERSION]));
				yield return assetBundleDownload;
				
				if(assetBundleDownload.assetBundle != null)
				{
					assetBundleTable.Add(keys[assetBundleLoadIndex], assetBundleDownload.assetBundle);
				}
				assetBundleDownload = null;
				break;
			}
		}
		
		// Moves on to the next key; the end callback fires after the last key, whether or not each
		// one loaded.
		assetBundleLoadIndex ++;
		if(assetBundleLoadIndex < keys.Length)
		{
			StartCoroutine(loadAssetBundlesFromDisk(keys));
		}
		else
		{
			assetBundlePack.callUpdate(1);
			assetBundlePack.callSuccess();
		}
	}
	
	//--- imageloader

	private IEnumerator loadImageFromNet(string imgUrl, int excute, int flagIndex=-1, int userIndex=-1, ListenPack pack=null)
	{
		// excute picks the target: 0 sets the current user's avatar, 1 a friend's image and 2 a
		// guest's image at userIndex, marking flagIndex done. The indices are captured when the
		// download starts, so the user list must not be replaced or reordered before it finishes.
		WWW www = new WWW(imgUrl);
		yield return www;
		switch(excute)
		{
		case 0:
			if(www.texture != null)
			{
				currentUser.image = www.texture;
			}
			break;
		case 1:
			friendUsers[userIndex].image = www.texture;
			imgsLoadFlag[flagIndex] = true;
			if(DEV_DEBUG)
			{
				Debug.Log("friend image load complete, name = " + friendUsers[userIndex].name);
			}
			bool isLoadComplete = true;
			for(int i=0; i<imgsLoadFlag.Length; i++)
			{
				if(!imgsLoadFlag[i])
				{
					isLoadComplete = false;
					break;
				}
			}
			// Success fires once per batch, when every flag is set; imgsAllLoadCompleteFlag stops
			// a later check from firing it again.
			if(isLoadComplete && !imgsAllLoadCompleteFlag)
			{
				imgsAllLoadCompleteFlag = true;
				if(DEV_DEBUG)
				{
					Debug.Log("All friend image load complete");
				}
				pack.callSuccess();
			}
			break;
		case 2:
			guestUsers[userIndex].image = www.texture;
			imgsLoadFlag[flagIndex] = true;
			if(DEV_DEBUG)
			{
				Debug.Log("guest image load complete, name = " + guestUsers[userIndex].name);
			}
			isLoadComplete = true;
			for(int i=0; i<imgsLoadFlag.Length; i++)
			{
				if(!imgsLoadFlag[i])
				{
					isLoadComplete = false;
					break;
				}
			}
			if(isLoadComplete && !imgsAllLoadCompleteFlag)
			{
				imgsAllLoadCompleteFlag = true;
				if(DEV_DEBUG)
				{
					Debug.Log("All guest image load complete");
				}
				pack.callSuccess();
			}
			break;
		default:
			break;
		}
	}
}
