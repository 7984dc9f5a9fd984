/*
 * Method attribute that holds one read-only text, set at construction.
 */
using System;

namespace LORBERIA
{
	// タスク関数に付けるデバッグ表示用の名前
	[AttributeUsage(AttributeTargets.Method)]
	public class TaskDebugStringAttribute : Attribute
	{
		public readonly string text;

		public TaskDebugStringAttribute(string text)
		{
			this.text = text;
		}
	}
}
