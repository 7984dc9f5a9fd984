/*
 * Shows a UI prefab for an event and finishes the event when the UI reports that it is done. On
 * start it instantiates the prefab under the engine's top object and picks either the named child
 * or the root as the main UI object. It then applies the configured parameters and subscribes to
 * that object's OnFinish. With m_isWaitShake set, finishing waits until no camera shake is running
 * on the game camera. Input during playback can jump the animation ahead to m_cancelTime, once.
 */
using System;
using System.Globalization;
using LORBERIA;
using UnityEngine;

namespace Contra
{
	/// <summary>
	/// UIを表示するイベント
	/// </summary>
	public class DisplayUIEvent : DirectionalUnitEventBase
	{
		public enum ParamType
		{
			Trigger,
			Integer,
			Float,
			Bool
		}

		[Serializable]
		public class ParamInfo
		{
			public ParamType m_type;

			public string m_key;

			public string m_value;
		}

		public string m_prefabName;

		public string m_mainUIObjectName;

		public float m_cancelTime;

		public bool m_isWaitShake;

		/// <summary>
		/// Applied in order to the main UI object right after it is instantiated.
		/// </summary>
		public ParamInfo[] m_parameters = new ParamInfo[0];

		protected UIController m_uiController;

		protected UIObject m_uiObject;

		protected UIObject m_mainUIObject;

		protected bool m_isCancelled;

		protected bool m_isWaitingShake;

		protected override void OnEventStarted()
		{
			ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
			GameObject topGameObject = gameEngine.GetTopGameObject();
			m_uiController = gameEngine.GetUIController();
			PathFactory pathFactory = new PathFactory("AssetBundle/UI");
			m_uiObject = m_uiController.Instantiate(pathFactory.GetPath("Prefab", m_prefabName), topGameObject);
			// A missing prefab only logs and returns, without adding the finish listener.
			if (m_uiObject == null)
			{
				Debug.LogError(base.name + " : '" + m_prefabName + "' not found?");
				return;
			}
			if (string.IsNullOrEmpty(m_mainUIObjectName))
			{
				m_mainUIObject = m_uiObject;
			}
			else
			{
				m_mainUIObject = m_uiObject.GetUIObject(m_mainUIObjectName);
			}
			SetParameters(m_mainUIObject, m_parameters);
			m_mainUIObject.AddEventListener(delegate(UIEventData data)
			{
				if (data.ev == UIEvent.OnFinish)
				{
					if (m_isWaitShake)
					{
						m_isWaitingShake = true;
					}
					else
					{
						FinishEvent();
					}
				}
			});
		}

		protected override void OnEventUpdate()
		{
			base.OnEventUpdate();
			// Deferred finish: this is checked every frame until the game camera no longer has a
			// CameraShakeEffect.
			if (m_isWaitingShake && !SystemEffect.IsEffect<CameraShakeEffect>(ContraGameEngine.GetInstance().GetGameCamera().gameObject))
			{
				FinishEvent();
			}
			else if (!m_isCancelled && m_cancelTime > 0f && m_uiController.HasInput())
			{
				float animationState = m_mainUIObject.GetAnimationState();
				// Skips only mid-animation. With m_cancelTime 0.8, a press at state 0.5 jumps to
				// 0.8, while a press at 0.1 or at 0.9 is ignored. After a skip, m_isCancelled
				// blocks any further skips.
				if (animationState > 0.2f && animationState < m_cancelTime)
				{
					m_isCancelled = true;
					m_mainUIObject.SetAnimationState(m_cancelTime);
				}
			}
		}

		/// <summary>
		/// m_value is parsed with the invariant culture and throws on bad text; Trigger ignores
		/// m_value.
		/// </summary>
		protected void SetParameters(UIObject uiObject, params ParamInfo[] parameters)
		{
			foreach (ParamInfo paramInfo in parameters)
			{
				switch (paramInfo.m_type)
				{
				case ParamType.Trigger:
					uiObject.SetTrigger(paramInfo.m_key);
					break;
				case ParamType.Integer:
					uiObject.SetInteger(paramInfo.m_key, int.Parse(paramInfo.m_value, CultureInfo.InvariantCulture));
					break;
				case ParamType.Float:
					uiObject.SetFloat(paramInfo.m_key, float.Parse(paramInfo.m_value, CultureInfo.InvariantCulture));
					break;
				case ParamType.Bool:
					uiObject.SetBool(paramInfo.m_key, bool.Parse(paramInfo.m_value));
					break;
				}
			}
		}
	}
}
