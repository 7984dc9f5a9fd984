/*
 * Builds download urls for card images. It turns an image path into a bundle file name with
 * AssetBundleManager.GetFilenameByPath, then places that name under AssetBundleManager.BaseUrl
 * with GetPathByFilename.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public static class CardAssetBundleManager
{
    public static string GetBattleCardImgUrl(UInt64 cardId, int cardType, string thumb, string size, int sizeX = 1, int sizeY = 1, bool isBattle = false)
    {
        BattleDefine.CARD_TYPE cardTypeEnum = (BattleDefine.CARD_TYPE)BattleDefine.ToInt(cardType);
        string path = "img/" + thumb;

        if (isBattle && cardTypeEnum == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
        {
            // Battle vehicle images add the size with Y before X, e.g. sizeX 2 and sizeY 1 give
            // "_b12".
            path += "_b" + sizeY + sizeX;
        }
        
        path += "_" + size + ".png";
        string filename = AssetBundleManager.GetFilenameByPath(path);
        string ret = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(filename);

        return ret;
    }

    /// <summary>
    /// カード画像取得
    /// </summary>
    public static string GetCardImgUrl(UInt64 cardId, int type = (int)CardCategory.TYPE.CHARA, int subType = 0, string size = "m")
    {
        string path = "img/" + "card/";

        string work = string.Empty;
        switch (type)
        {
            case (int)CardCategory.TYPE.CHARA:  work = "chara";   break;
            case (int)CardCategory.TYPE.VEHICLE: work = (subType == (int)CardCategory.SUB_TYPE.PARTS) ? "parts" : "vehicle"; break;
            case (int)CardCategory.TYPE.STACK:  work = "stack";   break;
        }

        // An unknown type leaves work empty, and an empty string is returned instead of a url.
        if (work == string.Empty)
        {
            DebugEx.LogWarning("Invalid card ID. cardId:" + cardId);
            return string.Empty;
        }
        // Cards are grouped into folders of ten by integer division, e.g. chara card 1234 with
        // size "m" gives "img/card/chara/123/1234_m.png".
        path += work + "/" + cardId / 10 + "/" + cardId + "_" + size + ".png";

        string filename = AssetBundleManager.GetFilenameByPath(path);
        string ret = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(filename);

        return ret;
    }
    public static string GetCardImgUrl(string path)
    {
        string filename = AssetBundleManager.GetFilenameByPath(path);
        string ret = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(filename);
        return ret;
    }
}
