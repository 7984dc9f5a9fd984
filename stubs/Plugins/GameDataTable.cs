// Stand-in for the GameDataTable library: files name the namespace in a using and call nothing in it.
namespace GameDataTable
{
	internal static class NamespaceOnly
	{
	}
}
