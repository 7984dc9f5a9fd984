/*
 * Keeps a list of GameObjects pinned to viewport positions and, on each UpdateSystem call, moves
 * every one of them to the world point the camera maps that position to. Initialize must supply a
 * camera before Add accepts anything, and Remove and SetPosition find the entry by object
 * reference.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LORBERIA
{
	public class ObjectUI : SystemBase
	{
		//--------------------
		// データ定義
		//--------------------
		private class UIData
		{
			public GameObject	gameObject;
			/// <summary>
			/// Only x and y are read by UpdateSystem; the z component is ignored.
			/// </summary>
			public Vector3		positionViewport = Vector2.zero;	// ビューポート座標だから、ちゃんと(0.0f, 1.0f)で入れてちょ

			public UIData(GameObject obj, Vector2 position) {
				gameObject			= obj;
				positionViewport	= position;
			}
		}

		
		//--------------------
		// メンバ変数
		//--------------------
		private Camera			m_camera;
		private List<UIData>	m_uiList = new List<UIData>();


		//--------------------
		// 基本処理
		//--------------------
		public ObjectUI() {
		}

		// 初期化処理
		public bool Initialize(Camera camera) {
			if (camera == null) {
				return false;
			}

			m_camera = camera;

			return true;
		}

		/// <summary>
		/// There is no duplicate check, so the same object can be added twice; Remove and
		/// SetPosition then act only on the first matching entry.
		/// </summary>
		public bool Add(GameObject gameObject, Vector2 position) {
			if (gameObject == null || m_camera == null) {
				return false;
			}

			m_uiList.Add(new UIData(gameObject, position));

			return true;
		}

		public bool Remove(GameObject gameObject) {
			UIData data = GetUIData(gameObject);
			if (data != null) {
				m_uiList.Remove(data);

				return true;
			}

			return false;
		}

		public bool Clear() {
			if (m_uiList == null) {
				return false;
			}

			m_uiList.Clear();

			return true;
		}

		public bool SetPosition(GameObject gameObject, Vector2 position) {
			UIData data = GetUIData(gameObject);
			if (data == null) {
				return false;
			}

			data.positionViewport = position;

			return true;
		}


		//****************************************
		// 更新処理
		//****************************************
		public void UpdateSystem() {
			if (m_camera == null) {
				return;
			}

			foreach (var data in m_uiList) {
				// The depth passed is the distance from the camera, taken as minus the camera's z.
				// For a camera at z = -10 that is 10, which lands on the z = 0 plane when the
				// camera looks along +z.
				var pos = m_camera.ViewportToWorldPoint(new Vector3(data.positionViewport.x, data.positionViewport.y, -m_camera.transform.position.z));
				data.gameObject.transform.position = pos;
			}
		}



		//****************************************
		// ゲッター・セッター関数
		//****************************************
		UIData GetUIData(GameObject gameObject) {
			foreach (var data in m_uiList) {
				if (data.gameObject == gameObject) {
					return data;
				}
			}

			return null;
		}
	}
}
