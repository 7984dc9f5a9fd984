using System.Reflection;
using Jalvabex.Quest;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameStart
{
	public static partial class Scenes
	{
		/// <summary>
		/// The line quest (opened by a page: dciapp://unity.open/?scene=Quest). QuestGameManager runs it;
		/// its serialized parts are blank children named after their fields (stage, player, enemy,
		/// uiManager, background). The scene file's layout is written here: the board's cell anchors
		/// (stage/transformAnchorCellParent/LINE/ROW, 5 lines of 3 lanes), the hand and deck anchors and
		/// the player's camera that looks at them, the HUD's info-panel anchors and timer groups, and the
		/// QuestGameData asset.
		/// Screen (720 x 1280): the hand runs along y = 384 px from x = 104 to 616 px, lane ROW's entry (line 0) is at
		/// x = 168 + 192 * ROW, y = 640 px, and each line is 128 px further up.
		/// </summary>
		[Scene("Quest")]
		static void Quest()
		{
			const float lineStep = 40f, rowStep = 60f;
			for (int line = 0; line < 5; line++)
				for (int row = 0; row < 3; row++)
					Host.MakeSceneObject("Quest/stage/transformAnchorCellParent/" + line + "/" + row).transform.position =
						new Vector3((row - 1) * rowStep, 100f + line * lineStep, 0f);
			Host.MakeSceneObject("Quest/stage/transformAnchorPlayer").transform.position = new Vector3(0f, 60f, 0f);
			Host.MakeSceneObject("Quest/stage/transformAnchorEnemy").transform.position = new Vector3(0f, 300f, 0f);

			var camera = Host.MakeSceneObject("Quest/player/camera").AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 200f;
			camera.transform.position = new Vector3(0f, 100f, -100f);
			camera.gameObject.tag = "MainCamera";
			camera.depth = 1f;
			Host.MakeSceneObject("Quest/player/transformAnchorHandMin").transform.position = new Vector3(-80f, 20f, 0f);
			Host.MakeSceneObject("Quest/player/transformAnchorHandMax").transform.position = new Vector3(80f, 20f, 0f);
			Host.MakeSceneObject("Quest/player/transformAnchorDeck").transform.position = new Vector3(110f, -60f, 0f);
			Host.MakeSceneObject("Quest/enemy/transformAnchorVehicle").transform.position = new Vector3(0f, 300f, 0f);

			foreach (var anchor in new[] { "Start", "0", "1", "2", "End" })
				Host.MakeSceneObject("Quest/uiManager/transformPanelAnchorsParent/" + anchor);
			// The two timers sit in their own HUD groups, which the manager shows and hides.
			var ui = Host.MakeSceneObject("Quest/uiManager").AddComponent<QuestGameUIManager>();
			Set(ui, "textTime", Host.MakeSceneObject("Quest/uiManager/hudTime/textTime").AddComponent<Text>());
			Set(ui, "textElapsedTime", Host.MakeSceneObject("Quest/uiManager/hudElapsedTime/textElapsedTime").AddComponent<Text>());

			var manager = Host.MakeSceneObject("Quest").AddComponent<QuestGameManager>();
			// The asset holds the values the editor gave it when it was made (QuestGameData.Reset).
			var data = ScriptableObject.CreateInstance<QuestGameData>();
			typeof(QuestGameData).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(data, null);
			Set(manager, "gameData", data);
		}
	}
}
