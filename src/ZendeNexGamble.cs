/*
 * A single persistent MonoBehaviour wraps ZendeNex server calls for the gambling features: version
 * check and login, stat upload, daily sign-in, treasure chests, rankings, invites, random users
 * and purchase verification. Each static entry point stores the caller's listener, callback name,
 * UI behavior and ignore list on the shared instance, then sends a Hashtable whose "action" entry
 * names the request. onHttpRequestSuccess uses that same stored table to decide how to read the
 * reply, caches results in gambleDataJson (saved to PlayerPrefs) or in ranking and friend arrays,
 * and reports a bool to the listener by SendMessage. Failures go through
 * onHttpRequestFailedWithError, which picks a localized popup, and then onPopupBack, which
 * retries, quits or reports false. The instance holds state for only one request at a time, so a
 * new call replaces the listener and stored parameters of any request still pending.
 */
using UnityEngine;
using System;
using System.Collections;

public class ZendeNexGamble : MonoBehaviour {
    
    #region Const
    /// <summary>
    /// Sent as the "action" value of each request, and matched again in onHttpRequestSuccess
    /// against the stored request table to choose how the reply is parsed.
    /// </summary>
    private const string ACTION_CHECK_VERSION = "system_check_version";
    private const string ACTION_DATA_UPLOAD = "user_update";
    private const string ACTION_SIGNIN_INFO = "sign_info";
    private const string ACTION_SIGNIN_SIGN = "sign_sign";
    private const string ACTION_TREASURE_INFO = "treasure_check";
    private const string ACTION_TREASURE_OPEN = "treasure_open";
    private const string ACTION_RANKING = "game_rank";
    private const string ACTION_INVITE_INFO = "invite_info";
    private const string ACTION_INVITE_SEND = "invite_code_send";
    private const string ACTION_INVITE_RECEIVE = "invite_redeem";
    private const string ACTION_INVITE_EXTRA_RECEIVE = "invite_redeem_extra";
    private const string ACTION_RANDOM_USER = "game_random_user";

    /// <summary>
    /// Server error strings compared in onHttpRequestFailedWithError; ERROR_SUGGEST_UPDATE and
    /// ERROR_TREASURE_COOLDOWN are passed in by onHttpRequestSuccess itself with error code -1,
    /// while the others arrive through ZendeNex.GetServerErrorCode.
    /// </summary>
    private const string ERROR_SUGGEST_UPDATE = "ERROR_SUGGEST_UPDATE";
    private const string ERROR_SIGNIN_FAILED = "sign_sign_1";
    private const string ERROR_TREASURE_COOLDOWN = "TREASURE_COOLDOWN";
    private const string ERROR_INVITE_CODE = "invite_code_send_1";
    private const string ERROR_INVITE_REWARD = "invite_redeem_1";
    private const string ERROR_INVITE_EXTRA_REWARD = "invite_redeem_extra_1";
    private const string ERROR_PURCHASE_VERIFY = "purchase_complete_1";
    private const string ERROR_PURCHASE_DUPLICATE = "purchase_complete_2";
    
    private const string KEY_ACTION = "action";

    /// <summary>
    /// Method names ZendeNex calls back on this GameObject by string, so renaming
    /// onHttpRequestSuccess or onHttpRequestFailed silently breaks the link.
    /// </summary>
    private const string FUNCTION_HTTP_SUCCESS = "onHttpRequestSuccess";
    private const string FUNCTION_HTTP_FAILED = "onHttpRequestFailed";

    /// <summary>
    /// Default returned by PlayerPrefs when nothing is saved; loadGamble compares against it to
    /// decide whether to build default sign-in values.
    /// </summary>
    private const string JSON_NONE = "{}";
    
    /// <summary>
    /// Keys into gambleDataJson; signin_next, treasure_next and treasure_next_vip also name
    /// ZendeNex timers that are restarted whenever those fields are stored.
    /// </summary>
    private const string JSONKEY_SIGNIN_CONTINUOUS = "signin_continuous";
    private const string JSONKEY_SIGNIN_TODAY = "signin_today";
    private const string JSONKEY_SIGNIN_ELAPSED = "signin_elapsed";
    private const string JSONKEY_SIGNIN_NEXT = "signin_next";
    private const string JSONKEY_TREASURE_COIN = "treasure_coin";
    private const string JSONKEY_TREASURE_COIN_VIP = "treasure_coin_vip";
    private const string JSONKEY_TREASURE_NEXT = "treasure_next";
    private const string JSONKEY_TREASURE_NEXT_VIP = "treasure_next_vip";
    private const string JSONKEY_INVITE_CODE = "invite_code";
    private const string JSONKEY_INVITE_ALREADY = "invite_already";
    private const string JSONKEY_INVITE_REWARD = "invite_reward";
    private const string JSONKEY_INVITE_RECEIVE = "invite_receive_reward";
    private const string JSONKEY_INVITE_EXTRA = "invite_extra";

    private const string PLAYER_PREF_GAMBLE = "ZendeNexGambleData";

    /// <summary>
    /// Resources path of the message text asset and the sheet inside it; each message id under the
    /// sheet maps to a table holding ZH_TW and EN_US strings.
    /// </summary>
    private const string TEXT_MESSAGE_PATH = "GambleMessage";
    private const string TEXT_MESSAGE_SHEET = "Message";

    private const string TEXT_ZH_TW = "ZH_TW";
    private const string TEXT_EN_US = "EN_US";

    private const string TEXT_ERROR_NO_NETWORK = "TEXT_ERROR_NO_NETWORK";
    private const string TEXT_ERROR_TIME_OUT = "TEXT_ERROR_TIME_OUT";
    private const string TEXT_ERROR_OLD_VERSION = "TEXT_ERROR_OLD_VERSION";
    private const string TEXT_SUGGEST_UPDATE = "TEXT_SUGGEST_UPDATE";
    private const string TEXT_ERROR_ACCOUNT = "TEXT_ERROR_ACCOUNT";
    private const string TEXT_ERROR_CONNECTING = "TEXT_ERROR_CONNECTING";
    private const string TEXT_ERROR_MAINTAINING = "TEXT_ERROR_MAINTAINING";
    private const string TEXT_ERROR_IRREGULAR = "TEXT_ERROR_IRREGULAR";
    private const string TEXT_ERROR_ID = "TEXT_ERROR_ID";

    /// <summary>
    /// Button ids are replaced with localized text before the popup is shown; their position in the
    /// buttons array is the selection index onPopupBack later receives.
    /// </summary>
    private const string TEXT_BUTTON_OK = "TEXT_BUTTON_OK";
    private const string TEXT_BUTTON_YES = "TEXT_BUTTON_YES";
    private const string TEXT_BUTTON_NO = "TEXT_BUTTON_NO";
    private const string TEXT_BUTTON_RETRY = "TEXT_BUTTON_RETRY";
    private const string TEXT_BUTTON_CLOSE = "TEXT_BUTTON_CLOSE";
    private const string TEXT_BUTTON_UPDATE = "TEXT_BUTTON_UPDATE";
    private const string TEXT_BUTTON_UPDATE_LATER = "TEXT_BUTTON_UPDATE_LATER";

    private const string TEXT_DATA_NOT_SYNC = "TEXT_DATA_NOT_SYNC";

    /// <summary>
    /// Filled in full by the invite-info reply; the random-user reply sets only name, imageURL,
    /// titleLevel and headFrame, leaving the other fields at their defaults.
    /// </summary>
    public struct Friend{
        public string   name;
        public string   imageURL;
        public long     coin;
        public int      title;
        public int      titleLevel;
        public int      plays;
        public int      wins;
        public int      coin_Level;
        public string   headFrame;
    }
    #endregion

    #region Custom Public Method
    /// <summary>
    /// UI hooks supplied by the caller; a null behavior means no connecting animation and no popup,
    /// and errors then act as if the first button was chosen.
    /// </summary>
    public interface IBehavior{
        void SetConnectingAnimation(bool isActive);
        /// <summary>
        /// The popup receives this component's GameObject and the name "onPopupBack", which takes
        /// the index of the chosen button in the buttons array.
        /// </summary>
        void PopupMessage(string message, string[] buttons, GameObject listener, string callback);
    }

    /// <summary>
    /// One leaderboard: myRanking and myValue describe the current player, and rankingDatas holds
    /// the listed entries in the order the server sent them.
    /// </summary>
    public struct Ranking{
        public struct Data{
            public int      uid;
            public string   name;
            public string   imageURL;
            public int      title;
            public int      titleLevel;
            public long     value;
            public int      playCount;
            public int      winCount;
            public long     coin;
            public int      coin_Level;
            public string   headFrame;
        }
        
        public int   myRanking;
        public long  myValue;
        public Data[] rankingDatas;
    }
    #endregion

    #region Getter
    /// <summary>
    /// These getters only read the cached gambleDataJson and never contact the server; a key that
    /// was never stored gives 0, false or an empty string.
    /// </summary>
    public static int SignInContinuous{
        get{
            return Instance().getGambleInt(JSONKEY_SIGNIN_CONTINUOUS);
        }
    }

    public static bool IsSignInToday{
        get{
            return Instance().getGambleBool(JSONKEY_SIGNIN_TODAY);
        }
    }

    public static int SignInElapsed{
        get{
            return Instance().getGambleInt(JSONKEY_SIGNIN_ELAPSED);
        }
    }

    /// <summary>
    /// Seconds left before the next sign-in: the stored next_sign is counted from when its timer
    /// was restarted, so 3600 stored with 1000 seconds elapsed gives 2600, and 4000 elapsed clamps
    /// to 0. A timer interval of -1 also gives 0.
    /// </summary>
    public static float SignInCooldown{
        get{
            float serverSecond = (float)ZendeNex.GetTimerInterval(JSONKEY_SIGNIN_NEXT);
            if(serverSecond == -1)
                return 0;

            float cooldown = Instance().getGambleInt(JSONKEY_SIGNIN_NEXT) - serverSecond;
            if(cooldown < 0)
                cooldown = 0;
            return cooldown;
        }
    }

    public static int TreasureReward{
        get{
            return Instance().getGambleInt(JSONKEY_TREASURE_COIN);
        }
    }

    public static long TreasureRewardVIP{
        get{
            return Instance().getGambleLong(JSONKEY_TREASURE_COIN_VIP);
        }
    }

    /// <summary>
    /// Same derivation as SignInCooldown, using the normal treasure's stored next-open value and
    /// timer.
    /// </summary>
    public static float TreasureCooldown{
        get{
            float serverSecond = (float)ZendeNex.GetTimerInterval(JSONKEY_TREASURE_NEXT);
            if(serverSecond == -1)
                return 0;

            float cooldown = Instance().getGambleInt(JSONKEY_TREASURE_NEXT) - serverSecond;
            if(cooldown < 0)
                cooldown = 0;
            return cooldown;
        }
    }

    /// <summary>
    /// VIP treasure variant; the stored next-open value is read as an int although the VIP reward
    /// itself is kept as a long.
    /// </summary>
    public static float TreasureCooldownVIP{
        get{
            float serverSecond = (float)ZendeNex.GetTimerInterval(JSONKEY_TREASURE_NEXT_VIP);
            if(serverSecond == -1)
                return 0;
            
            float cooldown = Instance().getGambleInt(JSONKEY_TREASURE_NEXT_VIP) - serverSecond;
            if(cooldown < 0)
                cooldown = 0;
            return cooldown;
        }
    }

    /// <summary>
    /// Returns the struct from the last successful ranking reply; before one arrives it is the
    /// default value with a null rankingDatas array.
    /// </summary>
    public static Ranking RankingTitle{
        get{
            return Instance().titleRanking;
        }
    }

    public static Ranking RankingWin{
        get{
            return Instance().winRanking;
        }
    }

    public static Ranking RankingPlay{
        get{
            return Instance().playRanking;
        }
    }

    public static Ranking RankingCoin{
        get{
            return Instance().coinRanking;
        }
    }

    public static Ranking RankingDiamond{
        get{
            return Instance().diamondRanking;
        }
    }

    /// <summary>
    /// Invite values come from the invite-info and invite-redeem replies; they are written into the
    /// cache but saved to PlayerPrefs only when a later sign-in or treasure reply calls saveGamble.
    /// </summary>
    public static string GetInviteCode{
        get{
            return Instance().getGambleString(JSONKEY_INVITE_CODE);
        }
    }

    public static bool IsAlreadyInvited{
        get{
            return Instance().getGambleBool(JSONKEY_INVITE_ALREADY);
        }
    }
    
    public static int GetInviteRewardCount{
        get{
            return Instance().getGambleInt(JSONKEY_INVITE_REWARD);
        }
    }
    
    public static int GetReceivedInviteRewardCount{
        get{
            return Instance().getGambleInt(JSONKEY_INVITE_RECEIVE);
        }
    }

    public static int GetInviteExtraCount{
        get{
            return Instance().getGambleInt(JSONKEY_INVITE_EXTRA);
        }
    }

    /// <summary>
    /// Null until the matching query has succeeded once, then replaced as a whole on each later
    /// success.
    /// </summary>
    public static Friend[] GetInviteFriends{
        get{
            return Instance().inviteFriends;
        }
    }

    public static Friend[] GetRandomUsers{
        get{
            return Instance().randomUsers;
        }
    }
    #endregion

    #region Static Method
    /// <summary>
    /// Starts the login chain: version check, then ZendeNex.InitializeAndSyncServer, then
    /// onInitServerSuccess, which binds or logs in and reports true; a failure at any step goes to
    /// the shared error handler.
    /// </summary>
    public static void Login(IBehavior behavior, GameObject listener, string callback, int[] ignorePopupHttpErrors = null){
        Instance().listener = listener;
        Instance().callbackOnSuccess = callback;
        Instance().behavior = behavior;
        Instance().ignorePopupHttpErrors = ignorePopupHttpErrors;
        Instance().checkVersion();
    }

    /// <summary>
    /// A parameter left at -1, or a null or empty headFrame, is left out of the request; values
    /// sent are strings, and diamond goes under the "gem" key. The ZendeNex upload data is always
    /// included.
    /// </summary>
    public static void UploadGambleData(IBehavior behavior, GameObject listener, string callback, int[] ignorePopupHttpErrors = null,
                  int level = -1, long coin = -1, int diamond = -1, int title = -1, int plays = -1, int wins = -1, string headFrame = null, int coin_Level = -1){
        Instance().listener = listener;
        Instance().callbackOnSuccess = callback;
        Instance().ignorePopupHttpErrors = ignorePopupHttpErrors;
        Instance().behavior = behavior;
        Hashtable param = new Hashtable();
        param.Add(KEY_ACTION,   ACTION_DATA_UPLOAD);
        param.Add("data",       ZendeNex.GetUploadData());
        if(level != -1) {
            param.Add("title_level",    level.ToString());
        }
        if(coin != -1){
            param.Add("coin",           coin.ToString());
        }
        if(diamond != -1){
            param.Add("gem",            diamond.ToString());
        }
        if(title != -1) {
            param.Add("title",         title.ToString());
        }
        if(plays != -1) {
            param.Add("play_count",    plays.ToString());
        }
        if(wins != -1) {
            param.Add("win_count",    wins.ToString());
        }
        if(coin_Level != -1) {
            param.Add("coin_level",    coin_Level.ToString());
        }
        if(!String.IsNullOrEmpty(headFrame)){
            param.Add("avatar_frame",  headFrame);
        }
        Instance().httpRequest(param);
    }

    /// <summary>
    /// On success the reply refreshes the cached sign-in day, today flag and elapsed count; the
    /// next-sign time is left as it was.
    /// </summary>
    public static void QueryGambleSignIn(IBehavior behavior, GameObject listener, string callback, int[] ignorePopupHttpErrors = null){
        Instance().listener = listener;
        Instance().callbackOnSuccess = callback;
        Instance().ignorePopupHttpErrors = ignorePopupHttpErrors;
        Instance().behavior = behavior;
        Hashtable param = new Hashtable();
        param.Add(KEY_ACTION,   ACTION_SIGNIN_INFO);
        Instance().httpRequest(param);
    }
    
    /// <summary>
    /// On success the cache marks today as signed, adds one to the elapsed count locally and
    /// restarts the sign-in cooldown timer.
    /// </summary>
    public static void GambleSignIn(IBehavior behavior, GameObject listener, string callback, int[] ignorePopupHttpErrors = null){
        Instance().listener = listener;
        Instance().callbackOnSuccess = callback;
        Instance().ignorePopupHttpErrors = ignorePopupHttpErrors;
        Instance().behavior = behavior;
        Hashtable param = new Hashtable();
        param.Add(KEY_ACTION,   ACTION_SIGNIN_SIGN);
        Instance().httpRequest(param);
    }

    /// <summary>
    /// On success both treasure rewards and both next-open times are replaced and both timers
    /// restart.
    /// </summary>
    public static void QueryGambleTreasure(IBehavior behavior, GameObject listener, string callback, int[] ignorePopupHttpErrors = null){
        Instance().listener = listener;
        Instance().callbackOnSuccess = callback;
        Instance().ignorePopupHttpErrors = ignorePopupHttpErrors;
        Instance().behavior = behavior;
        Hashtable param = new Hashtable();
        param.Add(KEY_ACTION,   ACTION_TREASURE_INFO);
        Instance().httpRequest(param);
    }

    /// <summary>
    /// type is kept in the stored request table and read back on success; only "normal" and "vip"
    /// select which reward and timer fields are updated.
    /// </summary>
    public static void GambleTreasureOpen(IBehavior behavior, GameObject listener, string callback, string type, int[] ignorePopupHttpErrors = null){
        Instance().listener = listener;
        Instance().callbackOnSuccess = callback;
        Instance().ignorePopupHttpErrors = ignorePopupHttpErrors;
        Instance().behavior = behavior;
        Hashtable param = new Hashtable();
        param.Add(KEY_ACTION,   ACTION_TREASURE_OPEN);
        param.Add("type",       type);
        Instance().httpRequest(param);
    }
    
    /// <summary>
    /// On success all five leaderboards are replaced from one reply; they are held in memory only
    /// and not saved.
    /// </summary>
    public static void QueryGambleRanking(IBehavior behavior, GameObject listener, string callback, int[] ignorePopupHttpErrors = null){
        Instance().listener = listener;
        Instance().callbackOnSuccess = callback;
        Instance().ignorePopupHttpErrors = ignorePopupHttpErrors;
        Instance().behavior = behavior;
        Hashtable param = new Hashtable();
        param.Add(KEY_ACTION,   ACTION_RANKING);
        Instance().httpRequest(param);
    }

    /// <summary>
    /// On success the invite code, invited flag, unclaimed and extra counts and the friends array
    /// are refreshed.
    /// </summary>
    public static void QueryGambleInvite(IBehavior behavior, GameObject listener, string callback, int[] ignorePopupHttpErrors = null) {
        Instance().listener = listener;
        Instance().callbackOnSuccess = callback;
        Instance().ignorePopupHttpErrors = ignorePopupHttpErrors;
        Instance().behavior = behavior;
        Hashtable param = new Hashtable();
        param.Add(KEY_ACTION, ACTION_INVITE_INFO);
        Instance().httpRequest(param);
    }

    /// <summary>
    /// The code is sent under the same "invite_code" key that the invite-info reply uses for the
    /// player's own code.
    /// </summary>
    public static void GambleInvite(IBehavior behavior, GameObject listener, string callback, string inviteCode, int[] ignorePopupHttpErrors = null) {
        Instance().listener = listener;
        Instance().callbackOnSuccess = callback;
        Instance().ignorePopupHttpErrors = ignorePopupHttpErrors;
        Instance().behavior = behavior;
        Hashtable param = new Hashtable();
        param.Add(KEY_ACTION, ACTION_INVITE_SEND);
        param.Add(JSONKEY_INVITE_CODE, inviteCode);
        Instance().httpRequest(param);
    }

    /// <summary>
    /// On success the unclaimed reward count is set to 0 and the server's redeemed count is stored.
    /// </summary>
    public static void ReceiveGambleInvite(IBehavior behavior, GameObject listener, string callback, int[] ignorePopupHttpErrors = null) {
        Instance().listener = listener;
        Instance().callbackOnSuccess = callback;
        Instance().ignorePopupHttpErrors = ignorePopupHttpErrors;
        Instance().behavior = behavior;
        Hashtable param = new Hashtable();
        param.Add(KEY_ACTION, ACTION_INVITE_RECEIVE);
        Instance().httpRequest(param);
    }

    /// <summary>
    /// Success only reports true; no cached value is changed.
    /// </summary>
    public static void ReceiveGambleExtraInvite(IBehavior behavior, GameObject listener, string callback, int[] ignorePopupHttpErrors = null) {
        Instance().listener = listener;
        Instance().callbackOnSuccess = callback;
        Instance().ignorePopupHttpErrors = ignorePopupHttpErrors;
        Instance().behavior = behavior;
        Hashtable param = new Hashtable();
        param.Add(KEY_ACTION, ACTION_INVITE_EXTRA_RECEIVE);
        Instance().httpRequest(param);
    }

    /// <summary>
    /// On success GetRandomUsers is replaced with the users in the reply.
    /// </summary>
    public static void QueryRandomUser(IBehavior behavior, GameObject listener, string callback, int[] ignorePopupHttpErrors = null) {
        Instance().listener = listener;
        Instance().callbackOnSuccess = callback;
        Instance().ignorePopupHttpErrors = ignorePopupHttpErrors;
        Instance().behavior = behavior;
        Hashtable param = new Hashtable();
        param.Add(KEY_ACTION, ACTION_RANDOM_USER);
        Instance().httpRequest(param);
    }

    /// <summary>
    /// Verification goes through ZendeNex directly. Success reports true to the listener, and
    /// failure goes through the shared error handler.
    /// </summary>
    public static void VerifyPurchase(string payload, string signature, IBehavior behavior, GameObject listener, string callback, int[] ignorePopupHttpErrors = null){
        // This path bypasses httpRequest, so there is no network check, no connecting animation
        // and paramStamp keeps the previous request. Purchase verify and duplicate server errors
        // skip the popup and quit the application.
        Instance().listener = listener;
        Instance().callbackOnSuccess = callback;
        Instance().ignorePopupHttpErrors = ignorePopupHttpErrors;
        Instance().behavior = behavior;
        ZendeNex.PurchaseComplete(payload, signature, Instance().gameObject, "callbackTrue", FUNCTION_HTTP_FAILED);
    }
    #endregion

    #region Custom Method
    /// <summary>
    /// Backing field for Instance(); every static member goes through that accessor rather than
    /// this field.
    /// </summary>
    private static ZendeNexGamble _instance = null;

    private ZendeNexGamble(){} 
    #endregion

    #region Unity Method
    /// <summary>
    /// Lazily creates a hidden GameObject with this component, runs init before returning it so the
    /// message table and cache exist, and keeps it across scene loads with DontDestroyOnLoad.
    /// </summary>
    private static ZendeNexGamble Instance(){
        if(_instance == null){
            GameObject go = new GameObject("_ZendeNexGamble");
            _instance = go.AddComponent<ZendeNexGamble>();
            _instance.init();
            DontDestroyOnLoad(go);
        }
        return _instance;
    }
    #endregion 

    #region Custom Method
    /// <summary>
    /// Loads the localized message table and the saved cache, then turns off ZendeNex background
    /// statistics upload while this component is in use.
    /// </summary>
    private void init(){
        textDataJson = (Hashtable)JSON.JsonDecode(((TextAsset)Resources.Load(TEXT_MESSAGE_PATH)).text);
        loadGamble();
        ZendeNex.SetBackgoundUploadStatistics(false);
    }

    /// <summary>
    /// Writes the whole cache as JSON and flushes PlayerPrefs at once; sign-in and treasure replies
    /// call this, invite replies do not.
    /// </summary>
    private void saveGamble(){
        string jsonStr = JSON.JsonEncode(gambleDataJson);
        if(ZendeNex.DEV_DEBUG){
            Debug.Log(this.GetType().Name + ".saveGamble(): " + jsonStr);
        }
        PlayerPrefs.SetString(PLAYER_PREF_GAMBLE, jsonStr);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// With nothing saved, or a saved "{}", the cache starts with sign-in values of 0 and false,
    /// and treasure and invite keys absent.
    /// </summary>
    private void loadGamble(){
        string jsonStr = PlayerPrefs.GetString(PLAYER_PREF_GAMBLE, JSON_NONE);
        if(ZendeNex.DEV_DEBUG){
            Debug.Log(this.GetType().Name + ".loadGamble(): " + jsonStr);
        }

        if(jsonStr == JSON_NONE){
            gambleDataJson = new Hashtable();
            gambleDataJson[JSONKEY_SIGNIN_CONTINUOUS] = 0;
            gambleDataJson[JSONKEY_SIGNIN_TODAY] = false;
            gambleDataJson[JSONKEY_SIGNIN_ELAPSED] = 0;
            gambleDataJson[JSONKEY_SIGNIN_NEXT] = 0;
        }
        else{
            gambleDataJson = (Hashtable)JSON.JsonDecode(jsonStr);
        }
    }

    /// <summary>
    /// Missing keys give 0; present values go through toInt, which throws on a non-numeric string.
    /// </summary>
    private int getGambleInt(string key){
        return (gambleDataJson.Contains(key)
                    ? toInt(gambleDataJson[key])
                    : 0);
    }

    private long getGambleLong(string key){
        return (gambleDataJson.Contains(key)
                    ? toLong(gambleDataJson[key])
                    : 0);
    }

    private bool getGambleBool(string key){
        return (gambleDataJson.Contains(key)
                    ? toBool(gambleDataJson[key])
                    : false);
    }

    private string getGambleString(string key){
        return (gambleDataJson.Contains(key)
                    ? toString(gambleDataJson[key])
                    : string.Empty);
    }

    /// <summary>
    /// Looks up textDataJson["Message"][index] and then the language column.
    /// </summary>
    private string getMessage(string index){
        Hashtable data = (Hashtable)textDataJson[TEXT_MESSAGE_SHEET];
        Hashtable message = (Hashtable)data[index];
        // LanguageSetting ZH_TW selects Traditional Chinese text and anything else English. Literal
        // "\n" sequences in the text asset become real line breaks.
        string str  = (string)message[(ZendeNex.LanguageSetting == ZendeNex.Language.ZH_TW ? TEXT_ZH_TW : TEXT_EN_US)];
        return str.Replace("\\n", "\n");
    }

    /// <summary>
    /// Used both by Login and by the Retry choice on the no-network popup, so a retry always
    /// restarts the whole login chain rather than repeating the request that failed.
    /// </summary>
    private void checkVersion(){
        Hashtable param = new Hashtable();
        param.Add(KEY_ACTION,   ACTION_CHECK_VERSION);
        Instance().httpRequest(param);
    }

    /// <summary>
    /// ZendeNex calls onInitServerSuccess or onHttpRequestFailed on this GameObject when syncing
    /// ends.
    /// </summary>
    private void initServerData(){
        ZendeNex.InitializeAndSyncServer(gameObject, "onInitServerSuccess", FUNCTION_HTTP_FAILED);
    }

    /// <summary>
    /// Only when no login id is bound and the network is up does it wait for LoginAndBindID;
    /// otherwise it starts a background platform login if online and reports true at once, so an
    /// offline start still succeeds.
    /// </summary>
    private void onInitServerSuccess(){
        if(!ZendeNex.IsBindingLoginID() && ZendeNex.HasNetwork()){
            ZendeNex.LoginAndBindID(gameObject, "callbackTrue", FUNCTION_HTTP_FAILED);
        }
        else{
            if(ZendeNex.HasNetwork()){
                ZendeNex.LoginPlatformOnBackground();
            }
            callback(true);
        }
    }

    /// <summary>
    /// Stores the table in paramStamp and picks one of four paths. With no listener, the request is
    /// sent with no callbacks, so its reply is never parsed. Offline, a version check skips to
    /// server init, and any other action reports false with no popup. Otherwise the connecting
    /// animation starts and sending waits 0.016 s, about one frame at 60 fps.
    /// </summary>
    private void httpRequest(Hashtable table){
        paramStamp = table;
        if(listener == null){
            ZendeNex.HttpRequestToServer(paramStamp, null, string.Empty, string.Empty);
        }
        else if(!ZendeNex.HasNetwork() && (string)paramStamp[KEY_ACTION] == ACTION_CHECK_VERSION){
            initServerData();
        }
        else if(!ZendeNex.HasNetwork()){
            callback(false);
        }
        else{
            if(behavior != null) {
                behavior.SetConnectingAnimation(true);
            }
            Invoke("onDelayHttpRequest", 0.016f);
        }
    }

    /// <summary>
    /// Reads paramStamp at the moment it fires, so it sends whatever table is stored then.
    /// </summary>
    private void onDelayHttpRequest(){
        ZendeNex.HttpRequestToServer(paramStamp, gameObject, FUNCTION_HTTP_SUCCESS, FUNCTION_HTTP_FAILED);
    }

    /// <summary>
    /// Named targets for ZendeNex callbacks, which can only call methods by string name.
    /// </summary>
    private void callbackTrue(){
        callback(true);
    }

    private void callbackFalse(){
        callback(false);
    }

    /// <summary>
    /// Delivers the result to the method named by callbackOnSuccess; DontRequireReceiver means a
    /// missing method is ignored, and a null listener drops the result.
    /// </summary>
    private void callback(bool success){
        if(listener != null){
            listener.SendMessage(callbackOnSuccess, success, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Stops the animation, decodes the trimmed body as a JSON object, and routes on the action of
    /// the stored request, which must still be the one this reply belongs to.
    /// </summary>
    private void onHttpRequestSuccess(WWW www){
        if(behavior != null){
            behavior.SetConnectingAnimation(false);
        }

        Hashtable jsonObj   = (Hashtable)JSON.JsonDecode(www.text.Trim());
        switch((string)paramStamp[KEY_ACTION]){
        case ACTION_CHECK_VERSION:
            // A newer version is not a failure of the request; it is routed into the error handler
            // as ERROR_SUGGEST_UPDATE with code -1, whose popup offers to update or continue.
            if(toBool(jsonObj["has_new_version"])) {
                onHttpRequestFailedWithError(-1, ERROR_SUGGEST_UPDATE);
            }
            else {
                initServerData();
            }
            break;
        case ACTION_DATA_UPLOAD:
            callback(true);
            break;
        case ACTION_SIGNIN_INFO:
            gambleDataJson[JSONKEY_SIGNIN_CONTINUOUS]       = toInt(jsonObj["today_day"]);
            gambleDataJson[JSONKEY_SIGNIN_TODAY]            = toBool(jsonObj["today_has_sign"]);
            gambleDataJson[JSONKEY_SIGNIN_ELAPSED]          = toInt(jsonObj["sign_up_to"]);
            saveGamble();
            callback(true);
            break;
        case ACTION_SIGNIN_SIGN:
            gambleDataJson[JSONKEY_SIGNIN_CONTINUOUS]       = toInt(jsonObj["today_day"]);
            gambleDataJson[JSONKEY_SIGNIN_TODAY]            = true;
            // The elapsed count is advanced from the cached value, not read from the reply; for
            // example 4 becomes 5.
            gambleDataJson[JSONKEY_SIGNIN_ELAPSED]          = toInt(gambleDataJson[JSONKEY_SIGNIN_ELAPSED]) + 1;
            gambleDataJson[JSONKEY_SIGNIN_NEXT]             = toInt(jsonObj["next_sign"]);
            // Restarting the timer at 0 makes SignInCooldown count next_sign from the moment this
            // reply arrived.
            ZendeNex.ScheduleTimer(JSONKEY_SIGNIN_NEXT, 0);
            saveGamble();
            callback(true);
            break;
        case ACTION_TREASURE_INFO:
            // The normal reward is kept as an int and the VIP reward as a long, matching
            // TreasureReward and TreasureRewardVIP.
            int normal  = (toInt(jsonObj["normal_bonus"       ]));
            long vip    = (toLong(jsonObj["vip_bonus"          ]));
            gambleDataJson[JSONKEY_TREASURE_COIN    ]       = normal;
            gambleDataJson[JSONKEY_TREASURE_COIN_VIP]       = vip;
            gambleDataJson[JSONKEY_TREASURE_NEXT    ]       = toInt(jsonObj["normal_next_open_time"]);
            gambleDataJson[JSONKEY_TREASURE_NEXT_VIP]       = toInt(jsonObj["vip_next_open_time"   ]);
            ZendeNex.ScheduleTimer(JSONKEY_TREASURE_NEXT,     0);
            ZendeNex.ScheduleTimer(JSONKEY_TREASURE_NEXT_VIP, 0);
            saveGamble();
            callback(true);
            break;
        case ACTION_TREASURE_OPEN:
            // The reward is read as a long; the normal branch stores it through toInt, the VIP
            // branch stores it unchanged.
            long bonus  = toLong(jsonObj["bonus"]);
            string type = (string)paramStamp["type"];
            string timerName    = JSONKEY_TREASURE_NEXT;
            switch(type){
            case "normal":
                gambleDataJson[JSONKEY_TREASURE_COIN]   = toInt(bonus);
                gambleDataJson[JSONKEY_TREASURE_NEXT]   = toInt(jsonObj["next_open_time"]);
                break;
            case "vip":
                gambleDataJson[JSONKEY_TREASURE_COIN_VIP]   = (bonus);
                gambleDataJson[JSONKEY_TREASURE_NEXT_VIP]   = toInt(jsonObj["next_open_time"]);
                timerName = JSONKEY_TREASURE_NEXT_VIP;
                break;
            }
            // The cache and timer are updated and saved before the bonus check, so a zero bonus
            // still leaves the new next-open time in place.
            ZendeNex.ScheduleTimer(timerName, 0);
            saveGamble();
            // A zero bonus is reported as ERROR_TREASURE_COOLDOWN, which shows the
            // data-not-in-sync popup instead of reporting success.
            if(bonus == 0){
                onHttpRequestFailedWithError(-1, ERROR_TREASURE_COOLDOWN);
            }
            else{
                callback(true);
            }
            break;
        case ACTION_RANKING:
            // "data" holds JSON text that is decoded a second time; toString gives an empty string
            // unless it is a string, int or float.
            Hashtable all = (Hashtable)JSON.JsonDecode(toString(jsonObj["data"]));
            titleRanking    = parseRankingData((Hashtable)all["title"     ]);
            winRanking      = parseRankingData((Hashtable)all["win_count" ]);
            playRanking     = parseRankingData((Hashtable)all["play_count"]);
            coinRanking     = parseRankingData((Hashtable)all["coin"      ]);
            diamondRanking  = parseRankingData((Hashtable)all["gem"       ]);
            callback(true);
            break;
        case ACTION_INVITE_INFO:
            gambleDataJson[JSONKEY_INVITE_CODE]     = toString(jsonObj[       JSONKEY_INVITE_CODE]);
            gambleDataJson[JSONKEY_INVITE_ALREADY]  = toBool(  jsonObj[       "is_invited"]);
            gambleDataJson[JSONKEY_INVITE_REWARD]   = toInt(   jsonObj[       "unclaimed_count"]);
            gambleDataJson[JSONKEY_INVITE_EXTRA]    = toInt(   jsonObj[       "invite_extra_count"]);
            
            // friend_list is also JSON text decoded a second time into a list of objects.
            ArrayList friendsJson   = (ArrayList)JSON.JsonDecode(toString(jsonObj["friend_list"]));
            inviteFriends = new Friend[friendsJson.Count];
            for(int i = 0; i < inviteFriends.Length; ++i){
                Hashtable friendData    = (Hashtable)friendsJson[i];
                inviteFriends[i] = new Friend();
                inviteFriends[i].name   = toString(friendData[       "name"]);
                string tempURL          = toString(friendData[       "avatar"]);
                // Only avatars starting with "http" are kept; any other value, including an empty
                // one, becomes null.
                inviteFriends[i].imageURL = (tempURL.StartsWith("http") ? tempURL : null);
                inviteFriends[i].coin   = toLong(  friendData[       "coin"]);
                inviteFriends[i].title  = toInt(   friendData[       "title"]);
                inviteFriends[i].titleLevel  = toInt(   friendData[       "title_level"]);
                inviteFriends[i].plays  = toInt(   friendData[       "play_count"]);
                inviteFriends[i].wins   = toInt(   friendData[       "win_count"]);
                inviteFriends[i].headFrame = toString(friendData["avatar_frame"]);
                inviteFriends[i].coin_Level = toInt(   friendData[       "coin_level"]);
            }

            callback(true);
            break;
        case ACTION_INVITE_SEND:
            callback(true);
            break;
        case ACTION_INVITE_RECEIVE:
            // Redeeming clears the unclaimed count locally and stores the server's redeemed count.
            gambleDataJson[JSONKEY_INVITE_REWARD] = 0;
            gambleDataJson[JSONKEY_INVITE_RECEIVE] = toInt(jsonObj["redeem_count"]);
            callback(true);
            break;
        case ACTION_INVITE_EXTRA_RECEIVE:
            callback(true);
            break;
        case ACTION_RANDOM_USER:
            // rand_users is JSON text decoded into a list; each entry fills only four Friend
            // fields.
            ArrayList randosJson   = (ArrayList)JSON.JsonDecode(toString(jsonObj["rand_users"]));
            randomUsers = new Friend[randosJson.Count];
            for(int i = 0; i < randomUsers.Length; ++i){
                Hashtable data              = (Hashtable)randosJson[i];
                randomUsers[i] = new Friend();
                randomUsers[i].name         = toString(data[       "name"]);
                string tempURL              = toString(data[       "avatar"]);
                randomUsers[i].imageURL     = (tempURL.StartsWith("http") ? tempURL : null);
                randomUsers[i].titleLevel   = toInt(   data[       "title_level"]);
                randomUsers[i].headFrame    = toString(data[       "avatar_frame"]);
            }
            
            callback(true);
            break;
        }
    }

    /// <summary>
    /// Entry point for ZendeNex failures; the server's error string is fetched here so both error
    /// sources share one handler.
    /// </summary>
    private void onHttpRequestFailed(int error_code){
        onHttpRequestFailedWithError(error_code, ZendeNex.GetServerErrorCode());
    }

    private void onHttpRequestFailedWithError(int error_code, string serverError) {
        if(behavior != null) {
            behavior.SetConnectingAnimation(false);
        }

        // errorStamp is reset so a server-string error does not act on the code left from an
        // earlier failure; it is set to the real code only when no server string matched.
        errorStamp = -1;
        serverErrorStamp = serverError;

        string message      = null;
        string[] buttons    = null;
        // Known server strings choose the popup first; purchase errors quit at once with no popup
        // and no callback.
        switch(serverError) {
        case ERROR_SUGGEST_UPDATE:
            message = getMessage(TEXT_SUGGEST_UPDATE);
            buttons = new string[]{TEXT_BUTTON_UPDATE_LATER, TEXT_BUTTON_UPDATE};
            break;
        case ERROR_SIGNIN_FAILED:
        case ERROR_TREASURE_COOLDOWN:
        case ERROR_INVITE_CODE:
        case ERROR_INVITE_REWARD:
        case ERROR_INVITE_EXTRA_REWARD:
            message = getMessage(TEXT_DATA_NOT_SYNC);
            buttons = new string[]{TEXT_BUTTON_OK};
            break;
        case ERROR_PURCHASE_VERIFY:
        case ERROR_PURCHASE_DUPLICATE:
            errorQuit();
            return;
        }
        if(message == null){
            errorStamp = error_code;
            // An ignored code skips the popup but still runs onPopupBack(0); for the no-network
            // code that means the Retry path, which restarts checkVersion rather than reporting
            // false.
            if(containsIgnore(error_code)){
                onPopupBack(0);
                return;
            }
            switch(error_code){
            // none internet
            case ZendeNex.ERROR_CODE_NETWORK_NOT_REACHABLE:
                message = getMessage(TEXT_ERROR_NO_NETWORK);
                buttons = new string[]{TEXT_BUTTON_RETRY, TEXT_BUTTON_CLOSE};
                break;
            // time out
            case ZendeNex.ERROR_CODE_TIME_OUT:
                message = getMessage(TEXT_ERROR_TIME_OUT);
                buttons = new string[]{TEXT_BUTTON_OK};
                break;
            // old version
            case ZendeNex.ERROR_CODE_OLDER_VERSION:
                message = getMessage(TEXT_ERROR_OLD_VERSION);
                buttons = new string[]{TEXT_BUTTON_OK};
                break;
            case ZendeNex.ERROR_CODE_ACCESS_FAILED:
                message = getMessage(TEXT_ERROR_CONNECTING);
                buttons = new string[]{TEXT_BUTTON_OK};
                break;
            case ZendeNex.ERROR_CODE_MAINTAINING:
                message = getMessage(TEXT_ERROR_MAINTAINING);
                buttons = new string[]{TEXT_BUTTON_OK};
                break;
            // uid or session_id isn't exist
            case ZendeNex.ERROR_CODE_ID_CHANGED:
                message = getMessage(TEXT_ERROR_ID);
                buttons = new string[]{TEXT_BUTTON_OK};
                break;
            // something other error
            case ZendeNex.ERROR_CODE_ACCOUNT_FAILED:
                message = getMessage(TEXT_ERROR_ACCOUNT);
                buttons = new string[]{TEXT_BUTTON_OK};
                break;
            // irregular value
            case ZendeNex.ERROR_CODE_IRREGULAR:
                // The irregular-value popup fills its "[value]" placeholder with the uid and the
                // server error code on two lines.
                string value = "uid: "+ ZendeNex.GetUID() + "\ncode: " + ZendeNex.GetServerErrorCode();
                message = getMessage(TEXT_ERROR_IRREGULAR).Replace("[value]", value);
                buttons = new string[]{TEXT_BUTTON_OK};
                break;
            // any other code has no popup and reports failure, as onPopupBack does for it
            default:
                onPopupBack(0);
                return;
            }
        }
        // Each popup gets a fresh array, so replacing ids with localized text in place is fine.
        for(int i = 0; i < buttons.Length; ++i) {
            buttons[i] = getMessage(buttons[i]);
        }
        // With no behavior to show the popup, the first button is taken as chosen.
        if(behavior != null){
            behavior.PopupMessage(message, buttons, gameObject, "onPopupBack");
        }
        else{
            onPopupBack(0);
        }
    }

    /// <summary>
    /// serverErrorStamp is checked first: for a suggested update, 0 continues into server init, 1
    /// opens the app URL and quits, and any other value does nothing, not even a callback.
    /// </summary>
    private void onPopupBack(int selection){
        switch(serverErrorStamp) {
        case ERROR_SUGGEST_UPDATE:
            if(selection == 0) {
                initServerData();
            }
            else if(selection == 1) {
                if(ZendeNex.DEV_DEBUG){
                    Debug.Log("update version url = " + ZendeNex.GetAppURL(null));
                }
                Application.OpenURL(ZendeNex.GetAppURL(null));
                errorQuit();
            }
            return;
        }
        // For the remaining codes: no-network retries with 0 or quits otherwise; id-changed clears
        // the uploaded game data, logs out and quits; account failure logs out and quits; older
        // version opens the app URL and quits; irregular quits. Everything else, including
        // server-string errors and codes with no popup, reports false.
        switch(errorStamp){
        case ZendeNex.ERROR_CODE_NETWORK_NOT_REACHABLE:
            if(selection == 0){
                checkVersion();
            }
            else{
                errorQuit();
            }
            return;
        case ZendeNex.ERROR_CODE_ID_CHANGED:
            ZendeNex.UploadGameData(null, -1, -1, -1, -1, null);
            errorLogoutAndDelete();
            return;
        case ZendeNex.ERROR_CODE_ACCOUNT_FAILED:
            errorLogoutAndDelete();
            return;

        case ZendeNex.ERROR_CODE_OLDER_VERSION:
            if(ZendeNex.DEV_DEBUG){
                Debug.Log("update version url = " + ZendeNex.GetAppURL(null));
            }
            Application.OpenURL(ZendeNex.GetAppURL(null));
            errorQuit();
            return;

        case ZendeNex.ERROR_CODE_MAINTAINING:
        case ZendeNex.ERROR_CODE_ACCESS_FAILED:
        case ZendeNex.ERROR_CODE_TIME_OUT:
            break;

        case ZendeNex.ERROR_CODE_IRREGULAR:
            errorQuit();
            return;
        }
        callback(false);
    }

    /// <summary>
    /// Linear scan of the caller's list; a null list ignores nothing.
    /// </summary>
    private bool containsIgnore(int error) {
        if(ignorePopupHttpErrors == null){
            return false;
        }
        for(int i = 0; i < ignorePopupHttpErrors.Length; ++i) {
            if(error == ignorePopupHttpErrors[i]) {
                return true;   
            }
        }
        return false;
    }

    /// <summary>
    /// Unbinds the login before quitting.
    /// </summary>
    private void errorLogoutAndDelete(){
        ZendeNex.LogoutAndUnbind();
        errorQuit();
    }

    private void errorQuit(){
        if(ZendeNex.DEV_DEBUG){
            Debug.Log("Application.Quit()");
        }
        Application.Quit();
    }

    /// <summary>
    /// Expects "rank", "value" and "list", where list is already a decoded array rather than JSON
    /// text. Ranking.Data is a struct, so each field is written directly into the array element.
    /// </summary>
    private Ranking parseRankingData(Hashtable jsonObj){
        Ranking result = new Ranking();
        result.myRanking    = toInt(   jsonObj[       "rank" ]);
        result.myValue      = toLong(  jsonObj[       "value"]);
        ArrayList jsonRanks = (ArrayList)jsonObj[     "list"];
        result.rankingDatas = new Ranking.Data[jsonRanks.Count];
        for(int i = 0; i < result.rankingDatas.Length; ++i){
            Hashtable rankData       = (Hashtable)jsonRanks[i];
            result.rankingDatas[i].uid   = toInt(   rankData[       "uid"        ]);
            result.rankingDatas[i].name  = toString(rankData[       "name"       ]);
            string tempURL               = toString(rankData[       "avatar"     ]);
            result.rankingDatas[i].imageURL = (tempURL.StartsWith("http") ? tempURL : null);
            result.rankingDatas[i].title = toInt(   rankData[       "title"      ]);
            result.rankingDatas[i].titleLevel = toInt(   rankData[       "title_level"]);
            result.rankingDatas[i].value = toLong(  rankData[       "value"      ]);
            result.rankingDatas[i].playCount = toInt(   rankData[       "play_count" ]);
            result.rankingDatas[i].winCount  = toInt(   rankData[       "win_count"  ]);
            result.rankingDatas[i].coin  = toLong(   rankData[       "coin"  ]);
            result.rankingDatas[i].headFrame = toString(rankData[       "avatar_frame"  ]);
            result.rankingDatas[i].coin_Level  = toInt(   rankData[       "coin_level"  ]);
        }
        return result;
    }
    #endregion

    #region Member
    /// <summary>
    /// behavior, listener and callbackOnSuccess are overwritten by every static entry point and
    /// shared by whichever request is in flight.
    /// </summary>
    private IBehavior       behavior;
    private GameObject      listener;
    private string          callbackOnSuccess;
    /// <summary>
    /// The last request sent through httpRequest, read when sending after the delay and when
    /// routing the reply.
    /// </summary>
    private Hashtable       paramStamp;
    /// <summary>
    /// errorStamp and serverErrorStamp carry the failure from onHttpRequestFailedWithError across
    /// the popup to onPopupBack.
    /// </summary>
    private int             errorStamp;
    private string          serverErrorStamp;
    private string          userNameUploadStamp;
    private Hashtable       textDataJson;
    /// <summary>
    /// Cache behind the static getters; loaded from PlayerPrefs in init and saved by saveGamble.
    /// </summary>
    private Hashtable       gambleDataJson;
    private Ranking         titleRanking;
    private Ranking         winRanking;
    private Ranking         playRanking;
    private Ranking         coinRanking;
    private Ranking         diamondRanking;
    private Friend[]        inviteFriends;
    private Friend[]        randomUsers;
    /// <summary>
    /// HTTP error codes for which the caller wants no popup; null means none.
    /// </summary>
    private int[]           ignorePopupHttpErrors;
    #endregion

    #region Data Conversion
    /// <summary>
    /// Null gives 0; a string goes through Int32.Parse, which throws on non-numeric text; any other
    /// non-null value goes through Convert.ToInt32, so a double 12.7 becomes 13 and 2.5 becomes 2.
    /// </summary>
    private int toInt(object value){
        if(value == null){
            return 0;
        }
        if(value is string){
            return Int32.Parse((string)value);
        }
        if(value is object){
            return Convert.ToInt32(value);
        }
        if(value is int){
            return (int)value;
        }
        if(value is float){
            return (int)(float)value;
        }
        Debug.Log("value is not a correct int type = " + value);
        return 0;
    }

    /// <summary>
    /// Same rules as toInt but 64-bit: null gives 0, strings use Int64.Parse, and other non-null
    /// values use Convert.ToInt64.
    /// </summary>
    private long toLong(object value){
        if(value == null){
            return 0L;
        }
        if(value is string){
            return Int64.Parse((string)value);
        }
        if(value is object){
            return Convert.ToInt64(value);
        }
        if(value is int){
            return (int)value;
        }
        if(value is long){
            return (long)value;
        }
        if(value is float){
            return (long)(float)value;
        }
        Debug.Log("value is not a correct long type = " + value);
        return 0L;
    }

    /// <summary>
    /// Null gives 0; strings are parsed with float.Parse, ints and floats are converted, and any
    /// other type is logged and gives 0.
    /// </summary>
    private float toFloat(object value){
        if(value == null){
            return 0f;
        }
        if(value is string){
            return float.Parse((string)value);
        }
        if(value is int){
            return (int)value;
        }
        if(value is float){
            return (float)value;
        }
        Debug.Log("value is not a correct float type = " + value);
        return 0;
    }

    /// <summary>
    /// Only a real bool or the exact string "true" gives true; "True", 1 or any other value is
    /// false, with a log line for non-bool, non-string types.
    /// </summary>
    private bool toBool(object value){
        if(value == null){
            return false;
        }
        if(value is bool){
            return (bool)value;
        }
        if(value is string){
            return ((string)value == "true" ? true : false);
        }
        Debug.Log("value is not a correct bool type = " + value);
        return false;
    }

    /// <summary>
    /// Strings pass through, ints and floats are formatted, and any other type such as a long,
    /// double or decoded object is logged and gives an empty string.
    /// </summary>
    private string toString(object value){
        if(value == null){
            return string.Empty;
        }
        if(value is string){
            return (string)value;
        }
        if(value is int){
            return value.ToString();
        }
        if(value is float){
            return value.ToString();
        }
        Debug.Log("value is not a correct string type = " + value);
        return string.Empty;
    }
    #endregion
}
