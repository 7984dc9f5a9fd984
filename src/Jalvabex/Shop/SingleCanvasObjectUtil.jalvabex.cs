/*
 * Stores a string via SetSourceText and copies it into the target UI Text only when SetTargetText
 * is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.Shop
{
    public class SingleCanvasObjectUtil : MonoBehaviour
    {
        public Text m_TargetText;

        public string m_SourceText;

        public void SetTargetText()
        {
            m_TargetText.text = m_SourceText;
        }

        public void SetSourceText(string text)
        {
            m_SourceText = text;
        }
    }
}
