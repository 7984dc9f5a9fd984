/*
 * Serializable, Inspector-assigned UI references for a news dialog: a summary Text, plus one news
 * element's GameObject, label Text and link Button.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]


public class NewsDialogSettings {
	[Tooltip("ニュースのお知らせテキスト(You Have 6 Player Updatesに該当する部分)")]
	public Text TextNews;

	[Tooltip("ニュースの要素の1つ")]
	public GameObject GameObjectNewsElement;
	[Tooltip("ニュースの要素の文言Text")]
	public Text TextNewsElement;
	[Tooltip("ニュースの要素のリンクButton")]
	public Button ButtonNewsElement;


}
