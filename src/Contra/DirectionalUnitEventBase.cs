/*
 * Event base that carries a move direction, defaulting to Right, and reports whether that
 * direction is horizontal.
 */
namespace Contra
{
	public class DirectionalUnitEventBase : UnitEvent
	{
		public enum MoveDirection
		{
			Left,
			Right,
			Up,
			Down
		}

		public MoveDirection m_moveDirection = MoveDirection.Right;

		public bool IsHorizontal()
		{
			bool flag = false;
			switch (m_moveDirection)
			{
			case MoveDirection.Left:
			case MoveDirection.Right:
				return true;
			case MoveDirection.Up:
			case MoveDirection.Down:
				return false;
			// Values outside the enum fall through to false.
			default:
				return flag;
			}
		}
	}
}
