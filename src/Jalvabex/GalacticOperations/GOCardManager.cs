/*
 * Finds a map card by its Index, checking the player first and then the enemy manager's cards, and
 * returns null when neither matches. Initialize caches the player and the enemy manager from the
 * map manager, so it must run before any lookup.
 */
using System;
using UnityEngine;
using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations
{
    public class GOCardManager : MapBase<GOManager>
    {
        GOPlayer goPlayer;

        GOEnemyManager goEnemyManager;

        public override void Initialize(GOManager mapManager)
        {
            base.Initialize(mapManager);

            goPlayer = mapManager.GOPlayer;
            goEnemyManager = mapManager.GOEnemyManager;
        }

        public MapCard<GOManager> GetCard(int index)
        {
            if (goPlayer.Index == index)
            {
                return goPlayer;
            }
            else if (goEnemyManager.GetCard(index) != null)
            {
                return goEnemyManager.GetCard(index);
            }

            return null;
        }

        public bool isPlayer(int index)
        {
            return goPlayer.Index == index;
        }
    }
}
