/*
 * Picks five consecutive ship image names from a fixed list, wrapping around from a random start,
 * and registers their URLs in AddImageDic under keys mob_warship0 to mob_warship4. It then asks
 * the image loader for each key and puts the texture on each child of the MobWarShips object as a
 * sprite, cycling through the five keys. The image loader's Initialize reads AddImageDic at call
 * time, so these URLs are loaded only if it runs after this method.
 */
using UnityEngine;

namespace Jalvabex.WarshipCombat
{
    public class WarshipCombatBattleBackground : MonoBehaviour
    {
        private string url = string.Empty;

        private Transform mobWarshipParent;

        private readonly int warshipKind = 5;
        private readonly string[] warshipList = new string[] { "0300", "0400", "0500", "0700", "0800", "0900", "1000", "1100", "1200", "1300", "1400", "1500", "1600" };

        public void Initialize()
        {
            mobWarshipParent = GameObject.Find("MobWarShips").transform;

            int startIndex = Random.Range(0, warshipList.Length);
            int increment = 1;
            int[] warshipIndexList = new int[warshipKind];
            string[] warshipUrlList = new string[warshipKind];

            for (int i = 0; i < warshipKind; i++)
            {
                // Example: with 13 names and startIndex 11, the indices are 11, 12, 0, 1 and 2.
                warshipIndexList[i] = (startIndex + i * increment) % warshipList.Length;
            }

            for (int i = 0; i < warshipUrlList.Length; i++)
            {
                string key = "mob_warship" + i;
                warshipUrlList[i] = "warship" + warshipList[warshipIndexList[i]] + "_c01_l_m.png";
                Debug.Log("<color=lime>WARSHIP PATH </color> " + key + " " + warshipUrlList[i]);
                // Dictionary.Add throws on a duplicate key, so this must run only once per
                // AddImageDic contents.
                WarshipCombatBattleParams.AddImageDic.Add(key, Jalvabex.Core.NetworkManager.GetBaseServer(false) + "img/ship/" + warshipUrlList[i]);
            }

            for (int i = 0; i < mobWarshipParent.childCount; i++)
            {
                // Example: child 7 uses key mob_warship2, since 7 % 5 is 2.
                string imageKey = "mob_warship" + i % warshipKind;
                var objTemp = mobWarshipParent.GetChild(i);
                StartCoroutine(WarshipCombatBattleImage.SetImage(imageKey, (tex) =>
                {
                    Debug.Log("Player Set Mob Warship " + objTemp.name + " " + imageKey + " " + tex);
                    // The sprite covers the whole texture and is pivoted at its center.
                    objTemp.GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                }));
            }
        }
    }
}
