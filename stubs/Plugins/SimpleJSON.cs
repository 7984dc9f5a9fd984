// Stand-in for the SimpleJSON library: a file names the namespace in a using and calls nothing in it.
namespace SimpleJSON
{
	internal static class NamespaceOnly
	{
	}
}
