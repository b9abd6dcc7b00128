/*
 * Runs startup setup: it sets the ObscuredPrefs key, copies Inspector dev settings into static
 * ZendeNex fields and works out the language. It then reads the first-boot flag, initialises the
 * service by full URL or by app key, and keeps this object across scene loads.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ZendeNexInit : MonoBehaviour {
	private const string serverUrlOrAppKey					= "YOUR_APP_KEY";
	private const string tapjoyAppID						= "YOUR_TAPJOY_APP_ID";
	private const string tapjoySecretKey					= "YOUR_TAPJOY_SECRET_KEY";
	private const string googleAnalyticsTrackingID			= "YOUR_GOOGLE_ANALYTICS_TRACKING_ID";
	private const string admobID							= "YOUR_ADMOB_ID";
	private const string pollfishApiKey						= "YOUR_POLLFISH_API_KEY";
	private const string swayDistributionID					= "";
	private const string swayAppID							= "";

	public string projectHashKey 							= "YOUR_PROJECT_HASH_KEY";
	public string devVersion								= "";
	/// <summary>
	/// The defaults come from ZendeNex itself, so Awake writes back the same values unless the
	/// Inspector changes them.
	/// </summary>
	public string devGameID									= ZendeNex.DEV_GAME_ID;
	public string devGameName								= ZendeNex.DEV_USER_NAME;
	public bool useFullUrl 									= false;
	public string serverUrl									= "";	// the full URL (".../APP_KEY/vVERSION/") used when useFullUrl is set
	public bool devHasNetwork								= false;
	public bool devInstalledApp								= false;

	private void OnGUI()
	{
		// This draws a 1 by 1 empty button at the bottom-right corner of the screen, just outside
		// the visible area.
		GUI.Button(new Rect(Screen.width, Screen.height, 1, 1), string.Empty);
	}

	void Awake()
	{
		// This must run before any ObscuredPrefs read below, since stored values are decoded with
		// this key.
		ObscuredPrefs.SetNewCryptoKey("YOUR_CRYPTO_KEY");

		ZendeNex.DEV_HAS_NETWORK = devHasNetwork;
		ZendeNex.DEV_APP_VERSION = devVersion;
		ZendeNex.DEV_GAME_ID = devGameID;
		ZendeNex.DEV_USER_NAME = devGameName;
		ZendeNex.DEV_INSTALLED_APP = devInstalledApp;
		ZendeNex.DEV_DEBUG = false;
		
		// Set the locale
		if(ObscuredPrefs.HasKey("Language"))
		{
			// A stored choice wins. A stored value other than these two cases leaves
			// LanguageSetting unchanged, while language_Type still holds the stored string.
			GameManager.language_Type = ObscuredPrefs.GetString("Language", "EN_US");
			switch(GameManager.language_Type)
			{
			case "ZH_TW":
				ZendeNex.LanguageSetting = ZendeNex.Language.ZH_TW;
				break;

			case "EN_US":
				ZendeNex.LanguageSetting = ZendeNex.Language.EN_US;
				break;
			}
		}
		else
		{
			// With no stored choice, any Chinese system language maps to ZH_TW and all others to
			// EN_US. The result is saved so later boots take the branch above.
			SystemLanguage systemLanguage = Application.systemLanguage;
			switch(systemLanguage)
			{
				case SystemLanguage.Chinese:
				case SystemLanguage.ChineseSimplified:
				case SystemLanguage.ChineseTraditional:
					GameManager.language_Type = "ZH_TW";
					ZendeNex.LanguageSetting = ZendeNex.Language.ZH_TW;
					break;

				default:
					GameManager.language_Type = "EN_US";
					ZendeNex.LanguageSetting = ZendeNex.Language.EN_US;
					break;
			}
			ObscuredPrefs.SetString("Language", GameManager.language_Type);
		}
		

		// The flag reads as true when the key is absent; this file never writes it.
		GameManager.firstBootUp = ObscuredPrefs.GetBool("FirstBootUp", true);

		if(useFullUrl)
		{
			// Here serverUrl must hold the full URL described at its field; otherwise the constant
			// app key is used. The offer wall is initialised after either path.
			ZendeNex.InitializeWithUrl(serverUrl, projectHashKey);
		}
		else
		{
			ZendeNex.InitializeWithAppKey(serverUrlOrAppKey, projectHashKey);
		}
		ZendeNex.InitOfferWall();
		
		// The object lives on across scene changes, so the statics it set stay paired with a live
		// component.
		DontDestroyOnLoad(gameObject);
	}
}
