/*
 * Serializable group of inspector references for the news dialog: the summary text, plus one news
 * element with its label and link button.
 */
namespace Jalvabex.Home
{
  using UnityEngine;
  using UnityEngine.Serialization;
  using UnityEngine.UI;

  [System.Serializable]
  public class NewsDialogSettings
  {
    /// <summary>
    /// FormerlySerializedAs keeps references saved under the old name "TextNews". The property
    /// below exposes the field read-only.
    /// </summary>
    [FormerlySerializedAs("TextNews")]
    [SerializeField]
    [Tooltip("ニュースのお知らせテキスト(You Have 6 Player Updatesに該当する部分)")]
    public Text textNews;
    public Text TextNews
    {
      get
      {
        return textNews;
      }
    }
    [Tooltip("ニュースの要素の1つ")]
    public GameObject GameObjectNewsElement = null;
    [Tooltip("ニュースの要素の文言Text")]
    public Text TextNewsElement = null;
    [Tooltip("ニュースの要素のリンクButton")]
    public Button ButtonNewsElement = null;
  }
}
