/*
 * Debug screen that lists sound labels as buttons and plays the chosen one. Initialization adds
 * one button for each label value from 0 to 62, grouped five to an index, in an area 50 pixels
 * below the camera rect's top. Clicking a button plays that label through the sound engine. OnGUI
 * draws a Back Title button that removes this sequence, then lets the button manager handle its
 * own buttons. OnTerminate releases the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LORBERIA;
using LORBERIA.DebugSystem;

namespace Contra
{
	public class SoundTestSequence : ContraSequenceBase
	{
		private LORBERIA.DebugSystem.ButtonManager m_debugButtonManager = new LORBERIA.DebugSystem.ButtonManager();

		public SoundTestSequence()
		{
		}
		public override void OnInitialize(Sequence tPreSeq)
		{
			Camera camera = ContraGameEngine.GetInstance().GetGameCamera();
			Rect rect = camera.pixelRect;
			// Moves the button area down by the height of the 50-pixel Back Title button.
			rect.y += 50;
			m_debugButtonManager.Initialize(rect);

			int spaceLine = 5;
			for (int i = 0; i < 63; i++) {
				// Integer division groups labels five at a time: 0 to 4 go to index 0, 5 to 9 to
				// index 1.
				int index = i / spaceLine;
				SoundDefine.Label label = (SoundDefine.Label)i;
				// The button's state string is the label's number, which SePlayCallback gets back
				// on a click.
				m_debugButtonManager.Add(new LORBERIA.DebugSystem.Button(label.ToString(), i.ToString(), SePlayCallback), index);
			}
		}
		public override void OnUpdateSystem()
		{

		}
		public override void OnUpdate()
		{

		}
		public override void OnParallelUpdate()
		{

		}
		public override void OnGUI()
		{
			if(GUI.Button(new Rect(0, 0, 200, 50), "Back Title"))
			{
				ContraGameEngine.GetCommonWork().GameEngine.GetSequenceManager().Remove();
			}
			m_debugButtonManager.UpdateSystem();



		}
		public override void OnParallelOnGUI()
		{

		}
		public override void OnTerminate()
		{
			m_debugButtonManager.Terminate();
		}
		public override void OnSleep(Sequence tChildSeq)
		{

		}
		public override void OnReturn(Sequence tChildSeq)
		{

		}

		public override void OnMessage(System.Object tMes)
		{

		}

		/// <summary>
		/// Parses the state back to a label and plays the sound by the label's name, returning the
		/// state unchanged.
		/// </summary>
		private string SePlayCallback(string strNowState)
		{
			if(ContraGameEngine.GetInstance() == null)
			{
				return strNowState;
			}

			var seEngine = ContraGameEngine.GetInstance().GetSoundEngine();

			SoundDefine.Label label = (SoundDefine.Label)(int.Parse(strNowState));
			seEngine.Play(label.ToString());

			return strNowState;
		}
	}
}
