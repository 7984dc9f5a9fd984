// Engine stand-in: UnityEngine.EventSystems input modules. They keep their settings; no input is processed.
namespace UnityEngine.EventSystems
{
	[RequireComponent(typeof(EventSystem))]
	public abstract class BaseInputModule : UIBehaviour
	{
		protected EventSystem eventSystem
		{
			get { return GetComponent<EventSystem>(); }
		}

		public abstract void Process();

		public virtual bool IsModuleSupported()
		{
			return true;
		}

		public virtual bool ShouldActivateModule()
		{
			return enabled && gameObject.activeInHierarchy;
		}

		public virtual void DeactivateModule()
		{
		}

		public virtual void ActivateModule()
		{
		}

		public virtual void UpdateModule()
		{
		}

		/// <summary>
		/// Here every module, StandaloneInputModule too, gives false; in Unity, PointerInputModule
		/// overrides this to report whether the last pointer entered an object.
		/// </summary>
		public virtual bool IsPointerOverGameObject(int pointerId)
		{
			return false;
		}
	}

	public abstract class PointerInputModule : BaseInputModule
	{
		public const int kMouseLeftId = -1;
		public const int kMouseRightId = -2;
		public const int kMouseMiddleId = -3;
		public const int kFakeTouchesId = -4;
	}

	public class StandaloneInputModule : PointerInputModule
	{
		private string m_HorizontalAxis = "Horizontal";
		private string m_VerticalAxis = "Vertical";
		private string m_SubmitButton = "Submit";
		private string m_CancelButton = "Cancel";
		private float m_InputActionsPerSecond = 10f;
		private float m_RepeatDelay = 0.5f;
		private bool m_ForceModuleActive;

		public bool forceModuleActive
		{
			get { return m_ForceModuleActive; }
			set { m_ForceModuleActive = value; }
		}

		public float inputActionsPerSecond
		{
			get { return m_InputActionsPerSecond; }
			set { m_InputActionsPerSecond = value; }
		}

		public float repeatDelay
		{
			get { return m_RepeatDelay; }
			set { m_RepeatDelay = value; }
		}

		public string horizontalAxis
		{
			get { return m_HorizontalAxis; }
			set { m_HorizontalAxis = value; }
		}

		public string verticalAxis
		{
			get { return m_VerticalAxis; }
			set { m_VerticalAxis = value; }
		}

		public string submitButton
		{
			get { return m_SubmitButton; }
			set { m_SubmitButton = value; }
		}

		public string cancelButton
		{
			get { return m_CancelButton; }
			set { m_CancelButton = value; }
		}

		/// <summary>
		/// Empty here, so no events are sent; Unity's version reads mouse, touch and these axes and
		/// buttons.
		/// </summary>
		public override void Process()
		{
		}
	}

	[System.Obsolete("TouchInputModule is no longer required as Touch input is now handled in StandaloneInputModule.")]
	public class TouchInputModule : PointerInputModule
	{
		private bool m_ForceModuleActive;

		public bool forceModuleActive
		{
			get { return m_ForceModuleActive; }
			set { m_ForceModuleActive = value; }
		}

		public override void Process()
		{
		}
	}
}
