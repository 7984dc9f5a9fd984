/*
 * Keeps a string set through SetSourceText and copies it into the m_TargetText UI Text only when
 * SetTargetText is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALVABEX.Shop
{
    /// <summary>
    /// 　 一つ一つのCanvasのオブジェクトに設定する。
    /// </summary>
    public class SingleCanvasObjectUtil : MonoBehaviour
    {


        //ターゲットにしたいテキスト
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
