// Stand-in for the X-WeaponTrail effect (Xft.XWeaponTrail): keeps its trail mesh object and on/off state; draws nothing.
using UnityEngine;

namespace Xft
{
	public class XWeaponTrail : MonoBehaviour
	{
		/// <summary>The object that carries the trail mesh; made by Init.</summary>
		public GameObject mMeshObj;

		public bool AllowUpdate;

		bool inited;

		public void Init()
		{
			if (inited) {
				return;
			}
			mMeshObj = new GameObject("_XWeaponTrailMesh: " + gameObject.name);
			mMeshObj.layer = gameObject.layer;
			mMeshObj.AddComponent<MeshFilter>();
			mMeshObj.AddComponent<MeshRenderer>();
			inited = true;
		}

		public void Activate()
		{
			Init();
			gameObject.SetActive(true);
			mMeshObj.SetActive(true);
		}

		public void Deactivate()
		{
			gameObject.SetActive(false);
			if (mMeshObj != null) {
				mMeshObj.SetActive(false);
			}
		}
	}
}
