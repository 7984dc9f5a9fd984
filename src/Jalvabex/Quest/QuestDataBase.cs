/*
 * Base ScriptableObject for quest data assets that carries a serialized api string; Unity's editor
 * Reset names the asset after its concrete type and clears api.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Jalvabex.Quest
{
    public class QuestDataBase : ScriptableObject
    {
        [SerializeField]
        protected string api = string.Empty;

        public string Api
        {
            get
            {
                return this.api;
            }
        }

        protected virtual void Reset()
        {
            this.name = this.GetType().Name;
            this.api = string.Empty;
        }
    }
}
