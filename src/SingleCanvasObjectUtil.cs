/*
 * Holds a target Text and a stored string; SetSourceText saves a value and SetTargetText later
 * copies it onto the Text.
 */
using UnityEngine;
using UnityEngine.UI;


/*
 * シーン固有のCanvasObjectを管理するスクリプト
 */
public class SingleCanvasObjectUtil : MonoBehaviour
{

    public Text m_TargetText;
    public string m_SourceText;
   

    //更新系処理。文字の差し替えなど
    public void SetTargetText()
    {
        m_TargetText.text = m_SourceText;
    }

    public void SetSourceText( string text )
    {
        m_SourceText = text;
    }

}
