// Stand-in for the native status-bar plugin (StatusBarBehaviour): there is no status bar to set up.
using UnityEngine;

public class StatusBarBehaviour : MonoBehaviour
{
	public static void Init()
	{
	}
}
