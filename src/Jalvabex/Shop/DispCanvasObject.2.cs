/*
 * Toggles the active state of the objects in m_DispObjects by index; Show, Hide and Disp all index
 * the array directly, so an out-of-range id throws.
 */
using UnityEngine;

namespace JALVABEX.Shop
{
	/// <summary>
	/// Disp Canvas Object
	/// </summary>
	public class DispCanvasObject : MonoBehaviour {
		
		public float[] m_DispPos = new float[]{ 0.5f };	
																
		public GameObject[] m_DispObjects;					//消すオブジェクト
		
		RectTransform m_ContentRT;

		// Use this for initialization
		void Start () {
		
		}
		
		public void Show(int id)
		{
			m_DispObjects[id].SetActive(true);
		}
		
		public void Hide(int id)
		{
			m_DispObjects[id].SetActive(false);
		}
		
		public void Disp(int id, bool flag)
		{
			m_DispObjects[id].SetActive(flag);
		}
	}
}
