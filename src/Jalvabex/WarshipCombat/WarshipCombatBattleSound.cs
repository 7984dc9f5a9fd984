/*
 * Sound hook for the battle: Initialize does nothing, and Play logs the label and passes it to
 * AudioManager.
 */
using UnityEngine;
using Jalvabex.Controllers;
using USnd;
using MiniJSON;

namespace Jalvabex.WarshipCombat
{
    public class WarshipCombatBattleSound : MonoBehaviour
    {
        public void Initialize()
        {
        }

        /// <summary>
        /// SEを再生
        /// </summary>
        public static void Play(string label)
        {
            Debug.Log("wcbs " + label);

            AudioManager.Play(label);
        }
    }
}
