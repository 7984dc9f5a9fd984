/*
 * Component reporting a stage difficulty; GetStageDifficult returns NORMAL on every call.
 */
using UnityEngine;

public class TestGameStart : MonoBehaviour
{
	public enum STAGE_DIFFICULT2
	{
		UNKNOWN,
		NORMAL,
		HARD,
	}
	
	public TestGameStart.STAGE_DIFFICULT2 GetStageDifficult()
	{
		return STAGE_DIFFICULT2.NORMAL;
	}
}
