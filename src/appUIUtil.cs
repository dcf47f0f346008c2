/*
 * Static UI helpers. They cover prefab instantiation into button containers and cloning or
 * creating GameObjects. They map weapon and attribute enums to sprite and effect names, and turn
 * times into localized strings. They compute enhancement-synthesis results (exp, level, cost,
 * luck, extra stats) and handle loading icons, text, colors and URLs. Overloads that take ids
 * resolve them through appPlayerPrefs.TryGetCharaData, drop ids that are not found, and delegate
 * to the DataChara overload, so both paths share one formula.
 */
using System.Collections.Generic;
using UnityEngine;

public static class appUIUtil
{
	public const string SE_NEXT = "btnNext";
	public const string SE_BACK = "btnBack";
	
	public const string SE_TRANS = "viewTrans";

	/// <summary>
	/// Builds a new one-element array on each call.
	/// </summary>
	public static long[] GetCharaId()
	{
		List<long> list = new List<long>();
		
		list.Add(11100315L);

		return list.ToArray ();
	}

    /// <summary>
    /// ボタンコンテナ情報の作成.
    /// </summary>
    public static appUIButtonContainer SetupButtonContainer(sysAssetLoader.RequestInfo reqInfo, string viewId)
    {
        // Parents the instance under appUIRootContainer.Anchor2D.
        return SetupButtonContainer(reqInfo, viewId, appUIRootContainer.Anchor2D);
    }

    /// <summary>
    /// ボタンコンテナ情報の作成.
    /// </summary>
    public static appUIButtonContainer SetupButtonContainer(sysAssetLoader.RequestInfo reqInfo, string viewId, Transform parent)
    {
        // Both failure paths log the view id and return null, so callers must be ready for a null
        // container.
        if (reqInfo == null)
        {
            Debug.LogWarning("ロードリクエスト情報がありません >> " + viewId);
            return null;
        }

        if (reqInfo.unityObject == null)
        {
            Debug.LogWarning("ロードファイルがありません >> " + viewId);
            return null;
        }

        // The `as` cast yields null if the loaded asset is not a GameObject, and the method then
        // returns null.
        GameObject newObject = Object.Instantiate(reqInfo.unityObject) as GameObject;
        if (newObject != null)
        {
            appUIButtonContainer container = new appUIButtonContainer();
            container.Initialize(viewId, newObject);

            // 親を、ボタンコンテナが指定した2D親にして、変更前のtransformを引き継ぐ
            NGUIUtil.ChangeParentNGUI(newObject.transform, parent);

            return container;
        }
        return null;
    }

    /// <summary>
    /// ゲームオブジェクトを指定数にする. (元は引き継がれる)
    /// </summary>
    public static GameObject[] DuplicateObject(this GameObject self, Transform parent, int num)
    {
        // Keeps self as element 0 and adds num−1 clones of it under parent. Example: num 3 gives
        // [self, clone, clone]. A num of 0 or less hides self and returns null.
        if (self == null || parent == null)
        {
            return null;
        }

        if (num <= 0)
        {
            self.SetActive(false);
            return null;
        }

        GameObject[] objects = new GameObject[num];
        objects[0] = self;
        // Starts at 1 because slot 0 is already self.
        for (int index = 1; index < num; index++)
        {
            GameObject newObject = Object.Instantiate(self);
            NGUIUtil.ChangeParentNGUI(newObject.transform, parent);
            objects[index] = newObject;
        }

        return objects;
    }

    /// <summary>
    /// ゲームオブジェクトを指定数にする. (元は作成のみ)
    /// </summary>
    public static GameObject[] CreateNewObjects(this GameObject self, Transform parent, int num)
    {
        if (self == null || parent == null)
        {
            return null;
        }

        if (num <= 0)
        {
            self.SetActive(false);
            return null;
        }

        GameObject[] objects = new GameObject[num];
        // Unlike DuplicateObject, self is hidden and left out of the result, and the num entries
        // are new empty GameObjects, not clones. Example: num 2 gives two empty objects under
        // parent.
        self.SetActive(false);
        for (int index = 0; index < num; index++)
        {
            GameObject newObject = new GameObject();
            NGUIUtil.ChangeParentNGUI(newObject.transform, parent);
            objects[index] = newObject;
        }

        return objects;
    }

    /// <summary>
    /// ゲームオブジェクトを指定数にする. (元は引き継がれる)
    /// </summary>
    public static GameObject[] DuplicateObject(this GameObject self, int num)
    {
        // The new objects become siblings of self. If self has no parent, the inner null check
        // returns null.
        return DuplicateObject(self, self.transform.parent, num);
    }

    /// <summary>
    /// ゲームオブジェクトを指定数にする. (元は作成のみ)
    /// </summary>
    public static GameObject[] CreateNewObjects(this GameObject self, int num)
    {
        return CreateNewObjects(self, self.transform.parent, num);
    }

    /// <summary>
    /// 武器アイコン属性付きの名前取得.
    /// </summary>
    public static string GetWeaponIconName(appCommonParam.WeaponType type)
    {
        // Any type not listed, THROW among them, gets the "largesword" suffix.
        string name = "chara_icon_weapon_";
        switch (type)
        {
            case appCommonParam.WeaponType.SWORD: name += "largesword"; break;
            case appCommonParam.WeaponType.SPEAR: name += "spear"; break;
            case appCommonParam.WeaponType.AX: name += "ax"; break;
            case appCommonParam.WeaponType.MAGIC: name += "sorcery"; break;
            case appCommonParam.WeaponType.BOW: name += "archery"; break;
            case appCommonParam.WeaponType.CANNON: name += "gunnery"; break;
            default: name += "largesword"; break;
        }
        return name;
    }

    /// <summary>
    /// 武器名取得.
    /// </summary>
    public static string GetWeaponIconNameWithoutAttribute(appCommonParam.WeaponType type)
    {
        // Unlike GetWeaponIconName, unlisted types give an empty string here.
        switch (type)
        {
            case appCommonParam.WeaponType.SWORD: return "weapon_largesword";
            case appCommonParam.WeaponType.AX: return "weapon_ax";
            case appCommonParam.WeaponType.SPEAR: return "weapon_spear";
            case appCommonParam.WeaponType.THROW: return "weapon_throw";
            case appCommonParam.WeaponType.MAGIC: return "weapon_sorcery";
            case appCommonParam.WeaponType.BOW: return "weapon_archery";
            case appCommonParam.WeaponType.CANNON: return "weapon_cannon";
            default: return string.Empty;
        }
    }

    /// <summary>
    /// 属性アイコン名の取得.
    /// </summary>
    public static string GetAttributeIconName(appCommonParam.AttrType type)
    {
        // There is no default case, so an unlisted attribute returns only the
        // "chara_icon_attribute_" prefix.
        string name = "chara_icon_attribute_";
        switch (type)
        {
            case appCommonParam.AttrType.FIRE: name += "fire"; break;
            case appCommonParam.AttrType.WATER: name += "water"; break;
            case appCommonParam.AttrType.FOREST: name += "tree"; break;
            case appCommonParam.AttrType.LIGHT: name += "light"; break;
            case appCommonParam.AttrType.DARK: name += "dark"; break;
        }
        return name;
    }

    /// <summary>
    /// 属性背景名の取得.
    /// </summary>
    public static string GetAttributeBgName(appCommonParam.AttrType type)
    {
        // Unlisted attributes fall back to the red background.
        string name = "chara_icon_";
        switch (type)
        {
            case appCommonParam.AttrType.FIRE: name += "BGred"; break;
            case appCommonParam.AttrType.WATER: name += "BGblue"; break;
            case appCommonParam.AttrType.FOREST: name += "BGgreen"; break;
            case appCommonParam.AttrType.LIGHT: name += "BGyellow"; break;
            case appCommonParam.AttrType.DARK: name += "BGpurple"; break;
            default: name += "BGred"; break;
        }
        return name;
    }

    /// <summary>
    /// キャラ詳細の演出エフェクト 3D.
    /// </summary>
    public static string GetAttributeBackEffect3D(appCommonParam.AttrType type)
    {
        // Returns the 3D gacha effect names; GetAttributeBackEffect2D below returns the
        // unit-screen names. Both give an empty string for unlisted attributes.
        switch (type)
        {
            case appCommonParam.AttrType.FIRE: return "UI_Gacha_charafire_fire";
            case appCommonParam.AttrType.WATER: return "UI_Gacha_charafire_water";
            case appCommonParam.AttrType.FOREST: return "UI_Gacha_charafire_forest";
            case appCommonParam.AttrType.LIGHT: return "UI_Gacha_charafire_light";
            case appCommonParam.AttrType.DARK: return "UI_Gacha_charafire_dark";
            default: return string.Empty;
        }
    }

    /// <summary>
    /// キャラ詳細の演出エフェクト 2D.
    /// </summary>
    public static string GetAttributeBackEffect2D(appCommonParam.AttrType type)
    {
        switch (type)
        {
            case appCommonParam.AttrType.FIRE: return "UI_unit_charafire_fire";
            case appCommonParam.AttrType.WATER: return "UI_unit_charafire_water";
            case appCommonParam.AttrType.FOREST: return "UI_unit_charafire_forest";
            case appCommonParam.AttrType.LIGHT: return "UI_unit_charafire_light";
            case appCommonParam.AttrType.DARK: return "UI_unit_charafire_dark";
            default: return string.Empty;
        }
    }

    /// <summary>
    /// カメラ画角がズレた際の補正値の算出.
    /// </summary>
    public static float CalcMainCameraZoomAdjust(float nowZoom)
    {
        // カメラの角度ズレが発生しているため、倍率を調整した数値で返す
        float adjust = 1280f * Screen.height / (720f * Screen.width);
        // The factor is the 1280:720 reference aspect divided by the screen's width:height aspect.
        // At 1280×720 it is 1. At 2436×1125 it is 1280·1125 / (720·2436) ≈ 0.82, so the zoom
        // shrinks on wider screens.
        return adjust * nowZoom;
    }

    /// <summary>
    /// The date format pattern comes from the UI message table under the "month" key and is used as
    /// a DateTime.ToString format. If the message is missing, the result is an empty string. The
    /// three methods below differ only in the key.
    /// </summary>
    public static string ConvDateStringMonth(long unixTime)
    {
        string dateString = string.Empty;
        appMessageParam.Message mes = appMessageParam.GetMessage(appMessageParam.Category.UI, "Common", "Date", "month");
        if (mes != null)
        {
            dateString = sysTimerManager.GetTimeFromUnixSec(unixTime).ToString(mes.GetString());
        }

        return dateString;
    }

    public static string ConvDateStringTime(long unixTime)
    {
        string dateString = string.Empty;
        appMessageParam.Message mes = appMessageParam.GetMessage(appMessageParam.Category.UI, "Common", "Date", "time");
        if (mes != null)
        {
            dateString = sysTimerManager.GetTimeFromUnixSec(unixTime).ToString(mes.GetString());
        }

        return dateString;
    }

    public static string ConvDateStringMonthTime(long unixTime)
    {
        string dateString = string.Empty;
        appMessageParam.Message mes = appMessageParam.GetMessage(appMessageParam.Category.UI, "Common", "Date", "monthTime");
        if (mes != null)
        {
            dateString = sysTimerManager.GetTimeFromUnixSec(unixTime).ToString(mes.GetString());
        }

        return dateString;
    }

    public static string ConvDateStringMonthTimeSla(long unixTime)
    {
        string dateString = string.Empty;
        appMessageParam.Message mes = appMessageParam.GetMessage(appMessageParam.Category.UI, "Common", "Date", "monthTimeSla");
        if (mes != null)
        {
            dateString = sysTimerManager.GetTimeFromUnixSec(unixTime).ToString(mes.GetString());
        }

        return dateString;
    }

    /// <summary>
    /// 「〇〇 前」の文字列作成.
    /// </summary>
    /// <param name="difTime">時間</param>
    /// <returns>文字列</returns>
    public static string ConvTimeAgoToString(long difTime, bool isIncludeSeconds)
    {
        // Takes the absolute value, so past and future differences format the same way; anything
        // within 30 seconds becomes the "now" string. Example: −45 with seconds on gives "45" +
        // second unit + the "ago" string.
        difTime = System.Math.Abs(difTime);
        if (difTime <= (30))
        {
            return appMessageParam.GetString(appMessageParam.Category.UI, "Common", "Time", "now");
        }

        string strTime = ConvTimeToString(difTime, isIncludeSeconds);
        string strAgo = appMessageParam.GetString(appMessageParam.Category.UI, "Common", "Time", "ago");

        return strTime + strAgo;
    }

    /// <summary>
    /// 「〇〇 残り」の文字列作成.
    /// </summary>
    /// <param name="elapsedTime">経過時間</param>
    /// <returns>文字列</returns>
    public static string ConvTimeRemainingToString(long elapsedTime, bool isIncludeSeconds)
    {
        // Unlike ConvTimeAgoToString, this takes no absolute value and has no "now" threshold, and
        // the label goes before the time.
        string strTime = ConvTimeToString(elapsedTime, isIncludeSeconds);
        string strAgo = appMessageParam.GetString(appMessageParam.Category.UI, "Common", "Time", "remaining");

        return strAgo + strTime;
    }

    /// <summary>
    /// 時間を文字列に変換する.
    /// </summary>
    /// <param name="elapsedTime">経過時間.</param>
    /// <param name="isIncludeSeconds">分未満の時、秒で表記するならtrue.</param>
    /// <returns>時間.</returns>
    public static string ConvTimeToString(long elapsedTime, bool isIncludeSeconds)
    {
        // If the message set is missing, each branch returns the bare number with no unit.
        appMessageParam.MessageSet mes = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Common", "Time");

        long time = elapsedTime;

        // 分未満
        if (time < 60)
        {
            // Without seconds, any value under a minute, 0 included, shows as "1" minute.
            if (!isIncludeSeconds)
            {
                return "1" + ((mes != null) ? mes.GetString("minute") : string.Empty);
            }
            else
            {
                return time.ToString() + ((mes != null) ? mes.GetString("second") : string.Empty);
            }
        }

        // 分
        time /= 60;
        // Integer division truncates: 3599 seconds gives 59 minutes, while 3600 reaches the hour
        // branch.
        if (time < 60)
        {
            return time.ToString() + ((mes != null) ? mes.GetString("minute") : string.Empty);
        }

        // 時
        time /= 60;
        // Example: 86399 seconds → 1439 minutes → 23 hours; 86400 moves on to days.
        if (time < 24)
        {
            return time.ToString() + ((mes != null) ? mes.GetString("hour") : string.Empty);
        }

        // 日
        time /= 24;
        if (time < 365)
        {
            return time.ToString() + ((mes != null) ? mes.GetString("day") : string.Empty);
        }

        // 年
        time /= 365;
        // Years use 365-day blocks, truncated: 800 days gives 2 years.
        return time.ToString() + ((mes != null) ? mes.GetString("year") : string.Empty);
    }

    public static bool IsBoxOver()
    {
        // The box counts as over only when owned characters strictly exceed max_char_slot; equal
        // is not over, and missing data gives false.
        appNetworkElement.DataChara[] charaDatas = appPlayerPrefs.charaDatas;
        if (charaDatas == null)
        {
            return false;
        }

        return charaDatas.Length > appPlayerPrefs.playerData.max_char_slot;
    }

    /// <summary>
    /// アイテムのレアリティを取得する.
    /// </summary>
    public static int GetRarity(appNetworkElement.DataItem item)
    {
        // Unknown item types and ids with no master data both report rarity 1.
        switch ((appCommonParam.ItemType)item.item_type)
        {
            case appCommonParam.ItemType.CHARA:
                {
                    appCharaParam.Data param = appCharaParam.GetData(item.item_id);
                    return (param != null) ? param.GetRarity() : 1;
                }
            case appCommonParam.ItemType.BUILDUP:
                {
                    appItemParam.BuildupData param = appItemParam.GetBuildupData(item.item_id);
                    return (param != null) ? param.GetRarity() : 1;
                }
            case appCommonParam.ItemType.EVOLUTION:
                {
                    appItemParam.EvolutionData param = appItemParam.GetEvolutionData(item.item_id);
                    return (param != null) ? param.GetRarity() : 1;
                }
            default:
                return 1;
        }
    }

    /// <summary>
	/// キャラデータを取得してレアリティの判定.
	/// </summary>
    public static appNetworkElement.DataChara[] CheckRarityOver(long[] charas, int rarity)
    {
        // Ids that are not in player data are dropped before the rarity filter.
        List<appNetworkElement.DataChara> lists = new List<appNetworkElement.DataChara>();
        for (int i = 0; charas != null && i < charas.Length; i++)
        {
            appNetworkElement.DataChara result;
            if (appPlayerPrefs.TryGetCharaData(charas[i], out result))
            {
                lists.Add(result);
            }
        }

        return CheckRarityOver(lists.ToArray(), rarity);
    }

    /// <summary>
	/// キャラのレアリティの判定.
	/// </summary>
    public static appNetworkElement.DataChara[] CheckRarityOver(appNetworkElement.DataChara[] charas, int rarity)
    {
        List<appNetworkElement.DataChara> listDatas = new List<appNetworkElement.DataChara>();
        for (int i = 0; charas != null && i < charas.Length; i++)
        {
            appCharaParam.Data param = appCharaParam.GetData(charas[i].char_id);
            // Keeps characters whose rarity is at least the threshold. With threshold 4, rarity 3
            // is dropped and 4 and 5 are kept; characters with no master data are dropped.
            if (param != null && rarity <= param.GetRarity())
            {
                listDatas.Add(charas[i]);
            }
        }

        return listDatas.ToArray();
    }

    /// <summary>
	/// レアリティの判定.
	/// </summary>
    public static appNetworkElement.DataSendBuildupItem[] CheckRarityOver(appNetworkElement.DataSendBuildupItem[] items, int rarity)
    {
        // Same filter for buildup items, using their master data rarity.
        List<appNetworkElement.DataSendBuildupItem> listDatas = new List<appNetworkElement.DataSendBuildupItem>();
        for (int i = 0; items != null && i < items.Length; i++)
        {
            appItemParam.BuildupData buildupData = appItemParam.GetBuildupData(items[i].item_id);
            if (buildupData != null && rarity <= buildupData.GetRarity())
            {
                listDatas.Add(items[i]);
            }
        }

        return listDatas.ToArray();
    }

    /// <summary>
    /// 強化合成で使用する経験値を計算する.
    /// </summary>
    public static long GetCompExp(appCommonParam.AttrType baseAttr, appCharaParam.Data[] datas)
    {
        // Materials of the base's attribute give 1.5× exp, truncated per material. Example: comp
        // exp 101 of the same attribute adds 151; of another attribute it adds 101.
        if (datas == null || datas.Length <= 0) { return 0L; }

        long exp = 0;
        foreach (appCharaParam.Data param in datas)
        {
            if (param.GetAttrType() == baseAttr)
            {
                // 属性ボーナス 1.5倍
                exp += ((long)(param.GetCompExp() * 1.5f));
                continue;
            }

            exp += param.GetCompExp();
        }
        return exp;
    }

    /// <summary>
    /// 強化合成で使用する経験値を計算する.
    /// </summary>
    public static long GetCompExp(appCommonParam.AttrType baseAttr, appNetworkElement.DataChara[] datas)
    {
        // Same rule as the overload above, but it looks characters up by char_id and skips those
        // with no master data.
        long exp = 0L;
        for (int i = 0; datas != null && i < datas.Length; i++)
        {
            appCharaParam.Data param = appCharaParam.GetData(datas[i].char_id);
            if (param != null)
            {
                if (param.GetAttrType() == baseAttr)
                {
                    exp += (long)(param.GetCompExp() * 1.5f);
                    continue;
                }

                exp += param.GetCompExp();
            }
        }

        return exp;
    }

    /// <summary>
    /// 強化合成で使用する経験値を計算する.
    /// </summary>
    public static long GetCompExp(appCommonParam.AttrType baseAttr, long[] dataIds)
    {
        // Resolves each id through player data and its param.root, and skips ids that are not
        // found or whose root is not appCharaParam.Data.
        if (dataIds == null || dataIds.Length <= 0) { return 0L; }

        long exp = 0;
        foreach (long dataId in dataIds)
        {
            appNetworkElement.DataChara chara;
            if (!appPlayerPrefs.TryGetCharaData(dataId, out chara))
            {
                continue;
            }

            appCharaParam.Data param = chara.param.root as appCharaParam.Data;
            if (param == null)
            {
                continue;
            }

            if (param.GetAttrType() == baseAttr)
            {
                // 属性ボーナス 1.5倍
                exp += ((long)(param.GetCompExp() * 1.5f));
                continue;
            }

            exp += param.GetCompExp();
        }
        return exp;
    }

    /// <summary>
    /// 強化合成の後のレベル.
    /// </summary>
    public static int GetCompLevel(appNetworkElement.DataChara chara, long exp)
    {
        // The level comes from current experience plus the gained exp, read through the master
        // data level table; with no master data the result is 1.
        appCharaParam.Data param = appCharaParam.GetData(chara.char_id);
        if (param == null)
        {
            return 1;
        }

        long caracterExp = chara.experience + exp;
        return param.GetLv(caracterExp);
    }

    /// <summary>
    /// 強化合成の後のレベル.
    /// </summary>
    public static int GetCompLevel(long dataId, long exp)
    {
        // Returns 1 when the id is not in player data.
        appNetworkElement.DataChara chara;
        if (appPlayerPrefs.TryGetCharaData(dataId, out chara))
        {
            return GetCompLevel(chara, exp);
        }

        return 1;
    }

    /// <summary>
    /// 合成コストの計算.
    /// </summary>
    public static int GetCompCost(long baseId, long[] matsId)
    {
        // Returns 0 when the base is unknown; unknown material ids are dropped before costing.
        appNetworkElement.DataChara chara;
        if (!appPlayerPrefs.TryGetCharaData(baseId, out chara))
        {
            return 0;
        }

        List<appNetworkElement.DataChara> matChars = new List<appNetworkElement.DataChara>();
        for (int index = 0; index < matsId.Length; index++)
        {
            appNetworkElement.DataChara matChara;
            if (appPlayerPrefs.TryGetCharaData(matsId[index], out matChara))
            {
                matChars.Add(matChara);
            }
        }

        return GetCompCost(chara, matChars.ToArray());
    }

    /// <summary>
    /// 合成コストの計算.
    /// </summary>
    public static int GetCompCost(appNetworkElement.DataChara baseChar, appNetworkElement.DataChara[] matChars)
    {
        // Each luck total (luck + bonus_luck + extend_luck) is capped at 100. Example: a base at
        // level 10 with luck 30, plus materials with luck 5 and 120, costs 900 + 30000 +
        // (5+100)·1000 + 2·100 = 136100. With no materials the cost is 0.
        if (matChars == null || matChars.Length <= 0)
        {
            return 0;
        }

        int cost = 0;
        cost += ((baseChar.level - 1) * 100 + (Mathf.Min((baseChar.luck + baseChar.bonus_luck + baseChar.extend_luck), 100) * 1000));
        int allLuck = 0;
        foreach (appNetworkElement.DataChara chara in matChars)
        {
            allLuck += Mathf.Min((chara.luck + chara.bonus_luck + chara.extend_luck), 100);
        }

        cost += (allLuck * 1000) + (matChars.Length * 100);
        return cost;
    }

    /// <summary>
    /// 強化合成の結果運値の取得。
    /// </summary>
    public static int GetCompLuck(appNetworkElement.DataChara chara, appNetworkElement.DataChara[] datas)
    {
        // 最終的な運値
        int addLuck = (chara.luck + chara.bonus_luck + chara.extend_luck);

        // The result starts from the base's own luck total and is returned unchanged when master
        // data or materials are missing.
        appCharaParam.Data baseParam = appCharaParam.GetData(chara.char_id);
        if (baseParam == null)
        {
            return addLuck;
        }

        if (datas == null || datas.Length <= 0)
        {
            return addLuck;
        }

        // 種族ボーナスが発動済みか
        bool isBonus = (chara.bonus_luck > 0);

        // Only materials in the base's group count, adding their luck and extend_luck; their
        // bonus_luck is not added.
        long baseGroupId = baseParam.GetGroupId();
        for (int index = 0; index < datas.Length; index++)
        {
            // 種族が異なる場合は無視		
            appCharaParam.Data matParam = appCharaParam.GetData(datas[index].char_id);

            if (matParam != null && (baseGroupId == matParam.GetGroupId()))
            {
                // 種族が一致していれば、運＋種族運加算
                addLuck += datas[index].luck;

                // 既に付与されている種族運のものが同じ種族で続いていた場合に引き継ぐ
                addLuck += datas[index].extend_luck;
            }
        }

        // 種族ボーナスが未発動状態のときに、レアリティ上限で止まっていたら種族ボーナス加算
        if (!isBonus)
        {
            // 現在のレアリティ上限（それ以下のレアリティ上限は考慮不要）と比較
            appRarityParam.Rarity rarity = appRarityParam.GetRarityParam(baseParam.GetRarity());
            // The group bonus is added only when the base has no bonus_luck yet and the sum has
            // reached the rarity's luck maximum. Example with max 50 and bonus 10: a sum of 52
            // becomes 62, while 49 stays 49.
            if (rarity != null)
            {
                int maxLuck = rarity.GetLuckMax();
                if (addLuck >= maxLuck)
                {
                    addLuck += rarity.GetBonusLuck();
                }
            }
        }
        return addLuck;
    }

    /// <summary>
    /// 強化合成の結果運値の取得後クランプしたものを返す。
    /// </summary>
    /// <returns>The comp luck clamp.</returns>
    public static int GetCompLuckClamp(appNetworkElement.DataChara chara, appNetworkElement.DataChara[] datas)
    {
        // 最終的な運値
        int compluck = GetCompLuck(chara, datas);

        // Clamps to between 1 and the total luck maximum for the base's rarity; if param.root
        // cannot be resolved, the unclamped value is returned.
        appCharaParam.Data param = chara.param.root as appCharaParam.Data;
        if (param == null)
        {
            return compluck;
        }
        // 成長後クランプしたものを返す	
        return Mathf.Clamp(compluck, 1, appRarityParam.GetTotalLuckMax(param.GetRarity()));
    }

    /// <summary>
    /// 強化材料の経験値を取得
    /// </summary>
    public static long GetCompExp(appCommonParam.AttrType baseAttr, appNetworkElement.DataSendBuildupItem[] items)
    {
        // Each item gives its master exp times its count, and 1.5× truncated when its attribute
        // matches the base. Example: exp 200, count 3 gives 900 when matched and 600 otherwise.
        if (items == null || items.Length <= 0)
        {
            return 0L;
        }

        long exp = 0;
        foreach (appNetworkElement.DataSendBuildupItem item in items)
        {
            appItemParam.BuildupData param = appItemParam.GetBuildupData(item.item_id);
            if (param == null)
            {
                continue;
            }

            if (baseAttr == param.GetAttriType())
            {
                // 属性ボーナス 1.5倍
                exp += ((long)(param.GetExp() * item.cnt * 1.5f));
                continue;
            }

            exp += (param.GetExp() * item.cnt);
        }
        return exp;
    }

    /// <summary>
    /// 強化合成で使用する強化素材のコストを計算する.
    /// </summary>
    public static int GetCompCost(long charaDataId, appNetworkElement.DataSendBuildupItem[] items)
    {
        appNetworkElement.DataChara chara;
        // Returns 0 when the character id is unknown.
        if (appPlayerPrefs.TryGetCharaData(charaDataId, out chara))
        {
            return GetCompCost(chara, items);
        }

        return 0;
    }

    /// <summary>
    /// 強化合成で使用する強化素材のコストを計算する.
    /// </summary>
    public static int GetCompCost(appNetworkElement.DataChara chara, appNetworkElement.DataSendBuildupItem[] items)
    {
        // The base part matches the character-material cost; on top of it, each item unit adds
        // 100. Example: level 1, luck 0, items with counts 2 and 3 cost 500. No items gives 0.
        if (items == null || items.Length <= 0)
        {
            return 0;
        }

        int cost = 0;
        cost += ((chara.level - 1) * 100 + (Mathf.Min((chara.luck + chara.bonus_luck + chara.extend_luck), 100) * 1000));
        for (int index = 0; index < items.Length; index++)
        {
            cost += (items[index].cnt * 100);
        }

        return cost;
    }

    /// <summary>
    /// 強化合成で使用する強化を取得
    /// </summary>
    public static bool GetCompExtParams(appNetworkElement.DataChara baseChara, appNetworkElement.DataChara[] mats, out float extHp, out float extAtk, out float extSpd)
    {
        // The outputs are zeroed first, so they read 0 when false is returned. That happens only
        // when the base's param.root is not appCharaParam.Data.
        extHp = 0f;
        extAtk = 0f;
        extSpd = 0f;

        appCharaParam.Data baseParam = baseChara.param.root as appCharaParam.Data;
        if (baseParam == null)
        {
            return false;
        }

        long baseGroupId = baseParam.GetGroupId();

        // Sums the stored realExt values of materials in the base's group; other groups and
        // unresolved materials add nothing.
        for (int index = 0; mats != null && index < mats.Length; index++)
        {
            appCharaParam.Data matParam = mats[index].param.root as appCharaParam.Data;
            if (matParam == null)
            {
                continue;
            }

            // 組み合わせが可能であるか
            if (baseGroupId != matParam.GetGroupId())
            {
                continue;
            }

            // ※別個体の合成でその差分＋合成された個体の累積値を使用する
            extHp += mats[index].realExtHp;
            extAtk += mats[index].realExtAtk;
            extSpd += mats[index].realExtSpd;
        }

        return true;
    }

    /// <summary>
    /// 強化合成で使用する強化を取得
    /// </summary>
    public static bool GetCompExtParams(appNetworkElement.DataChara baseChara, long[] mats, out float extHp, out float extAtk, out float extSpd)
    {
        // Ids not in player data are dropped before delegating.
        List<appNetworkElement.DataChara> matChars = new List<appNetworkElement.DataChara>();
        for (int index = 0; mats != null && index < mats.Length; index++)
        {
            appNetworkElement.DataChara matChara;
            if (appPlayerPrefs.TryGetCharaData(mats[index], out matChara))
            {
                matChars.Add(matChara);
            }
        }

        return GetCompExtParams(baseChara, matChars.ToArray(), out extHp, out extAtk, out extSpd);
    }

    /// <summary>
    /// 強化合成で使用する強化を取得
    /// </summary>
    public static bool GetCompExtParams(appNetworkElement.DataChara baseChara, appNetworkElement.DataSendBuildupItem[] items, out float extHp, out float extAtk, out float extSpd)
    {
        extHp = 0f;
        extAtk = 0f;
        extSpd = 0f;

        appCharaParam.Data baseParam = baseChara.param.root as appCharaParam.Data;
        if (baseParam == null)
        {
            return false;
        }

        // Each item adds its master life, power and speed times its count times 0.001. Example:
        // life 500 with count 4 adds 2.0 to extHp.
        for (int index = 0; items != null && index < items.Length; index++)
        {
            appItemParam.BuildupData param = appItemParam.GetBuildupData(items[index].item_id);
            if (param == null)
            {
                continue;
            }

            // 強化する際に、強化素材の強化分が1/1000で強化されていく計算
            extHp += (param.GetLife() * items[index].cnt * 0.001f);
            extAtk += (param.GetPow() * items[index].cnt * 0.001f);
            extSpd += (param.GetSpeed() * items[index].cnt * 0.001f);
        }

        return true;
    }

    /// <summary>
    /// 文字列が null または空白のみの場合に false を返す.
    /// </summary>
    public static bool CheckValidStringBlank(this string self)
    {
        // Trimming makes whitespace-only strings fail: "  " gives false, " a " gives true.
        if (!string.IsNullOrEmpty(self) && !string.IsNullOrEmpty(self.Trim()))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// スプライト名を取得.
    /// </summary>
    public static string GetCrystalSpriteName(int rarity)
    {
        // Rarity 5 or more uses the rainbow sprite, 4 uses gold, and anything lower, 0 and
        // negatives included, uses the gauge sprite.
        if (rarity >= 5) { return "75crystal_l_rainbow"; }
        if (rarity >= 4) { return "75crystal_l_gold"; }
        return "ingame_gauge_crystal";
    }

    /// <summary>
    /// コネクティング中のアイコンを表示する.
    /// </summary>
    public static void StartConnectingIcon()
    {
        // Creates the "connecting" indicator, passing true, only if no indicator exists;
        // StartLoadingIcon passes "loading" with false.
        if (!NGUILoading.HasInstance())
        {
            NGUILoading.Create("connecting", true);
        }
    }

    /// <summary>
    /// コネクティング中のアイコンを破棄する.
    /// </summary>
    public static void CloseConnectingIcon()
    {
        // Both close methods destroy whichever indicator instance exists, so either one also
        // removes the other kind.
        if (NGUILoading.HasInstance())
        {
            NGUILoading.Destroy();
        }
    }

    /// <summary>
    /// ロード中のアイコンを表示する.
    /// </summary>
    public static void StartLoadingIcon()
    {
        if (!NGUILoading.HasInstance())
        {
            NGUILoading.Create("loading", false);
        }
    }

    /// <summary>
    /// ロード中のアイコンを破棄する.
    /// </summary>
    public static void CloseLoadingIcon()
    {
        if (NGUILoading.HasInstance())
        {
            NGUILoading.Destroy();
        }
    }

    /// <summary>
    /// Jsonに入っている可能性のある改行を排除.
    /// </summary>
    public static string CheckJsonString(string src, bool isMax)
    {
        // Null or empty input is returned as is. Otherwise line feeds, carriage returns and double
        // quotes are removed and each backslash becomes ■ before the plugin check. Example: a"b\c
        // becomes ab■c.
        string setText = src;
        if (string.IsNullOrEmpty(src))
        {
            return setText;
        }

        // Jsonに入っている可能性のある改行を排除
        setText = setText.Replace("\n", string.Empty);
        setText = setText.Replace("\r", string.Empty);
        setText = setText.Replace("\"", string.Empty);
        setText = setText.Replace("\\", "■");

        setText = sysUtilPlugin.CheckInputText(setText, isMax);
        return setText;
    }

    /// <summary>
    /// Truncates toward zero: 1.0 gives 255 and 0.5 gives 127.
    /// </summary>
    public static int FloatTo256HexInt(float fValue)
    {
        int intValue = 0;

        //最大値255として変換
        intValue = (int)(255f * fValue);

        return intValue;
    }

    /// <summary>
    /// 文字列にしてRGBだけ取得.
    /// </summary>
    public static string ColorToHexStringRGB(Color color)
    {
        string strColor = string.Empty;

        // Each channel becomes two uppercase hex digits: (1, 0.5, 0) gives "FF7F00".
        strColor += FloatTo256HexInt(color.r).ToString("X").PadLeft(2, '0');
        strColor += FloatTo256HexInt(color.g).ToString("X").PadLeft(2, '0');
        strColor += FloatTo256HexInt(color.b).ToString("X").PadLeft(2, '0');

        return strColor;
    }

    /// <summary>
    /// 文字列にしてRGBAだけ取得.
    /// </summary>
    public static string ColorToHexStringRGBA(Color color)
    {
        string strColor = ColorToHexStringRGB(color);
        // Appends alpha the same way: opaque (1, 0.5, 0) gives "FF7F00FF".
        strColor += FloatTo256HexInt(color.a).ToString("X").PadLeft(2, '0');
        return strColor;
    }

    /// <summary>
    /// URLを必要な方に変更
    /// </summary>
    public static string ChangeURL(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return url;
        }

        // Replaces the "<invitation_id>" placeholder with "invitation_id=" plus the player's
        // friend code; URLs without the placeholder come back unchanged.
        string friendCode = "invitation_id";
        string friendSet = "<" + friendCode + ">";
        if (url.Contains(friendSet))
        {
            url = url.Replace(friendSet, friendCode + "=" + appPlayerPrefs.playerData.friend_code);
        }

        return url;
    }

    /// <summary>
    /// 問い合わせURL作成.
    /// </summary>
    public static string GetInquiryURL()
    {
        // The base URL comes from the local message table. If it is missing or empty, it is
        // returned with no parameters. Otherwise the friend code, bundle version, device model,
        // fixed OS name and OS version are appended in that order.
        string url = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "URL", "base", "inquiry");
        if (!string.IsNullOrEmpty(url))
        {
            url += "?friend_code=" + appPlayerPrefs.playerData.friend_code;
            // 参照するアプリのバージョンID
            url += "&app_version=" + sysUtilPlugin.GetBundleVersion("1.4.2");
            // ユーザーの端末機種情報
            url += "&device=" + sysUtilPlugin.GetDeviceModel();
            // OS名
            url += "&os_name=AOS";
            // ユーザーの端末OS version
            url += "&os_version=" + sysUtilPlugin.GetOsVersion();
        }
        return url;
    }

    /// <summary>
    /// 返金依頼一覧URL作成.
    /// </summary>
    public static string GetRefundURL(string token)
    {
        // Uses the same "inquiry" base key and parameters as GetInquiryURL, then appends the token
        // as "t".
        string url = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "URL", "base", "inquiry");
        if (!string.IsNullOrEmpty(url))
        {
            url += "?friend_code=" + appPlayerPrefs.playerData.friend_code;
            // 参照するアプリのバージョンID
            url += "&app_version=" + sysUtilPlugin.GetBundleVersion("1.4.2");
            // ユーザーの端末機種情報
            url += "&device=" + sysUtilPlugin.GetDeviceModel();
            // OS名
            url += "&os_name=AOS";
            // ユーザーの端末OS version
            url += "&os_version=" + sysUtilPlugin.GetOsVersion();
            // 認証タグ
            url += "&t=" + token;
        }
        return url;
    }
}
