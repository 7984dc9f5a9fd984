/*
 * Applies styling from a banner's "detail" entry to a UI Text. The string is split on '/' into
 * segments, and each segment is read as key:value. Only a "color" segment is acted on; its value
 * is read as four comma-separated floats for red, green, blue and alpha.
 */
namespace Jalvabex.Home
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using UnityEngine;
  using UnityEngine.UI;

  [Obsolete("", false)]
  public class HomeBannerManager
  {
    public static void SetBannerDetail(Dictionary<string, object> bannerDict, Text text)
    {
      if (text == null)
      {
        return;
      }

      if (!bannerDict.ContainsKeyAndValueIsNotNull("detail"))
      {
        return;
      }

      if (string.IsNullOrEmpty(bannerDict["detail"].ToString()))
      {
        return;
      }

      var strings = bannerDict["detail"].ToString().Split('/');

      if (strings == null)
      {
        return;
      }

      foreach (var s in strings)
      {
        // A segment with no colon is skipped by the check below. A value is cut at any second
        // colon.
        var items = s.Split(':');

        if (items == null || items.Length < 2 || items[0] == null || items[1] == null)
        {
          continue;
        }

        // For example "color:1,0.5,0,1" gives Color(1, 0.5, 0, 1). If several color segments
        // parse, the last one wins.
        if (items[0] == "color")
        {
          var color = items[1].ToString().Split(',');

          // Fewer than four numbers, or a non-numeric part, throws here and is logged, and the
          // text color stays unchanged.
          try
          {
            var r = float.Parse(color[0], CultureInfo.InvariantCulture);
            var g = float.Parse(color[1], CultureInfo.InvariantCulture);
            var b = float.Parse(color[2], CultureInfo.InvariantCulture);
            var a = float.Parse(color[3], CultureInfo.InvariantCulture);

            text.color = new Color(r, g, b, a);
          }
          catch (Exception e)
          {
            UnityEngine.Debug.LogException(e);
          }
        }
      }
    }
  }
}
