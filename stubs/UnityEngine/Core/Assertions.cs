// Part of the engine stand-in: the UnityEngine.Assertions namespace (the tree only imports it; nothing asserts).
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
