using UnityEngine;

public static class CardDefine{
    // カード種別
    public enum CARD_TYPE
    {
        CHARA = 1,     // キャラ
        VEHICLE = 2,    // 乗物
        STACK = 3,      // スタック
    }

    public enum VEHICLE_SUB_TYPE
    {
        VEHICLE,        // 乗物
        PARTS,          // パーツ
    }
}
