/*
 * Runs the game's startup and account flows against the static ZendeNex API. Each static Activate
 * method stores the caller's behavior on the scene singleton and starts one flow. The flow then
 * moves through the private handlers: checkVersion can lead to login, downloadAssetBundle can lead
 * to a download prompt, and any failure goes to onErrorCodeHandle, which raises a popup. Most
 * flows take input away from the game and show the connecting animation while waiting, then give
 * both back in their final handler. Popup handlers take the pressed button's index, where 0 is the
 * first button.
 */
using UnityEngine;

/// <summary>
/// Scene singleton that drives the version check, asset bundle download, login and logout flows.
/// Results come back by method name through ZendeNex callbacks and popup listeners, so renaming
/// any private callback breaks that flow silently.
/// </summary>
public class ZendeNexTemplate : MonoBehaviour
{
	/// <summary>
	/// Implemented by the game to receive progress and results. popupMessage must later invoke
	/// callback on listener with the chosen button index, because every popup handler here takes an
	/// int selection.
	/// </summary>
	public interface IZendeNexBehavior
	{
		void setGameHasControl(bool hasControl);
		void setConnectingAnimation(bool isActive);
		void popupMessage(string message, string[] buttons, GameObject listener, string callback);
		void onSynchroDataWithServer(string serverData);
		void onCheckVersionEnd();
		void onAssetBundleDownloading(float progress);
		void onAssetBundleDownloadEnd();
		void customizeMissionWall(ZendeNexMissionWall missionWall);
		void gainMissionReward(int prize);
		void buyDiamond(GameObject listener, string onBuySuccess, string onBuyFailed);
		void onMissionWallEnd();
	}
	
	/// <summary>
	/// Set by the first Awake and null until then, so every Activate call depends on that Awake
	/// having run.
	/// </summary>
	private static ZendeNexTemplate template = null;
	
	/// <summary>
	/// Read as a full server URL when useFullUrl is true, otherwise as an app key. An empty value
	/// only logs an error; initialization still runs.
	/// </summary>
	public string serverUrlOrAppKey = "YOUR_APP_KEY";
	public bool useFullUrl = false;
	public string projectHashKey = "YOUR_PROJECT_HASH_KEY";
	
	/// <summary>
	/// The dev* fields are copied into ZendeNex's static DEV_ settings once, in Awake, so changing
	/// them later has no effect.
	/// </summary>
	public bool devHasNetwork = true;
	public string devVersion = "1.0.0";
	public string devGameID = ZendeNex.DEV_GAME_ID;
	public string devGameName = ZendeNex.DEV_USER_NAME;
	public bool devInstalledApp = false;
	
	/// <summary>
	/// Key of the message table in ZendeNexXMLLoader. getMessage reads rows by the TABLE_ constants
	/// below and the KEY_ZH_TW column, so that table must be loaded before any popup text is built.
	/// </summary>
	public const string TABLE_KEY = "ZendeNexMessage";
	
	public const string TABLE_ERROR_NO_NETWORK = "ERROR_NO_NETWORK";
	public const string TABLE_ERROR_TIME_OUT = "ERROR_TIME_OUT";
	public const string TABLE_ERROR_OLD_VERSION = "ERROR_OLD_VERSION";
	public const string TABLE_ERROR_ACCOUNT = "ERROR_ACCOUNT";
	public const string TABLE_ERROR_CONNECTING = "ERROR_CONNECTING";
	public const string TABLE_ERROR_IRREGULAR = "ERROR_IRREGULAR";
	public const string TABLE_ERROR_ID = "ERROR_ID";
	
	public const string TABLE_INFO_LOGOUT = "INFO_LOGOUT";
	public const string TABLE_INFO_UPLOAD_FAILED = "INFO_UPLOAD_FAILED";
	public const string TABLE_INFO_DOWNLOAD = "INFO_DOWNLOAD";
	public const string TABLE_INFO_DOWNLOAD_UPDATE = "INFO_DOWNLOAD_UPDATE";
	
	public const string TABLE_BUTTON_CONFIRM = "BUTTON_CONFIRM";
	public const string TABLE_BUTTON_YES = "BUTTON_YES";
	public const string TABLE_BUTTON_NO = "BUTTON_NO";
	public const string TABLE_BUTTON_RETRY = "BUTTON_RETRY";
	public const string TABLE_BUTTON_CLOSE = "BUTTON_CLOSE";
	
	public const string TABLE_MISSION_GET_REQARD = "MISSION_GET_REQARD";
	public const string TABLE_MISSION_BUY_DIAMOND = "MISSION_BUY_DIAMOND";
	public const string TABLE_MISSION_BUY_DIAMOND_FAILED = "MISSION_BUY_DIAMOND_FAILED";
	
	public const string KEY_INDEX = "index";
	public const string KEY_ZH_TW = "zh_tw";
	
	/// <summary>
	/// Created lazily from the Resources prefab "MissionWall" by openMissionWall or onRateReward,
	/// then reused by both.
	/// </summary>
	private ZendeNexMissionWall missionWall;
	/// <summary>
	/// Overwritten by every Activate call, so callbacks from a running flow report to whichever
	/// behavior was set most recently.
	/// </summary>
	private ZendeNexTemplate.IZendeNexBehavior gameBehavior;

	/// <summary>
	/// Both statements go through Instance(), so the singleton must exist before this is called.
	/// </summary>
	public static void ActivateCheckVersion(ZendeNexTemplate.IZendeNexBehavior behavior)
	{
		Instance().gameBehavior = behavior;
		Instance().checkVersion();
	}
	
	public static void ActivateDownloadAssetBundle(ZendeNexTemplate.IZendeNexBehavior behavior)
	{
		Instance().gameBehavior = behavior;
		Instance().downloadAssetBundle();
	}
	
	public static void ActivateMissionWall(ZendeNexTemplate.IZendeNexBehavior behavior)
	{
		Instance().gameBehavior = behavior;
		Instance().openMissionWall();
	}
	
	public static void ActivateRating(ZendeNexTemplate.IZendeNexBehavior behavior)
	{
		Instance().gameBehavior = behavior;
		Instance().openRating();
	}
	
	/// <summary>
	/// Only logs when nothing is registered, and only with DEV_DEBUG on; the caller still receives
	/// null.
	/// </summary>
	private static ZendeNexTemplate Instance()
	{
		if(template == null)
		{
			if(ZendeNex.DEV_DEBUG)
			{
				Debug.Log("you must put ZendeNexTemplate in your scene and wait util Awake()");
			}
		}
		return template;
	}
	
	/// <summary>
	/// Only the first instance registers, survives scene loads and initializes ZendeNex. Later
	/// copies, such as one in a reloaded scene, destroy themselves, so initialization runs once.
	/// </summary>
	void Awake()
	{
		if(template == null)
		{
			template = this;
			GameObject.DontDestroyOnLoad(template.gameObject);

			if(serverUrlOrAppKey == string.Empty)
			{
				Debug.LogError("You need input server url or app key.");	
			}
			
			if(projectHashKey == string.Empty)
			{
				Debug.LogError("You need input project hash key, please get it with project administrator.");	
			}
			
			// :: dev
			ZendeNex.DEV_HAS_NETWORK = devHasNetwork;
			// The dev values are copied before either Initialize call below.
			ZendeNex.DEV_APP_VERSION = devVersion;
			ZendeNex.DEV_GAME_ID = devGameID;
			ZendeNex.DEV_USER_NAME = devGameName;
			ZendeNex.DEV_INSTALLED_APP = devInstalledApp;
			
			// 看是要用 serverURL or appKey
			if(useFullUrl)
			{
				ZendeNex.InitializeWithUrl(serverUrlOrAppKey, projectHashKey);	
			}
			else
			{
				ZendeNex.InitializeWithAppKey(serverUrlOrAppKey, projectHashKey);	
			}
		}
		// :: 避免沒用才砍掉
		else
		{
			GameObject.Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// The reply arrives in onCheckVersionSuccess or onCheckVersionFailed.
	/// </summary>
	private void checkVersion()
	{
		if(gameBehavior != null)
		{
			gameBehavior.setGameHasControl(false);
			gameBehavior.setConnectingAnimation(true);
		}
			
		ZendeNex.CheckVersion(gameObject, "onCheckVersionSuccess", "onCheckVersionFailed");
	}
	
	/// <summary>
	/// First asks whether bundles need downloading. The answer goes to
	/// onAssetBundleVersionCheckSuccess or onAssetBundleVersionCheckFailed.
	/// </summary>
	private void downloadAssetBundle()
	{
		if(gameBehavior != null)
		{
			gameBehavior.setGameHasControl(false);
			gameBehavior.setConnectingAnimation(true);	
		}
		ZendeNex.CheckAssetBundleNeedDownloadOrUpdate (gameObject, "onAssetBundleVersionCheckSuccess", "onAssetBundleVersionCheckFailed");
	}
	
	/// <summary>
	/// Control is not taken away here because the only caller, onCheckVersionSuccess, runs while
	/// checkVersion has already disabled it. The result goes to onLoginAndBindSuccess or
	/// onLoginAndBindFailed.
	/// </summary>
	private void login()
	{
		if(gameBehavior != null)
		{
			gameBehavior.setConnectingAnimation(true);	
		}
		
		ZendeNex.LoginAndBindID(gameObject, "onLoginAndBindSuccess", "onLoginAndBindFailed");	
	}
	
	/// <summary>
	/// Asks for confirmation before anything is uploaded. The answer goes to onLogoutDoubleCheck.
	/// Without a behavior, nothing happens.
	/// </summary>
	private void logout()
	{
		if(gameBehavior != null)
		{
			gameBehavior.setGameHasControl(false);
			
			string message = getMessage(TABLE_INFO_LOGOUT);
			
			string[] buttons = new string[]{getMessage(TABLE_BUTTON_YES), getMessage(TABLE_BUTTON_NO)};
			
			string callback = "onLogoutDoubleCheck";
			
			gameBehavior.popupMessage(message, buttons, gameObject, callback);
		}
	}
	
	/// <summary>
	/// Creates the wall on first use and calls init before open. The game's customizeMissionWall
	/// then runs, so its changes are in place before open is called.
	/// </summary>
	private void openMissionWall()
	{
		if(gameBehavior != null)
		{
			gameBehavior.setGameHasControl(false);
		}
		
		// :: 檢查是否已經準備好 MissionWall
		if(missionWall == null)
		{
			// :: 生成 MissionWall 來做計畫
			GameObject missionObject = Instantiate (Resources.Load("MissionWall")) as GameObject;
			// :: 設定本機位置
			missionObject.transform.localPosition = Vector3.zero;
			missionObject.transform.localScale = Vector3.one;
			// :: 取得 Script
			missionWall = missionObject.GetComponent<ZendeNexMissionWall>();
			// :: 一定要先叫 Init 因為 UI 相關可能需要 start 的孩子還沒準備好
			// :: 直接叫 Open 伺服器會送不出去
			missionWall.init();
		}
		
		if(gameBehavior != null)
		{
			gameBehavior.customizeMissionWall(missionWall);
		}
		
		// open receives gameBehavior even when it is null.
		missionWall.open(gameBehavior);
	}
	
	/// <summary>
	/// The reward does not depend on anything returned from the rating page. onRateReward simply
	/// runs two seconds after the URL is opened.
	/// </summary>
	private void openRating()
	{
		// :: 開啟 Raing 網頁
		Application.OpenURL(ZendeNex.GetAppURL(null));
		// :: 直接算 Reward 反正打分數的人極少
		// :: 可能是產生奇怪的問題，先等他開網頁然後再 reward 好了
		Invoke ("onRateReward", 2);
	}
	
	/// <summary>
	/// Builds the wall, hidden, only when it does not exist yet, so its rating prize can be read.
	/// The handler then records the rating and uploads game data with no listener, so no upload
	/// result ever reaches this object. Nothing happens without a behavior.
	/// </summary>
	private void onRateReward()
	{
		if(gameBehavior != null)
		{
			// :: 檢查是否已經準備好 MissionWall
			if(missionWall == null)
			{
				// :: 生成 MissionWall 來做計畫
				GameObject missionObject = Instantiate (Resources.Load("MissionWall")) as GameObject;
				// :: 設定本機位置
				missionObject.transform.localPosition = Vector3.zero;
				missionObject.transform.localScale = Vector3.one;
				// :: 取得 Script
				missionWall = missionObject.GetComponent<ZendeNexMissionWall>();
				// :: 一定要先叫 Init 因為 UI 相關可能需要 start 的孩子還沒準備好
				// :: 直接叫 Open 伺服器會送不出去
				missionWall.init();
				
				// :: 你要 alpha 還是就 false 你自己看著辦 XD
				missionObject.SetActive(false);
			}
			
			// :: Customize Mission wall is success
			gameBehavior.customizeMissionWall(missionWall);
			
			// :: 得到獎項
			gameBehavior.gainMissionReward(missionWall.getRatingPrize());
			
			// :: 紀錄這次領獎
			ZendeNex.RatingApp();
			
			// :: 重新更新資料庫裡面的獎勵
			ZendeNex.UploadGameData(null, -1, -1, -1, -1, null);
		}
	}
	
	/// <summary>
	/// Input was disabled by checkVersion, so both branches must end with control restored:
	/// directly in the else branch, or through onLoginAndBindSuccess after login.
	/// </summary>
	private void onCheckVersionSuccess()
	{
		if(gameBehavior != null)
		{
			gameBehavior.setConnectingAnimation(false);
			// :: 狀態是有網路、登入完成等待綁定
			// :: 狀態是有網路可是由於 CheckVersion 里已經是呼叫 LoginPlatform
			// :: 所以只需要呼叫 LoginAndBindID
			if(ZendeNex.HasNetwork() && !ZendeNex.IsBindingLoginID())
			{
				// :: 狀態其實是沒有登入的
				// :: 狀態表示：有網路、未登入、要綁定
				// :: 狀態表示：有網路、已登入、未綁定
				login();
			}
			// :: 狀態是沒有網路
			// :: 狀態是有網路可是由於所有流程都走完了，已經處理完登入和綁定
			// :: 狀態表示：有網路、已登入、已綁定、且流程都走完了
			// :: 那也等於是約等於沒有網路
			else
			{
				// :: 得通知平台釋放版本資料
				ZendeNex.LoginPlatformOnBackground();
				
				// Control returns before onCheckVersionEnd, so the game can act on input as soon
				// as it is told the check finished.
				gameBehavior.setGameHasControl(true);
				gameBehavior.onCheckVersionEnd();
			}
		}
	}
	
	/// <summary>
	/// With no behavior, the error popup is skipped entirely.
	/// </summary>
	private void onCheckVersionFailed(int errorCode)
	{
		if(gameBehavior != null)
		{
			gameBehavior.setConnectingAnimation(false);
		
			onErrorCodeHandle(errorCode);
		}
	}
	
	/// <summary>
	/// Button 0 (Yes) starts the download, with progress and result handlers. Any other choice
	/// quits the application.
	/// </summary>
	private void onAssetBundleDownloadCheck(int selection)
	{
		if(selection == 0)
		{
			ZendeNex.LoadAssetBundleToDisk(gameObject, "onAssetBundleDownloadSuccess", "onAssetBundleDownloadFailed", "onAssetBundleDownloadUpdate");
		}
		else
		{
			onErrorQuit(0);
		}
	}
	
	/// <summary>
	/// When a download is needed, the prompt uses the update wording if some bundle already exists,
	/// otherwise the first-download wording. With nothing to download, the flow ends at once
	/// through onAssetBundleDownloadSuccess.
	/// </summary>
	private void onAssetBundleVersionCheckSuccess(bool isNeedDownload)
	{
		if(isNeedDownload)
		{
			if(gameBehavior == null)
			{
				return;
			}
			
			gameBehavior.setConnectingAnimation(false);
			
			gameBehavior.popupMessage(getMessage(ZendeNex.HasAnyAssetBundle() ? TABLE_INFO_DOWNLOAD_UPDATE : TABLE_INFO_DOWNLOAD)
				, new string[]{getMessage(TABLE_BUTTON_YES), getMessage(TABLE_BUTTON_NO)}
				, gameObject
				, "onAssetBundleDownloadCheck");
		}
		else
		{
			onAssetBundleDownloadSuccess();
		}
	}
	
	/// <summary>
	/// A failed version check ends the flow the same way as "nothing to download"; errorCode is
	/// ignored.
	/// </summary>
	private void onAssetBundleVersionCheckFailed(int errorCode)
	{
		onAssetBundleDownloadSuccess();
	}
	
	/// <summary>
	/// Turns off the animation, reports the end of the download step, and only then hands control
	/// back.
	/// </summary>
	private void onAssetBundleDownloadSuccess()
	{
		if(gameBehavior != null)
		{
			gameBehavior.setConnectingAnimation(false);
			gameBehavior.onAssetBundleDownloadEnd();
			gameBehavior.setGameHasControl(true);
		}
	}
	
	/// <summary>
	/// The animation is turned off before the error popup appears.
	/// </summary>
	private void onAssetBundleDownloadFailed(int errorCode)
	{
		if(gameBehavior != null)
		{
			gameBehavior.setConnectingAnimation(false);
		}
		onErrorCodeHandle(errorCode);
	}
	
	private void onAssetBundleDownloadUpdate(float progress)
	{
		if(gameBehavior != null)
		{
			gameBehavior.onAssetBundleDownloading(progress);
		}
	}
	
	/// <summary>
	/// Server data is handed to the game before control returns. The flow then ends through
	/// onCheckVersionEnd, the same signal used by the no-login path.
	/// </summary>
	private void onLoginAndBindSuccess()
	{
		if(gameBehavior != null)
		{
			gameBehavior.onSynchroDataWithServer(ZendeNex.GetGameData());
			gameBehavior.setConnectingAnimation(false);
			gameBehavior.setGameHasControl(true);
			
			gameBehavior.onCheckVersionEnd();
		}
	}
	
	/// <summary>
	/// onErrorCodeHandle takes over from here.
	/// </summary>
	private void onLoginAndBindFailed(int errorCode)
	{
		if(gameBehavior != null)
		{
			gameBehavior.setConnectingAnimation(false);
		}
		
		onErrorCodeHandle(errorCode);
	}
	
	/// <summary>
	/// Selection 0 is Yes, the first button. Data is uploaded before logging out; the result goes
	/// to onUploadSuccess or onUploadFailed. Any other choice only restores control.
	/// </summary>
	private void onLogoutDoubleCheck(int selection)
	{
		if(selection == 0)
		{
			// :: yes
			// :: upload
			if(gameBehavior != null)
			{
				gameBehavior.setConnectingAnimation(true);	
			}
			
			ZendeNex.UploadGameData(gameObject, "onUploadSuccess", "onUploadFailed", null, -1, -1, -1, -1, null);
		}
		else
		{
			// :: no
			// :: do nothing
			if(gameBehavior != null)
			{
				gameBehavior.setGameHasControl(true);
			}
		}
	}
	
	/// <summary>
	/// Unbinding happens only after a successful upload. Control is restored afterwards.
	/// </summary>
	private void onUploadSuccess()
	{
		if(gameBehavior != null)
		{
			gameBehavior.setConnectingAnimation(false);
		}
		ZendeNex.LogoutAndUnbind();
		if(gameBehavior != null)
		{
			gameBehavior.setGameHasControl(true);
		}
	}
	
	/// <summary>
	/// The popup lets the player log out anyway despite the failed upload; the answer goes to
	/// onDoubleCheckAgain.
	/// </summary>
	private void onUploadFailed(int errorCode)
	{
		if(gameBehavior != null)
		{
			gameBehavior.setConnectingAnimation(false);
			
			string message = getMessage(TABLE_INFO_UPLOAD_FAILED);
			
			string[] buttons = new string[]{getMessage(TABLE_BUTTON_YES), getMessage(TABLE_BUTTON_NO)};
			
			string callback = "onDoubleCheckAgain";
			
			gameBehavior.popupMessage(message, buttons, gameObject, callback);
		}
	}
	
	/// <summary>
	/// Only Yes (0) unbinds; both answers restore control.
	/// </summary>
	private void onDoubleCheckAgain(int selection)
	{
		if(selection == 0)
		{
			// :: yes
			// :: do logout
			ZendeNex.LogoutAndUnbind();
			
			if(gameBehavior != null)
			{
				gameBehavior.setGameHasControl(true);
			}
		}
		else
		{
			// :: no
			// :: do nothing
			if(gameBehavior != null)
			{
				gameBehavior.setGameHasControl(true);
			}
		}
	}

	/// <summary>
	/// index is a row key in the TABLE_KEY table, and the text always comes from the zh_tw column.
	/// </summary>
	private string getMessage(string index)
	{
		return ZendeNexXMLLoader.GetValue(TABLE_KEY, index, KEY_ZH_TW);
	}
	
	/// <summary>
	/// Maps an error code to a message, buttons and a follow-up handler. For example,
	/// ERROR_CODE_NETWORK_NOT_REACHABLE gives the no-network text, Retry and Close buttons, and
	/// onErrorNetwork. ERROR_CODE_OLDER_VERSION gives a Confirm button leading to onErrorVersion.
	/// Other listed codes end in onErrorQuit.
	/// </summary>
	private void onErrorCodeHandle(int errorCode)
	{
		string message;
		string[] buttons;
		string callback;
		
		switch(errorCode)
		{
		// :: id wrong
		case ZendeNex.ERROR_CODE_ID_CHANGED:
			// An ID change and an account failure both lead, through their handlers, to logging
			// out and checking the version again.
			message = getMessage(TABLE_ERROR_ID);
			buttons = new string[]{getMessage(TABLE_BUTTON_CONFIRM)};
			callback = "onErrorID";
			break;
		// :: account wrong
		case ZendeNex.ERROR_CODE_ACCOUNT_FAILED:
			message = getMessage(TABLE_ERROR_ACCOUNT);
			buttons = new string[]{getMessage(TABLE_BUTTON_CONFIRM)};
			callback = "onErrorAccount";
			break;
			
		// :: other errors
		default:
			string msg = string.Empty;
			switch(errorCode)
			{
			// :: no network
			case ZendeNex.ERROR_CODE_NETWORK_NOT_REACHABLE:
				msg = TABLE_ERROR_NO_NETWORK;
				break;
			// :: time out
			case ZendeNex.ERROR_CODE_TIME_OUT:
				msg = TABLE_ERROR_TIME_OUT;
				break;
			// :: old version
			case ZendeNex.ERROR_CODE_OLDER_VERSION:
				msg = TABLE_ERROR_OLD_VERSION;
				break;
			// :: server return error when connecting, or maintaining
			case ZendeNex.ERROR_CODE_ACCESS_FAILED:
			// Access failure and server maintenance share the connecting message.
			case ZendeNex.ERROR_CODE_MAINTAINING:
				msg = TABLE_ERROR_CONNECTING;
				break;
			// :: irregular error
			case ZendeNex.ERROR_CODE_IRREGULAR:
				msg = TABLE_ERROR_IRREGULAR;
				break;
			}
			
			message = getMessage(msg);
			if(errorCode == ZendeNex.ERROR_CODE_IRREGULAR)
			{
				// Irregular-error text contains an "[error]" placeholder, which is replaced with
				// the code the server reported.
				message = message.Replace("[error]", ZendeNex.GetServerErrorCode());
			}
		
			// :: network error special
			if(errorCode == ZendeNex.ERROR_CODE_NETWORK_NOT_REACHABLE)
			{
				buttons = new string[]{getMessage(TABLE_BUTTON_RETRY), getMessage(TABLE_BUTTON_CLOSE)};
				callback = "onErrorNetwork";
			}
			// :: other error normal
			else
			{
				buttons = new string[]{getMessage(TABLE_BUTTON_CONFIRM)};
				
				if(errorCode == ZendeNex.ERROR_CODE_OLDER_VERSION)
				{
					callback = "onErrorVersion";
				}
				else
				{
					callback = "onErrorQuit";	
				}
			}
			break;
		}
		
		// The button the player presses is passed as an index to the chosen handler.
		gameBehavior.popupMessage(message, buttons, gameObject, callback);
	}
	
	/// <summary>
	/// Uploads game data with no listener, then logs out and restarts the version check like an
	/// account error. The selection is ignored.
	/// </summary>
	private void onErrorID(int selection)
	{
		ZendeNex.UploadGameData(null, -1, -1, -1, -1, null);
		onErrorDelete(0);
	}
	
	private void onErrorAccount(int selection)
	{
		onErrorDelete(0);
	}
	
	/// <summary>
	/// Unbinding first means the restarted check finds the player unbound, so onCheckVersionSuccess
	/// runs login again.
	/// </summary>
	private void onErrorDelete(int selection)
	{
		ZendeNex.LogoutAndUnbind();
		ZendeNex.CheckVersion(gameObject, "onCheckVersionSuccess", "onCheckVersionFailed");
	}
	
	/// <summary>
	/// 0 is Retry, which reruns the version check; 1 is Close, which quits.
	/// </summary>
	private void onErrorNetwork(int selection)
	{
		if(selection == 0)
		{
			// :: retry
			ZendeNex.CheckVersion(gameObject, "onCheckVersionSuccess", "onCheckVersionFailed");
		}
		else
		{
			// :: close
			onErrorQuit(0);
		}
	}
	
	/// <summary>
	/// Opens the app's URL so the player can update, then quits.
	/// </summary>
	private void onErrorVersion(int selection)
	{
		if(ZendeNex.DEV_DEBUG)
		{
			Debug.Log("onErrorVersion ZendeNex.GetAppURL() = " + ZendeNex.GetAppURL(null));
		}
		Application.OpenURL(ZendeNex.GetAppURL(null));
		onErrorQuit(0);
	}
	
	/// <summary>
	/// Application.Quit is ignored in the Unity editor, so play mode keeps running there.
	/// </summary>
	private void onErrorQuit(int selection)
	{
		if(ZendeNex.DEV_DEBUG)
		{
			Debug.Log("Application.Quit()");
		}
		
		Application.Quit();
	}
}
