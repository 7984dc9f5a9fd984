/*
 * Force kind enum nested in static class Force, with Unknown as zero.
 */
namespace Jalvabex.Consts
{
  public static class Force
  {
    public enum ForceType
    {
      Unknown = 0,
      Light,
      Dark,
      Neutral,
    }
  }
}
