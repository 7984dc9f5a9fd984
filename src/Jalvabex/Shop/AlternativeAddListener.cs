/*
 * Parse forwards the stored m_Url to m_BHP.Parse, and SetUrl replaces that stored string.
 */
using UnityEngine;

namespace Jalvabex.Shop
{
    public class AlternativeAddListener : MonoBehaviour
    {
        public string m_Url;
        public Buy_History_Parser m_BHP;

        public AlternativeAddListener() {}

        void Parse()
        {
            this.m_BHP.Parse(this.m_Url);
        }

        public void SetUrl(string text)
        {
            this.m_Url = text;
        }
    }
}
