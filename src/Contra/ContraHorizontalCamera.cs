/*
 * Two camera controllers that follow the player with the engine's game camera and differ only in
 * their rect values. Both read CommonWork.Player in the constructor, so the player must be set
 * first.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
	public class ContraHorizontalCamera : CameraController
	{
		public ContraHorizontalCamera() : base(null, null)
		{
			SetCamera(ContraGameEngine.GetInstance().GetGameCamera());
			SetAtObject(ContraGameEngine.GetCommonWork().Player.gameObject);
			SetAtRect(Rect.MinMaxRect(0.00f, 0.1f, 0.00f, -0.2f));
			SetAtMovableScope(Rect.MinMaxRect(0.49f, 0.51f, 0.51f, 0.49f));
		}
	}

	public class ContraVierticalCamera : CameraController
	{
		public ContraVierticalCamera() : base(null, null)
		{
			SetCamera(ContraGameEngine.GetInstance().GetGameCamera());
			SetAtObject(ContraGameEngine.GetCommonWork().Player.gameObject);
			SetAtRect(Rect.MinMaxRect(0.00f, 0.1f, 0.00f, -0.4f));
			// The vertical movable scope passes y as 0.9 and 0.4, against 0.51 and 0.49 in the
			// horizontal one.
			SetAtMovableScope(Rect.MinMaxRect(0.49f, 0.9f, 0.51f, 0.4f));
		}
	}
}
