/*
 * Banner with an inspector-set array of date elements, all of which must be assigned for the
 * banner to count as valid.
 */
namespace Jalvabex.Home
{
  using System;
  using UnityEngine;
  using Jalvabex.Utils;

  public class SquareBanner : BannerBase
  {
    public enum DateType
    {
      Start,
      End,
      Next,
    }
    
    [SerializeField]
    private ElementBase[] dates = new ElementBase[0];
    public ElementBase[] Dates
    {
      get
      {
        // Returns a shallow copy, so callers cannot swap out slots in the serialized array.
        int length = dates.Length;
        ElementBase[] datesTemp = new ElementBase[length];
        Array.Copy(dates, datesTemp, length);
        return datesTemp;
      }

    }

    public override bool Valid
    {
      get
      {
        foreach(var date in dates)
        {
          // Any empty slot makes the banner invalid before the base checks run. An empty array
          // goes straight to base.Valid.
          if(date == null)
          {
            return false;
          }
        }

        return base.Valid;
      }
    }
  }
}
