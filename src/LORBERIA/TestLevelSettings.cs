/*
 * Reapplies the serialized level settings through their Apply method on every frame.
 */
using UnityEngine;

namespace LORBERIA
{
	public class TestLevelSettings : ObjectBase
	{
		public LevelPlayer.LevelSettings levelSettings;
		public GameObject[] testPlayGlobals;

		void Update(){
			this.levelSettings.Apply ();
		}
	}

}
