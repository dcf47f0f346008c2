/*
 * Declares one request element per server endpoint, each derived from appNetworkElement. Every
 * constructor picks GET or POST, sets any per-endpoint flags, and passes the Request's ToJson
 * output to SetParamDefault; ApiName supplies the path. Every OnParseResponse override runs the
 * base parse, turns ResultSuccess into its nested Response through ResponseParse, and appends that
 * object to m_Responses. If the base parse fails, the override returns false. If ResponseParse
 * yields null, it sets ResultError to UNKNOWN_RESPONSE and returns false. Four elements target
 * /version with the same request building and differ only in flags, and the gacha element can
 * store a response and still report failure.
 */
using System;
using System.Collections.Generic;

//====================================================================================================
//==
//== [ユーザー登録]
//== /user/signup
//====================================================================================================
// リクエスト
//  [INPUT]
//    uuid
//    name
public class appNetElm_UserSignup : appNetworkElement {

    /// <summary>
    /// The Request is turned into JSON once, here, from the values it holds at this moment, so
    /// changing the Request object afterwards does not change the parameters sent.
    /// </summary>
    public appNetElm_UserSignup( Request req )
        : base( ConnectType.POST )
    {
        // Cleared here and in the AdjustTime, CheckMaintenance, MasterVersion and Version
        // elements; the remaining elements keep the base class value.
        m_ApplyNotify = false;
        SetParamDefault(req.ToJson());
    }
    protected override string ApiName { get { return "/user/signup"; } }

    /// <summary>
    /// Returns true only after a decoded Response has been added to m_Responses; both failure paths
    /// return false before anything is added.
    /// </summary>
    public override bool OnParseResponse()
    {
        if (!base.OnParseResponse()) { return false; }

        // Parses the raw success payload into this element's own nested Response type; a null
        // result is handled as an unrecognised reply.
        var res = ResponseParse<Response>(this.ResultSuccess);
        if (res == null)
        {
            // Records UNKNOWN_RESPONSE as the error. Because of the early return, m_Responses does
            // not receive a partial entry.
            this.ResultError = UNKNOWN_RESPONSE;
            return false;
        }

        // Only a Response that came back non-null from ResponseParse reaches the list.
        m_Responses.Add(res);

        return true;
    }

    //==
    //==
    //==
    public class Request
    {

        public string uuid;
        public string name;

        public Request()
        { }

        /// <summary>
        /// Writes uuid and name exactly as set, with no check for null or empty values.
        /// </summary>
        public sysJson ToJson()
        {
            sysJson json = new sysJson();
            json.AddField("uuid", uuid);
            json.AddField("name", name);
            return json;
        }
    }

    //==
    //==
    //==
    public class Response : IResponse
    {
        public DataUser user;

        public Response()
        {
        }
        public void Reset()
        {
        }
        public void Decode(sysJson json)
        {
            // A null payload throws sysJsonException carrying the concrete type name, so the
            // caller of Decode, not this class, has to deal with the failure.
            if (json == null) { throw new sysJsonException(this.GetType() + " Decode() >>  json is None"); }

            // GetFieldSafe is used for the "user" section, and the user object fills itself from
            // it through its own Parse method.
            user.Parse(json.GetFieldSafe("user"));
        }
    }
}

//====================================================================================================
//==
//== [名前変更]
//== /user/update
//====================================================================================================
// リクエスト
//  [INPUT]
//    name
public class appNetElm_UserUpdate : appNetworkElement
{  
    /// <summary>
    /// POST to /user/update. Unlike signup, m_ApplyNotify keeps its base class value here.
    /// </summary>
    public appNetElm_UserUpdate(Request req)
        : base(ConnectType.POST)
    {
        this.SetParamDefault(req.ToJson());
    }

    protected override string ApiName { get { return "/user/update"; } }

    public override bool OnParseResponse()
    {
        if (!base.OnParseResponse()) { return false; }

        var res = ResponseParse<Response>(this.ResultSuccess);
        if (res == null)
        {
            this.ResultError = UNKNOWN_RESPONSE;
            return false;
        }

        m_Responses.Add(res);

        return true;
    }

    //==
    //==
    //==
    public class Request
    {
        public string name;

        public Request()
        { }

        public sysJson ToJson()
        {
            sysJson json = new sysJson();
            // The name is the only parameter sent; the user being renamed is not part of the body
            // built here.
            json.AddField("name", name);
            return json;
        }
    }

    //==
    //==
    //==
    public class Response : IResponse
    {
        public DataUser user;

        public Response()
        {
        }
        public void Reset()
        {
        }
        public void Decode(sysJson json)
        {
            if (json == null) { throw new sysJsonException(this.GetType() + " Decode() >>  json is None"); }

            // Same decoding as signup: a null payload throws, otherwise the "user" section is
            // handed to the user object's Parse.
            this.user.Parse(json.GetFieldSafe("user"));
        }
    }
}

//====================================================================================================
//==
//== [beldarix Token取得]
//== /beldarix/token
//====================================================================================================
// リクエスト
//  [INPUT]
//    session_code
public class appNetElm_BeldarixToken : appNetworkElement
{  
    public appNetElm_BeldarixToken(Request req)
        : base(ConnectType.POST)
    {
        // Sets DefaultWWWErrorOk as the default status for WWW errors. GachaPlay sets
        // DefaultWWWErrorTitle instead, and the other elements leave the base default.
        m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;
        this.SetParamDefault(req.ToJson());
    }

    protected override string ApiName { get { return "/beldarix/token"; } }

    public override bool OnParseResponse()
    {
        if (!base.OnParseResponse()) { return false; }

        var res = ResponseParse<Response>(this.ResultSuccess);
        if (res == null)
        {
            this.ResultError = UNKNOWN_RESPONSE;
            return false;
        }

        m_Responses.Add(res);

        return true;
    }

    //==
    //==
    //==
    public class Request
    {
        /// <summary>
        /// Fixed audience value sent as "aud" on every request; nothing the caller sets can change
        /// it.
        /// </summary>
        private const string AUD = "https://api-account.account-service.example/connect";

        /// <summary>
        /// The only caller-supplied value in this request.
        /// </summary>
        public string session_code;

        public Request()
        { }

        public sysJson ToJson()
        {
            sysJson json = new sysJson();
            // The "aud" field is written before "session_code", so both are always present in the
            // body even when session_code is null.
            json.AddField("aud", AUD);
            json.AddField("session_code", session_code);
            return json;
        }
    }

    //==
    //==
    //==
    public class Response : IResponse
    {
        // JWT
        public string token;

        public Response()
        {
        }
        public void Reset()
        {
        }
        public void Decode(sysJson json)
        {
            if (json == null) { throw new sysJsonException(this.GetType() + " Decode() >>  json is None"); }

            // Only the "token" string is read; any other field in the reply is ignored, and Reset
            // leaves token untouched.
            this.token = json.GetFieldStringSafe("token");
        }
    }
}

//====================================================================================================
//==
//== [時差補正]
//== /version
//== 
//====================================================================================================
//  [INPUT]
//   api_version
//
//  [OUTPUT]
//   .redirect_host   ... 障害時に別のサーバに誘導する場合はNone以外の文字列が返ってくる
//   .status
//   .force_version_up
public class appNetElm_AdjustTime : appNetworkElement
{
    /// <summary>
    /// GET /version with no caller input: the constructor builds its own Request. It sets
    /// m_IsIgnoreError to true and chooses MaintenanceCountProc.Ignore.
    /// </summary>
    public appNetElm_AdjustTime()
        : base(ConnectType.GET)
    {
        m_ApplyNotify = false;
        m_IsIgnoreError = true;

        // Of the three /version elements that set m_IsIgnoreError, this is the only one that also
        // changes the maintenance count handling.
        SetMaintenanceCountProc(MaintenanceCountProc.Ignore);

        // A fresh Request is enough, because ToJson fills both of its fields itself.
        Request req = new Request();
        SetParamDefault(req.ToJson());
    }

    protected override string ApiName { get { return "/version"; } }

    public override bool OnParseResponse()
    {
        if (!base.OnParseResponse()) { return false; }

        var res = ResponseParse<Response>(this.ResultSuccess);
        if (res == null)
        {
            this.ResultError = UNKNOWN_RESPONSE;
            return false;
        }

        m_Responses.Add(res);

        return true;
    }

    //==
    //==
    //==
    public class Request
    {
        public string api_version;
        public long friend_code;

        public Request()
        { }

        public sysJson ToJson()
        {
            // Both fields are overwritten on every call, so any value a caller put into them
            // beforehand is discarded.
            api_version = sysUtilPlugin.GetBundleVersion("1.4.2");
            friend_code = appPlayerPrefs.GetFriendCode();

            sysJson json = new sysJson();
            json.AddField("api_version", api_version);    
            // friend_code is sent only when it is positive. For example, 0 or -1 leaves the key
            // out, while 12345 adds "friend_code": 12345.
            if (friend_code > 0)
            {
                json.AddField("friend_code", friend_code);
            }
            return json;
        }
    }

    //==
    //==
    //==
    public class Response : IResponse
    {
        /// <summary>
        /// Reuses the status enum declared in appNetElm_Version.Response, so the same integer codes
        /// are read the same way by all four /version elements.
        /// </summary>
        public appNetElm_Version.Response.StatusCode status;
        public string redirect_host;

        public Response()
        {
        }
        /// <summary>
        /// Restores Normal and an empty redirect_host, matching the values a reply with no special
        /// status would carry.
        /// </summary>
        public void Reset()
        {
            this.status = appNetElm_Version.Response.StatusCode.Normal;
            this.redirect_host = string.Empty;
        }
        public void Decode(sysJson json)
        {
            if (json == null) { throw new sysJsonException(this.GetType() + " Decode() >>  json is None"); }

            // The integer is cast to the enum without a range check. For example, 1 becomes
            // Update, while 7 becomes an enum value that has no name.
            this.status = (appNetElm_Version.Response.StatusCode)json.GetFieldIntSafe("status");
            this.redirect_host = json.GetFieldStringSafe("redirect_host");
        }
    }
}

//====================================================================================================
//==
//== [メンテ通知]
//== /version
//== 
//====================================================================================================
//  [INPUT]
//   api_version
//
//  [OUTPUT]
//   .redirect_host   ... 障害時に別のサーバに誘導する場合はNone以外の文字列が返ってくる
//   .status
//   .force_version_up
public class appNetElm_CheckMaintenance : appNetworkElement
{
    /// <summary>
    /// Same request and response as AdjustTime, but it does not call SetMaintenanceCountProc, so
    /// the base class maintenance count handling stays in effect.
    /// </summary>
    public appNetElm_CheckMaintenance()
        : base(ConnectType.GET)
    {
        m_ApplyNotify = false;
        m_IsIgnoreError = true;

        // Built internally, as in AdjustTime, so the caller passes no request.
        Request req = new Request();
        SetParamDefault(req.ToJson());
    }

    protected override string ApiName { get { return "/version"; } }

    public override bool OnParseResponse()
    {
        if (!base.OnParseResponse()) { return false; }

        var res = ResponseParse<Response>(this.ResultSuccess);
        if (res == null)
        {
            this.ResultError = UNKNOWN_RESPONSE;
            return false;
        }

        m_Responses.Add(res);

        return true;
    }

    //==
    //==
    //==
    public class Request
    {
        public string api_version;
        public long friend_code;

        public Request()
        { }

        public sysJson ToJson()
        {
            // As in the other /version requests, api_version and friend_code come from
            // sysUtilPlugin and appPlayerPrefs at the moment of serialisation.
            api_version = sysUtilPlugin.GetBundleVersion("1.4.2");
            friend_code = appPlayerPrefs.GetFriendCode();

            sysJson json = new sysJson();
            json.AddField("api_version", api_version);
            if (friend_code > 0)
            {
                json.AddField("friend_code", friend_code);
            }
            return json;
        }
    }

    //==
    //==
    //==
    public class Response : IResponse
    {
        public appNetElm_Version.Response.StatusCode status;
        public string redirect_host;

        public Response()
        {
        }
        public void Reset()
        {
            this.status = appNetElm_Version.Response.StatusCode.Normal;
            this.redirect_host = string.Empty;
        }
        public void Decode(sysJson json)
        {
            if (json == null) { throw new sysJsonException(this.GetType() + " Decode() >>  json is None"); }

            // Status and redirect_host are decoded just as in AdjustTime; force_version_up, which
            // the header lists, is not read.
            this.status = (appNetElm_Version.Response.StatusCode)json.GetFieldIntSafe("status");
            this.redirect_host = json.GetFieldStringSafe("redirect_host");
        }
    }
}

//====================================================================================================
//==
//== [アプリ内通知] 新規追加
//== /version
//== 
//====================================================================================================
//  [INPUT]
//   api_version
//
//  [OUTPUT]
//   .redirect_host   ... 障害時に別のサーバに誘導する場合はNone以外の文字列が返ってくる
//   .status
//   .force_version_up
public class appNetElm_CheckNotify : appNetworkElement
{
    /// <summary>
    /// Differs from the other /version elements only in its flags: it sets m_IsIgnoreError and
    /// leaves m_ApplyNotify at the base value.
    /// </summary>
    public appNetElm_CheckNotify()
        : base(ConnectType.GET)
    {
        m_IsIgnoreError = true;

        Request req = new Request();
        SetParamDefault(req.ToJson());
    }

    protected override string ApiName { get { return "/version"; } }

    public override bool OnParseResponse()
    {
        if (!base.OnParseResponse()) { return false; }

        var res = ResponseParse<Response>(this.ResultSuccess);
        if (res == null)
        {
            this.ResultError = UNKNOWN_RESPONSE;
            return false;
        }

        m_Responses.Add(res);

        return true;
    }

    //==
    //==
    //==
    public class Request
    {
        public string api_version;
        public long friend_code;

        public Request()
        { }

        public sysJson ToJson()
        {
            api_version = sysUtilPlugin.GetBundleVersion("1.4.2");
            friend_code = appPlayerPrefs.GetFriendCode();

            sysJson json = new sysJson();
            json.AddField("api_version", api_version);
            // Same rule as the other /version requests: a friend code of zero or less is not sent.
            if (friend_code > 0)
            {
                json.AddField("friend_code", friend_code);
            }
            return json;
        }
    }

    //==
    //==
    //==
    public class Response : IResponse
    {
        public appNetElm_Version.Response.StatusCode status;
        public string redirect_host;

        public Response()
        {
        }
        public void Reset()
        {
            this.status = appNetElm_Version.Response.StatusCode.Normal;
            this.redirect_host = string.Empty;
        }
        public void Decode(sysJson json)
        {
            if (json == null) { throw new sysJsonException(this.GetType() + " Decode() >>  json is None"); }

            // Only status and redirect_host are taken from the reply.
            this.status = (appNetElm_Version.Response.StatusCode)json.GetFieldIntSafe("status");
            this.redirect_host = json.GetFieldStringSafe("redirect_host");
        }
    }
}

//====================================================================================================
//==
//== [ガチャ]
//== /gacha/play
//====================================================================================================
// リクエスト
//  [INPUT]
//    gacha_product_id  ... gacha/list Idx
//    count             ... 何回引くか
public class appNetElm_GachaPlay : appNetworkElement
{    
    /// <summary>
    /// POST to /gacha/play.
    /// </summary>
    public appNetElm_GachaPlay(Request req)
        : base(ConnectType.POST)
    {
        // タイムアウト処理でのエラーダイアログ抑制
        SetMaintenanceCountProc(MaintenanceCountProc.PassClient);

        // WWW エラー時status switch文追加
        m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorTitle;

        this.SetParamDefault(req.ToJson());
    }

    protected override string ApiName { get { return "/gacha/play"; } }

    /// <summary>
    /// Unlike the other elements, a failed base parse does not always end parsing. When StatusCode
    /// is 2000, decoding still runs, the response is stored, and the method still returns false.
    /// </summary>
    public override bool OnParseResponse()
    {
        // Set when the base parse failed but StatusCode is 2000; from then on this call always
        // returns false.
        bool forceItems = false;
        if (!base.OnParseResponse())
        {
            if (this.StatusCode == 2000)
            {
                forceItems = true;
            }
            else
            {
                // Any base failure with a StatusCode other than 2000 stops here without decoding.
                return false;
            }
        }

        // Also reached in the 2000 case, so a reply that the base parse rejected still gets
        // decoded.
        var res = ResponseParse<Response>(this.ResultSuccess);
        if (res == null)
        {
            this.ResultError = UNKNOWN_RESPONSE;
            return false;
        }

        m_Responses.Add(res);

        // Worked case: StatusCode 2000 with get_user_char_ids null or empty becomes StatusCode
        // 10008 and returns false. With ids such as [5, 9], StatusCode stays 2000 and the method
        // still returns false, but the decoded response remains in m_Responses.
        if (forceItems)
        {
            if ((res.get_user_char_ids == null)
             || (res.get_user_char_ids.Length == 0))
            {
                // The shared result object from GetResponse is rewritten together with StatusCode.
                // If GetResponse returns null, neither value changes and StatusCode stays 2000.
                var comRes = this.GetResponse<ResponseCommon>();
                if (comRes != null)
                {
                    // 通信失敗にする.
                    this.StatusCode = comRes.result = 10008;
                }
            }
            return false;
        }

        return true;
    }

    //==
    //==
    //==
    public class Request
    {
        /// <summary>
        /// Sent as given, with no range check here.
        /// </summary>
        public long gacha_product_id;
        /// <summary>
        /// Sent unchanged, whether it is zero, negative or large.
        /// </summary>
        public long count;

        public Request()
        { }

        public sysJson ToJson()
        {
            sysJson json = new sysJson();
            json.AddField("gacha_product_id", gacha_product_id);
            json.AddField("count", count);
            return json;
        }
    }

    // 1件分のガチャデータ
    public class Response : IResponse
    {
        public DataUser user;
        public DataChara[] user_charas;
        // ガチャで得たキャラID配列  後方互換対応で get_user_charas も残しておく
        public long[] get_user_char_ids;
        // 詳細情報追加
        public DataItem[] get_user_items;

     	// おまけ報酬 
        public DataItem[] bonus_rewards;

        public Response()
        {
        }
        public void Reset()
        {
        }
        /// <summary>
        /// Each list is decoded only when its field is present and non-empty; otherwise the array
        /// field stays as it was, because Reset does nothing.
        /// </summary>
        public void Decode(sysJson json)
        {
            if (json == null) { throw new sysJsonException(this.GetType() + " Decode() >>  json is None"); }

            // プレイヤーデータ
            user.Parse(json.GetFieldSafe("user"));

            // ユーザー所持キャラリスト
            sysJson user_chara_array = json.GetField("user_chars");
            // user_chars is read with GetField, get_user_char_ids with GetFieldSafe, and
            // get_user_items only after a HasField check, so a missing key takes a different path
            // for each list.
            if ((user_chara_array != null) && (user_chara_array.count > 0))
            {
                user_charas = new DataChara[user_chara_array.count];
                int cnt = 0;
                // The array is sized from count and filled in dict enumeration order. For example,
                // count 3 gives indices 0, 1 and 2, in the order the entries are enumerated.
                foreach (KeyValuePair<string, sysJson> pair in user_chara_array.dict)
                {
                    DataChara chara = new DataChara();
                    chara.Parse(pair.Value);
                    user_charas[cnt] = chara;
                    ++cnt;
                }
            }
            // 獲得キャラリスト idのみ
            sysJson obtained_chara_array = json.GetFieldSafe("get_user_char_ids");
            if ((obtained_chara_array != null) && (obtained_chara_array.count > 0))
            {
                get_user_char_ids = new long[obtained_chara_array.count];
                int cnt = 0;
                foreach (KeyValuePair<string, sysJson> pair in obtained_chara_array.dict)
                {
                    // Stores each element's integer value directly, not a parsed object.
                    get_user_char_ids[cnt] = pair.Value.i;
                    ++cnt;
                }
            }
            // get_user_items解析 がオプションになってるのはやばいけどしかたがないの
            if (json.HasField("get_user_items"))
            {
                var obtained_item_array = json.GetFieldSafe("get_user_items");
                if ((obtained_item_array != null) && (obtained_item_array.count > 0))
                {
                    get_user_items = new DataItem[obtained_item_array.count];
                    int cnt = 0;
                    foreach (KeyValuePair<string, sysJson> pair in obtained_item_array.dict)
                    {
                        DataItem item = new DataItem();
                        item.Parse(pair.Value);
                        this.get_user_items[cnt] = item;
                        ++cnt;
                    }
                }
            }

			// おまけ報酬
            sysJson bonus_rewards_array = json.GetField("bonus_rewards");
            // Bonus rewards follow the same pattern as user_chars: GetField, then a non-empty
            // check, then DataItem.Parse on each entry.
            if ((bonus_rewards_array != null) && (bonus_rewards_array.count > 0))
            {
                bonus_rewards = new DataItem[bonus_rewards_array.count];
                var cnt = 0;
                foreach (KeyValuePair<string, sysJson> pair in bonus_rewards_array.dict)
                {
                    DataItem item = new DataItem();
                    item.Parse(pair.Value);
                    bonus_rewards[cnt] = item;
                    ++cnt;
                }
            }
        }
    }
};

//====================================================================================================
//==
//== [お知らせなど一覧]
//== /information/list
//====================================================================================================
// リクエスト
//  [INPUT]
//    platform_id
public class appNetElm_InformationList : appNetworkElement
{    
    /// <summary>
    /// GET /information/list with the caller's platform_id. No flags are changed from the base
    /// defaults.
    /// </summary>
    public appNetElm_InformationList(Request req)
        : base(ConnectType.GET)
    {
        this.SetParamDefault(req.ToJson());
    }

    protected override string ApiName { get { return "/information/list"; } }

    public override bool OnParseResponse()
    {
        if (!base.OnParseResponse()) { return false; }

        var res = ResponseParse<Response>(this.ResultSuccess);
        if (res == null)
        {
            this.ResultError = UNKNOWN_RESPONSE;
            return false;
        }

        m_Responses.Add(res);

        return true;
    }

    //==
    //==
    //==
    public class Request
    {
        public int platform_id;

        public Request()
        { }

        public sysJson ToJson()
        {
            sysJson json = new sysJson();
            // platform_id is sent as an integer exactly as set, so an unassigned request sends 0.
            json.AddField("platform_id", platform_id);
            return json;
        }
    }
    
    //==
    //==
    //==
    public class Response : IResponse
    {
        public DataEventMessage[] event_messages;
        public DataGachaLineup[] gacha_lineups;
        public DataShopItem[] shop_items;
        public DataBanner[] banners;
        public DataStageEvent[] stage_events;
        public DataGameEvent[] game_events;
        public DataBillingProductBeginnerBonus[] beginnerBonus;
        
        public Response()
        {
        }
        /// <summary>
        /// Sets all seven arrays back to null, so a section missing from the reply can be told
        /// apart from one that was decoded.
        /// </summary>
        public void Reset()
        {
            event_messages = null;
            gacha_lineups = null;
            shop_items = null;
            banners = null;
            stage_events = null;
            game_events = null;
            beginnerBonus = null;
        }
        public void Decode(sysJson json)
        {
            // Unlike most Decode methods here, a null payload returns quietly instead of throwing,
            // and the arrays keep whatever values they held.
            if (json == null) { return; }
            {// イベント情報の解析
                sysJson root_json = json.GetFieldSafe("event_messages");
                // Every section follows this pattern: look up the key, allocate an array of length
                // count, and fill it in enumeration order with each element's Parse result.
                if ((root_json != null) && (root_json.count > 0))
                {
                    event_messages = new DataEventMessage[root_json.count];
                    int cnt = 0;
                    foreach (KeyValuePair<string, sysJson> pair in root_json.dict)
                    {
                        DataEventMessage data = new DataEventMessage();
                        data.Parse(pair.Value);
                        this.event_messages[cnt] = data;
                        ++cnt;
                    }
                }
            }
            {// ガチャラインナップ情報の解析
                sysJson root_json = json.GetFieldSafe("gacha_lineups");
                if ((root_json != null) && (root_json.count > 0))
                {
                    gacha_lineups = new DataGachaLineup[root_json.count];
                    int cnt = 0;
                    foreach (KeyValuePair<string, sysJson> pair in root_json.dict)
                    {
                        DataGachaLineup data = new DataGachaLineup();
                        data.Parse(pair.Value);
                        gacha_lineups[cnt] = data;
                        ++cnt;
                    }
                }
            }
            {// ショップラインナップ情報の解析
                sysJson root_json = json.GetFieldSafe("shop_items");
                if ((root_json != null) && (root_json.count > 0))
                {
                    shop_items = new DataShopItem[root_json.count];
                    int cnt = 0;
                    foreach (KeyValuePair<string, sysJson> pair in root_json.dict)
                    {
                        DataShopItem data = new DataShopItem();
                        data.Parse(pair.Value);
                        shop_items[cnt] = data;
                        ++cnt;
                    }
                }
            }
            {// バナー情報の解析
                sysJson root_json = json.GetFieldSafe("banners");
                if ((root_json != null) && (root_json.count > 0))
                {
                    banners = new DataBanner[root_json.count];
                    int cnt = 0;
                    foreach (KeyValuePair<string, sysJson> pair in root_json.dict)
                    {
                        DataBanner data = new DataBanner();
                        data.Parse(pair.Value);
                        banners[cnt] = data;
                        ++cnt;
                    }
                }
            }
            {// ステージイベント情報の解析
                sysJson root_json = json.GetFieldSafe("stage_events");
                if ((root_json != null) && (root_json.count > 0))
                {
                    stage_events = new DataStageEvent[root_json.count];
                    int cnt = 0;
                    foreach (KeyValuePair<string, sysJson> pair in root_json.dict)
                    {
                        DataStageEvent data = new DataStageEvent();
                        data.Parse(pair.Value);
                        this.stage_events[cnt] = data;
                        ++cnt;
                    }
                }
            }
            {// ゲームイベント情報の解析
                sysJson root_json = json.GetFieldSafe("game_events");
                // This section checks only for null, so a present but empty list produces a
                // zero-length array rather than leaving game_events null.
                if ((root_json != null))
                {
                    game_events = new DataGameEvent[root_json.count];
                    int cnt = 0;
                    foreach (KeyValuePair<string, sysJson> pair in root_json.dict)
                    {
                        DataGameEvent data = new DataGameEvent();
                        // Game events are filled through their Parce method, not Parse.
                        data.Parce(pair.Value);
                        this.game_events[cnt] = data;
                        ++cnt;
                    }
                }
            }
            {// 初回ガチャ情報の解析
                // The reply key "billing_product_beginner_bonuses" is stored into the
                // beginnerBonus field.
                sysJson root_json = json.GetFieldSafe("billing_product_beginner_bonuses");
                if ((root_json != null) && (root_json.count > 0))
                {
                    beginnerBonus = new DataBillingProductBeginnerBonus[root_json.count];
                    var cnt = 0;
                    foreach (KeyValuePair<string, sysJson> pair in root_json.dict)
                    {
                        DataBillingProductBeginnerBonus data = new DataBillingProductBeginnerBonus();
                        data.Parse(pair.Value);
                        beginnerBonus[cnt] = data;
                        ++cnt;
                    }
                }
            }
        }
    }
}

//====================================================================================================
//==
//== [マスタデータ更新]
//== /master/version
//====================================================================================================
// リクエスト
//  [INPUT]
//    os OSのタイプ
public class appNetElm_MasterVersion : appNetworkElement
{
    // OSタイプ
    public enum OS
    {
        /// <summary>
        /// ToJson sends these numeric values as the "os" parameter, so renumbering them changes
        /// what the server receives.
        /// </summary>
        Union = 0,
        Android = 1,
        Ios = 2,
        Windows = 3,
    }

    /// <summary>
    /// GET /master/version using MaintenanceCountProc.Update. AdjustTime uses Ignore, GachaPlay
    /// uses PassClient, and the rest do not call SetMaintenanceCountProc.
    /// </summary>
    public appNetElm_MasterVersion(Request req)
        : base(ConnectType.GET)
    {
        SetMaintenanceCountProc(MaintenanceCountProc.Update);

        m_ApplyNotify = false;

        this.SetParamDefault(req.ToJson());
    }

    protected override string ApiName { get { return "/master/version"; } }

    public override bool OnParseResponse()
    {
        if (!base.OnParseResponse()) { return false; }

        var res = ResponseParse<Response>(this.ResultSuccess);
        if (res == null)
        {
            this.ResultError = UNKNOWN_RESPONSE;
            return false;
        }

        m_Responses.Add(res);

        return true;
    }

    //==
    //==
    //==
    public class Request
    {
        /// <summary>
        /// Defaults to Windows, so a Request left unchanged sends "os": 3.
        /// </summary>
        public appNetElm_MasterVersion.OS os = OS.Windows;

        public Request()
        { }

        public sysJson ToJson()
        {
            // The JSON object type is stated explicitly here, while the other requests use the
            // parameterless sysJson constructor.
            sysJson json = new sysJson(sysJson.Type.OBJECT);
            // The enum is cast to int, so the numeric value is sent, not the name.
            json.AddField("os", (int)os);
            return json;
        }
    }

    //==
    //==
    //==
    public class Response : IResponse
    {
        public sysJson result;

        public Response()
        {
        }
        public void Reset()
        {
        }
        /// <summary>
        /// Keeps the whole payload without taking fields out of it, and leaves result unchanged
        /// when the payload is null.
        /// </summary>
        public void Decode(sysJson json)
        {
            if (json == null) { return; }
            this.result = json;
        }
    }
}

//====================================================================================================
//==
//== [バージョン情報]
//== /version
//====================================================================================================
public class appNetElm_Version : appNetworkElement
{  
    /// <summary>
    /// GET /version. The Request fields are overwritten during ToJson, so the object passed in only
    /// needs to exist.
    /// </summary>
    public appNetElm_Version(Request req)
        : base(ConnectType.GET)
    {
        m_ApplyNotify = false;

        this.SetParamDefault(req.ToJson());
    }

    protected override string ApiName { get { return "/version"; } }

    public override bool OnParseResponse()
    {
        if (!base.OnParseResponse()) { return false; }

        var res = ResponseParse<Response>(this.ResultSuccess);
        if (res == null)
        {
            this.ResultError = UNKNOWN_RESPONSE;
            return false;
        }

        m_Responses.Add(res);

        return true;
    }

    //==
    //==
    //==
    public class Request
    {
        public string api_version;
        public long friend_code;

        public Request()
        { }

        public sysJson ToJson()
        {
            // Reads the bundle version, passing "1.4.2" to GetBundleVersion, and reads the stored
            // friend code at the moment the parameters are built.
            api_version = sysUtilPlugin.GetBundleVersion("1.4.2");	
            friend_code = appPlayerPrefs.GetFriendCode();

            sysJson json = new sysJson();
            json.AddField("api_version", api_version);
            if (friend_code > 0)
            {
                json.AddField("friend_code", friend_code);
            }
            return json;
        }
    }

    //==
    //==
    //==
    public class Response : IResponse
    {
        // サーバーステータス
        public StatusCode status = StatusCode.Normal;
        // リダイレクト先
        public string redirect_host;
		
        // システム制限ステータス
        public appPlayerPrefs.ConstraintState close_status = appPlayerPrefs.ConstraintState.Normal;

        public Response()
        {
        }
        /// <summary>
        /// Brings all three fields back to the same values their initialisers give.
        /// </summary>
        public void Reset()
        {
            this.status = StatusCode.Normal;
            this.redirect_host = string.Empty;
            this.close_status = appPlayerPrefs.ConstraintState.Normal;
        }
        public void Decode(sysJson json)
        {
            // Unlike the master version and information list decoders, a null payload throws here.
            if (json == null) { throw new sysJsonException(this.GetType() + " Decode() >>  json is None"); }

            // Cast without validation, so an out-of-range integer becomes an unnamed StatusCode
            // value.
            this.status = (StatusCode)json.GetFieldIntSafe("status");
            this.redirect_host = json.GetFieldStringSafe("redirect_host");
            // close_status is decoded only by this element; the three other /version responses do
            // not read it.
            this.close_status = (appPlayerPrefs.ConstraintState)json.GetFieldIntSafe("close_status");
        }

        //==
        //== [enum]
        //==
        // サーバーステータス
        public enum StatusCode
        {
            // 通常
            Normal = 0,
            // アップデートしてく促し
            Update = 1,
            // アップデートせざる終えない
            Submit = 2,
        }
    }
}
