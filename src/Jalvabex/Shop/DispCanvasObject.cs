/*
 * Switches entries of m_DispObjects on or off by array index; each id must fall within the array
 * bounds.
 */
using UnityEngine;

namespace Jalvabex.Shop
{
	public class DispCanvasObject : MonoBehaviour {

		public GameObject[] m_DispObjects;
		private RectTransform m_ContentRT;

		public float[] m_DispPos = {0.5f};
		
		// Use this for initialization
		void Start () {
		}

		public void Show ( int id ) {
		    m_DispObjects[id].SetActive(true);
		}
		public void Hide ( int id ) {
		    m_DispObjects[id].SetActive(false);
		}
		public void Disp ( int id ,bool flag ) {
		    m_DispObjects[id].SetActive(flag);
		}
	}

}
