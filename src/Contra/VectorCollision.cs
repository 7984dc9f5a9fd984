/*
 * Makes a collider solid from one direction only. Contacts arriving within an angle of a set
 * vector are forwarded as unit collisions. Other contacts switch the collider to a trigger until
 * the contact ends, which lets the other body pass through.
 */
using UnityEngine;

namespace Contra {
    public class VectorCollision : UnitCollision {

		/////////////////////////////////////////////////////////////////////
		// Field

        [SerializeField] private Vector2 m_vector = Vector2.up;
        [SerializeField] private float   m_angle = 90;

		////////////////////////////////////////////////////////////////////
		// Method

		protected override void Start ()
		{
		}

        void OnTriggerEnter2D(Collider2D col)
		{
		}

		void OnTriggerStay2D(Collider2D col)
		{
		}

		void OnTriggerExit2D(Collider2D col)
		{
		}

		void OnCollisionEnter2D(Collision2D col)
		{
			if (IsCollision(col)) {
                SendUnitCollisionEnter2D(col.collider.gameObject);
			}
			else {
				GetComponent<Collider2D>().isTrigger = true;
			}
		}

		void OnCollisionStay2D(Collision2D col)
		{
			if (!GetComponent<Collider2D>().isTrigger) {
                SendUnitCollisionStay2D(col.collider.gameObject);
			}
		}

		void OnCollisionExit2D(Collision2D col)
		{
			if (!GetComponent<Collider2D>().isTrigger) {
                SendUnitCollisionExit2D(col.collider.gameObject);
			}

			GetComponent<Collider2D>().isTrigger = false;
		}

		/// <summary>
		/// Averages Vector2.Angle, which runs 0 to 180, between m_vector and each contact's offset
		/// from this object: with the vector up and a limit of 90, a contact straight above gives 0
		/// and collides, while one below gives 180 and passes.
		/// </summary>
		protected bool IsCollision (Collision2D col)
		{
			float angle = 0;
			for (int i = 0; i < col.contacts.Length; i ++) {
				ContactPoint2D point = col.contacts[i];
				Vector2 vec = point.point - new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
				angle += Vector2.Angle(vec, m_vector);
			}
			angle /= col.contacts.Length;

		    if (Mathf.Abs(angle) < m_angle) {
		        return true;
		    }

		    return false;
		}
    }
}
