// Engine stand-in: how a UI component on a blank placeholder (unwritten prefab content) finds the parts a prefab
// would have wired to it: the child at Unity's default path for that part (made blank by Find on a placeholder).
namespace UnityEngine.UI
{
	internal static class PlaceholderParts
	{
		internal static Transform Find(Component owner, string path)
		{
			if (owner == null || owner.gameObject == null || !owner.gameObject.IsPlaceholder)
			{
				return null;
			}
			return owner.transform.Find(path);
		}

		internal static T Child<T>(Component owner, string path) where T : Component
		{
			Transform child = Find(owner, path);
			return child != null ? child.GetComponent<T>() : null;
		}
	}
}
