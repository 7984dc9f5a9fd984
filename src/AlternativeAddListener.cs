/*
 * Keeps a URL that SetUrl replaces, and passes it to m_BHP.Parse.
 */
using UnityEngine;

public class AlternativeAddListener : MonoBehaviour {

	public string m_Url;
	public Buy_History_Parser m_BHP;

	private void Parse () {
        m_BHP.Parse(m_Url);
	}

    public void SetUrl(string text)
    {
        m_Url = text;
    }
}
