/*
 * Force alignments; Unknown is 0, the default of an unset value.
 */
namespace JALVABEX.Const
{
	public static class Force
	{
		public enum ForceType {
			Unknown			= 0,
			Light			= 1,
			Dark			= 2,
			Neutral			= 3,
		}
	}
}
