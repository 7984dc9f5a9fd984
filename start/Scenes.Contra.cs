using Jalvabex.ContraMiniGame;
using UnityEngine.StandIn;

namespace GameStart
{
	public static partial class Scenes
	{
		/// <summary>The mini-game's scene (a page opens it with unity.open): the object that launches the game.</summary>
		[Scene("Contra")]
		static void Contra()
		{
			Host.MakeSceneObject("ContraGameStart").AddComponent<ContraGameStart>();
		}
	}
}
