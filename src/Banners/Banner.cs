/*
 * Reads a banner record's "detail" string and applies it to the UI parts bundled in
 * BannerSettings. The string is split on '/' into units of the form key:value, and only the
 * "color" key has an effect: its value is four comma-separated floats, parsed with the invariant
 * culture, that become the Text element's RGBA color.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

namespace Banners
{
	#region BannerSettings
	/// <summary>
	/// Groups the parts of one carousel slot so setBannerDetail can reach them; Carousel builds a
	/// new one for each content child it fills.
	/// </summary>
	[System.Serializable()]
	public class BannerSettings
	{
		[Tooltip("バナーの要素の1つ")]
		public GameObject GameObjectElement;

		[Tooltip("バナーの要素の画像")]
		public Image ImageElement;

		[Tooltip("バナーの要素のボタン")]
		public Button ButtonElement;

		[Tooltip("バナーの要素の文言Text")]
		public Text TextElement;
	}
	#endregion

	public class Banner
	{
		/// <summary>色指定の変数を作成
		/// </summary>
		private static Dictionary<string, int> pk;

		/// <summary>
		/// バナーの『detail』を分析してバナーに反映
		/// </summary>
		/// <param name="bannerDict">Banner dict.</param>
		/// <param name="bannerElement">Banner element.</param>
		public static void setBannerDetail(System.Collections.IDictionary bannerDict, BannerSettings bannerElement)
		{
			//detailの分析
			if (bannerDict.Contains("detail") && bannerDict["detail"] != null && bannerDict["detail"] != string.Empty)
			{
				//「/」でバナー分離
				IList list = System.Convert.ToString(bannerDict["detail"]).Split('/');

				foreach (string unit in list)
				{
					// Any exception in a unit is logged, and the break then stops every later
					// unit. Examples are a unit without ':', whose index 1 lookup throws, or a
					// value that float.Parse rejects.
					try
					{
						//項目によって分析
						IList detailElementList = unit.Split(':');
						if (detailElementList[0] != null && detailElementList[1] != null)
						{
							switch (detailElementList[0].ToString())
							{
							case "color":
								if (bannerElement.TextElement.text != null)
								{
									// For example "color:1,0,0,0.5" gives colorList 1, 0, 0, 0.5
									// and half-transparent red text; fewer than four parts throws
									// into the catch.
									IList colorList = detailElementList[1].ToString().Split(',');
									if (colorList[0].ToString() != null &&
									    colorList[1].ToString() != null &&
									    colorList[2].ToString() != null &&
									    colorList[3].ToString() != null)
									{
										bannerElement.TextElement.color = new Color(
											float.Parse(colorList[0].ToString(), System.Globalization.CultureInfo.InvariantCulture),
											float.Parse(colorList[1].ToString(), System.Globalization.CultureInfo.InvariantCulture),
											float.Parse(colorList[2].ToString(), System.Globalization.CultureInfo.InvariantCulture),
											float.Parse(colorList[3].ToString(), System.Globalization.CultureInfo.InvariantCulture));
									}
								}
								break;
							default:
								break;
							}
						}
					}
					catch (System.Exception e)
					{
						DebugEx.LogError("Failed to setBannerDetail.");
						DebugEx.Log(e.ToString());
						DebugEx.Log(e.Message);
						DebugEx.Log(e.StackTrace);

						break;
					}
				}
			}
		}
	}
}
