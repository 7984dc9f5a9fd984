/*
 * Loads a level, either from a level pack's root prefab and settings or from scene blocks already
 * in the scene, then runs the camera through linked scene blocks. Loading ends in StartLevel,
 * which makes one block current through SwitchToSceneBlock. Next then activates the following
 * block and sets the Next state. Each UpdateSystem call moves the camera by the registered
 * adjustments and clamps it to the movable area and any axis locks. It switches blocks once the
 * camera view fits inside the next block. Level values and difficulty parameters are read from the
 * loaded settings and root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORBERIA
{
	/// <summary>
	/// レベルプレイヤー
	/// レベルパック(ルートプレハブとレベル設定)を読み込み、シーンブロックを順に有効化しながら
	/// 登録したカメラを現在のシーンブロック(次へ進める状態なら次のシーンブロックも)の中に収める.
	/// </summary>
	public class LevelPlayer : SystemBase
	{
		/// <summary>
		/// レベル設定. Apply でシーンブロックの大きさなどを CurrentLevelSettings に反映する.
		/// values はレベル毎の値 (GetInteger / GetFloat で読む).
		/// </summary>
		[Serializable]
		public class LevelSettings
		{
			[Serializable]
			public class Value
			{
				public string key = string.Empty;
				public string value = string.Empty;
			}

			public float sceneBlockAspectH = DefaultLevelSettings.SceneBlockAspectH;
			public float sceneBlockAspectV = DefaultLevelSettings.SceneBlockAspectV;
			public float sceneBlockWidth = DefaultLevelSettings.SceneBlockWidth;
			public float sceneBlockResolution = DefaultLevelSettings.SceneBlockResolution;
			public float pixelsPerUnit = DefaultLevelSettings.PixelsPerUnit;
			public float cameraZ = DefaultLevelSettings.CameraZ;
			public float uiHeightRatio = DefaultLevelSettings.UIHeightRatio;
			/// <summary>
			/// Looked up by Find, so with duplicate keys only the first entry is ever read.
			/// </summary>
			public List<Value> values = new List<Value>();

			/// <summary>
			/// Writes process-wide values. The height comes from the aspect: for example H 16, V 9
			/// and width 16 give an aspect of about 1.78 and a height of 9.
			/// </summary>
			public void Apply()
			{
				CurrentLevelSettings.SceneBlockAspect = sceneBlockAspectH / sceneBlockAspectV;
				CurrentLevelSettings.SceneBlockWidth = sceneBlockWidth;
				CurrentLevelSettings.SceneBlockHeight = sceneBlockWidth / CurrentLevelSettings.SceneBlockAspect;
				CurrentLevelSettings.SceneBlockResolution = sceneBlockResolution;
				CurrentLevelSettings.PixelsPerUnit = pixelsPerUnit;
				// Reciprocal of the pixel density, e.g. 100 pixels per unit gives 0.01 units per
				// pixel.
				CurrentLevelSettings.UnitsPerPixel = 1.0f / pixelsPerUnit;
				CurrentLevelSettings.CameraZ = cameraZ;
				CurrentLevelSettings.UIHeightRatio = uiHeightRatio;
			}

			/// <summary>
			/// Linear scan that returns null when the key is absent, which GetInteger and GetFloat
			/// turn into their default values.
			/// </summary>
			public string Find(string key)
			{
				foreach (Value v in values)
				{
					if (v.key == key)
					{
						return v.value;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// 難易度別パラメータ. レベル内に置き、difficulty が空のものは全難易度に使う.
		/// </summary>
		public class LevelParameter : LevelObjectBase
		{
			/// <summary>
			/// Matched exactly against the requested difficulty in GetLevelParameter. An empty
			/// value makes the parameter the fallback.
			/// </summary>
			public string difficulty = string.Empty;
		}

		/// <summary>
		/// レベルプレイヤーのイベント
		/// </summary>
		public enum EventType
		{
			OnNotifyMoveLeft,
			OnNotifyMoveRight,
			OnNotifyMoveUp,
			OnNotifyMoveDown,
		}

		/// <summary>
		/// 現在のシーンブロックの状態. Stay はカメラがシーンブロック内に留まり、Next は次のシーンブロックへ進める.
		/// </summary>
		public enum SceneBlockState
		{
			Stay,
			Next,
		}

		/// <summary>
		/// One entry per owner. Its speed is units per second, scaled by Time.deltaTime in
		/// UpdateSystem.
		/// </summary>
		private class CameraAdjustment
		{
			public GameObject owner;
			public Vector3 speed;
		}

		private LevelSettings m_levelSettings = null;
		private GameObject m_root = null;
		private string m_difficulty = string.Empty;
		private bool m_isLoaded = false;

		private List<SceneBlock> m_sceneBlocks = new List<SceneBlock>();
		private SceneBlock m_currentSceneBlock = null;
		/// <summary>
		/// Stay keeps the camera inside the current block. Next widens the movable area to include
		/// the next block and lets UpdateSystem switch to it.
		/// </summary>
		private SceneBlockState m_sceneBlockState = SceneBlockState.Stay;
		/// <summary>
		/// Chooses nextSceneBlockAlt over nextSceneBlock in GetNextSceneBlock. It is reset on every
		/// block switch.
		/// </summary>
		private bool m_isAltRoute = false;

		private Camera m_camera = null;
		/// <summary>
		/// Zero or less snaps the camera to the clamped target. A value between 0 and 1 is the lerp
		/// fraction applied per UpdateSystem call.
		/// </summary>
		private float m_cameraSmooth = 0.0f;
		private List<CameraAdjustment> m_cameraAdjustments = new List<CameraAdjustment>();
		private bool m_isCameraShiftLock = false;
		private bool m_isLockProgressEnd = false;

		/// <summary>
		/// The min/max values only matter while their flag is set. Unset clears the flag and leaves
		/// the old bounds in place.
		/// </summary>
		private bool m_isHorizontalLock = false;
		private float m_horizontalLockMin;
		private float m_horizontalLockMax;
		private bool m_isVerticalLock = false;
		private float m_verticalLockMin;
		private float m_verticalLockMax;

		private Action<EventType, SceneBlock> m_eventListener = null;

		//-------------------------------------------------------------------------
		// 読み込み
		//-------------------------------------------------------------------------

		/// <summary>
		/// レベルパックを非同期に読み込む. isSetup が true なら読み込んだレベルを player に展開する.
		/// callback には失敗したかが渡される.
		/// </summary>
		public static void LoadLevelPackAsync(LevelPlayer player, string path, ResourceManager resourceManager, GameObject parent, Action<bool> callback, bool isSetup)
		{
			LevelPack.LoadAsync(path, resourceManager, (bool isError, LevelPack pack) =>
			{
				// Setup runs only after a successful load. The callback is still told about errors
				// even when isSetup is false.
				if (!isError && isSetup)
				{
					player.Setup(pack, parent);
				}

				if (callback != null)
				{
					callback(isError);
				}
			});
		}

		/// <summary>
		/// シーンブロックの中身をプレハブから展開する (初回のみ).
		/// </summary>
		public static void UnpackSceneBlockChildrenFromPrefab(SceneBlock sceneBlock)
		{
			// contentsPrefab is cleared before instantiating, so a second call for the same block
			// returns here and nothing is unpacked twice.
			GameObject prefab = sceneBlock.contentsPrefab as GameObject;
			if (prefab == null)
			{
				return;
			}
			sceneBlock.contentsPrefab = null;

			GameObject contents = UnityEngine.Object.Instantiate(prefab);
			// Children are copied out first, because reparenting while enumerating the transform
			// would change the list being walked.
			List<Transform> children = new List<Transform>();
			foreach (Transform child in contents.transform)
			{
				children.Add(child);
			}
			foreach (Transform child in children)
			{
				child.SetParent(sceneBlock.transform, false);
			}
			// Only the now-empty container is destroyed. The children have already moved under the
			// scene block.
			UnityEngine.Object.Destroy(contents);
		}

		/// <summary>
		/// リソースマネージャーからレベルを読み込む. 読み込みが終わると IsLoaded が true になる.
		/// </summary>
		public void LoadFromResourceManagerAsync(string path, string difficulty, ResourceManager resourceManager, GameObject parent)
		{
			// Clears the previous level first. IsLoaded stays false until Setup reaches
			// StartLevel.
			Unload();
			m_difficulty = difficulty;
			LoadLevelPackAsync(this, path, resourceManager, parent, null, true);
		}

		/// <summary>
		/// 現在のシーンに置かれたシーンブロックからレベルを作る. startSceneBlock は開始シーンブロックの名前 (null なら Start 型).
		/// </summary>
		public bool LoadFromCurrentScene(string difficulty, string startSceneBlock)
		{
			Unload();
			m_difficulty = difficulty;

			// Without the include-inactive flag, Unity returns only active blocks, so disabled
			// blocks in the scene are not part of the level.
			SceneBlock[] blocks = UnityEngine.Object.FindObjectsOfType<SceneBlock>();
			if (blocks.Length == 0)
			{
				return false;
			}

			m_sceneBlocks.AddRange(blocks);
			StartLevel(FindStartSceneBlock(startSceneBlock));
			return true;
		}

		/// <summary>
		/// 読み込み済みか
		/// </summary>
		public bool IsLoaded
		{
			get { return m_isLoaded; }
		}

		/// <summary>
		/// レベルを破棄する
		/// </summary>
		public void Unload()
		{
			// Unity's Destroy is deferred to the end of the frame. The registered camera,
			// smoothing value and event listeners are not reset here, so they carry over to the
			// next level.
			if (m_root != null)
			{
				UnityEngine.Object.Destroy(m_root);
			}
			m_root = null;
			m_levelSettings = null;
			m_isLoaded = false;
			m_sceneBlocks.Clear();
			m_currentSceneBlock = null;
			m_sceneBlockState = SceneBlockState.Stay;
			m_isAltRoute = false;
			m_cameraAdjustments.Clear();
			m_isCameraShiftLock = false;
			m_isLockProgressEnd = false;
			m_isHorizontalLock = false;
			m_isVerticalLock = false;
		}

		//-------------------------------------------------------------------------
		// 更新
		//-------------------------------------------------------------------------

		/// <summary>
		/// カメラをシーンブロック内に収め、カメラが次のシーンブロックに入り切ったら切り替える.
		/// </summary>
		public void UpdateSystem()
		{
			// GetMovableRect dereferences the current block, so this guard must stay in front of
			// it.
			if (!m_isLoaded || m_camera == null || m_currentSceneBlock == null)
			{
				return;
			}

			Vector3 pos = m_camera.transform.position;

			// カメラ補正
			foreach (CameraAdjustment adjustment in m_cameraAdjustments)
			{
				// Adjustments add up. For example, speeds (2,0,0) and (1,0,0) at a deltaTime of
				// 0.5 move x by 1.5.
				pos += adjustment.speed * Time.deltaTime;
			}

			// 移動範囲に収める
			Vector2 half = GetCameraHalfSize(m_camera);
			Rect area = GetMovableRect();
			Vector3 target = pos;
			// Keeps the whole view inside the area. With area x from 0 to 20 and a half width of
			// 8, the camera x is held in [8, 12].
			target.x = Clamp(target.x, area.xMin + half.x, area.xMax - half.x);
			target.y = Clamp(target.y, area.yMin + half.y, area.yMax - half.y);
			// Locks narrow the result further, so the camera ends up inside both the area and the
			// lock range.
			if (m_isHorizontalLock)
			{
				target.x = Clamp(target.x, m_horizontalLockMin + half.x, m_horizontalLockMax - half.x);
			}
			if (m_isVerticalLock)
			{
				target.y = Clamp(target.y, m_verticalLockMin + half.y, m_verticalLockMax - half.y);
			}

			if (0.0f < m_cameraSmooth)
			{
				// Lerps from the current position, not from pos. With a smooth of 0.2, going from
				// 0 toward 10 gives 2 on this call.
				target = Vector3.Lerp(m_camera.transform.position, target, m_cameraSmooth);
			}
			m_camera.transform.position = target;

			// 次のシーンブロックにカメラが入り切ったら切り替え
			SceneBlock next = GetNextSceneBlock();
			// The switch happens only when the full camera rectangle is inside the next block, not
			// just when it overlaps.
			if (m_sceneBlockState == SceneBlockState.Next && next != null && next.Contains(GetCameraRect(m_camera)))
			{
				SwitchToSceneBlock(next);
			}
		}

		//-------------------------------------------------------------------------
		// シーンブロック
		//-------------------------------------------------------------------------

		public SceneBlock GetCurrentSceneBlock()
		{
			return m_currentSceneBlock;
		}

		public SceneBlock GetNextSceneBlock()
		{
			if (m_currentSceneBlock == null)
			{
				return null;
			}
			// A missing alt link falls back to the main link, so the alt route only differs where
			// a block defines one.
			if (m_isAltRoute && m_currentSceneBlock.nextSceneBlockAlt != null)
			{
				return m_currentSceneBlock.nextSceneBlockAlt;
			}
			return m_currentSceneBlock.nextSceneBlock;
		}

		public SceneBlockState GetCurrentSceneBlockState()
		{
			return m_sceneBlockState;
		}

		public Rect GetCurrentSceneBlockRect()
		{
			if (m_currentSceneBlock == null)
			{
				// A zero-sized rect at the origin when nothing is current.
				return new Rect();
			}
			return m_currentSceneBlock.GetRect();
		}

		/// <summary>
		/// 指定のシーンブロックを現在のシーンブロックにする
		/// </summary>
		public void SwitchToSceneBlock(SceneBlock sceneBlock)
		{
			if (sceneBlock == null || sceneBlock == m_currentSceneBlock)
			{
				return;
			}

			// The old block gets its move-out event before the new block receives activate or
			// move-in.
			SceneBlock old = m_currentSceneBlock;
			if (old != null)
			{
				old.InvokeOnSceneBlockMoveOut();
			}

			m_currentSceneBlock = sceneBlock;
			m_isAltRoute = false;
			// Activate and its event fire only for an inactive block. StartLevel deactivates the
			// start block for this reason.
			if (!sceneBlock.gameObject.activeSelf)
			{
				sceneBlock.Activate();
				sceneBlock.InvokeOnSceneBlockActivate();
			}
			sceneBlock.canEnter = true;
			sceneBlock.InvokeOnSceneBlockMoveIn();

			// The old block stays active when it is linked as one of the new block's next blocks
			// or is marked to keep links. Otherwise it is deactivated after the new block has
			// moved in.
			if (old != null && !old.keepLinksOverSceneBlock && old != sceneBlock.nextSceneBlock && old != sceneBlock.nextSceneBlockAlt)
			{
				old.Deactivate();
			}

			// The state is reset to Stay first. Auto-activation then calls Next, which preferring
			// the main link over the alt link when both flags are set.
			m_sceneBlockState = SceneBlockState.Stay;
			if (sceneBlock.autoActivateNext && sceneBlock.nextSceneBlock != null)
			{
				Next(false);
			}
			else if (sceneBlock.autoActivateNextAlt && sceneBlock.nextSceneBlockAlt != null)
			{
				Next(true);
			}
		}

		/// <summary>
		/// 次のシーンブロックを有効にして、カメラを進められるようにする. isAlt なら分岐先へ.
		/// </summary>
		public void Next(bool isAlt)
		{
			if (m_currentSceneBlock == null)
			{
				return;
			}

			// The route is stored even when no next block exists. Next(true) on a block with no
			// alt link advances along the main link.
			m_isAltRoute = isAlt;
			SceneBlock next = GetNextSceneBlock();
			if (next == null)
			{
				return;
			}

			if (!next.gameObject.activeSelf)
			{
				next.Activate();
				next.InvokeOnSceneBlockActivate();
			}
			m_sceneBlockState = SceneBlockState.Next;
			// The Next event fires on the current block after the next block has been activated.
			m_currentSceneBlock.InvokeOnSceneBlockNext();
		}

		/// <summary>
		/// 次のシーンブロックへの自動の進行を止める
		/// </summary>
		public void DisableNext()
		{
			if (m_currentSceneBlock == null)
			{
				return;
			}
			m_currentSceneBlock.DisableNext();
			// The block itself is told first. The player then returns to Stay, so the movable area
			// shrinks back to the current block.
			m_sceneBlockState = SceneBlockState.Stay;
		}

		//-------------------------------------------------------------------------
		// 進行度
		//-------------------------------------------------------------------------

		/// <summary>
		/// 開始シーンブロックから最後のシーンブロックまでの、カメラの進んだ割合 (0～1)
		/// </summary>
		public float GetLevelProgress(Camera camera)
		{
			if (!m_isLoaded || camera == null || m_sceneBlocks.Count == 0)
			{
				return 0.0f;
			}

			// Only the main nextSceneBlock chain is followed. The visited list stops the walk if
			// the links loop back.
			SceneBlock start = FindStartSceneBlock(null);
			Rect first = start.GetRect();
			Rect last = first;
			List<SceneBlock> visited = new List<SceneBlock>();
			for (SceneBlock block = start; block != null && !visited.Contains(block); block = block.nextSceneBlock)
			{
				visited.Add(block);
				last = block.GetRect();
			}

			Vector2 half = GetCameraHalfSize(camera);
			float from = first.xMin + half.x;
			float to = last.xMax - half.x;
			if (to <= from)
			{
				// When the chain is no wider than the view there is no range to measure, so the
				// result is all or nothing based on IsProgressEnd.
				return IsProgressEnd() ? 1.0f : 0.0f;
			}
			// Example: first xMin 0, last xMax 60 and half width 8 give a range from 8 to 52, so a
			// camera x of 30 yields 22/44 = 0.5.
			return Mathf.Clamp01((camera.transform.position.x - from) / (to - from));
		}

		/// <summary>
		/// 進行が終わりに来たか (最後のシーンブロックにいるか、終わりとして固定されているか)
		/// </summary>
		public bool IsProgressEnd()
		{
			if (m_isLockProgressEnd)
			{
				return true;
			}
			// True on a block with no next link on the active route, including an alt-route
			// fallback to a null main link.
			return m_currentSceneBlock != null && GetNextSceneBlock() == null;
		}

		public void SetLockProgressEnd(bool isLock)
		{
			m_isLockProgressEnd = isLock;
		}

		//-------------------------------------------------------------------------
		// カメラ
		//-------------------------------------------------------------------------

		/// <summary>
		/// カメラを登録する. isSetPosition なら現在のシーンブロックの左下にカメラの表示範囲を合わせる.
		/// </summary>
		public void RegistCamera(Camera camera, bool isSetPosition)
		{
			m_camera = camera;
			if (isSetPosition && camera != null && m_currentSceneBlock != null)
			{
				Rect rect = m_currentSceneBlock.GetRect();
				Vector2 half = GetCameraHalfSize(camera);
				// Places the bottom-left corner of the view on the block's bottom-left corner and
				// keeps the camera's z.
				camera.transform.position = new Vector3(rect.xMin + half.x, rect.yMin + half.y, camera.transform.position.z);
			}
		}

		public void UnregistCamera(Camera camera)
		{
			if (m_camera == camera)
			{
				m_camera = null;
			}
		}

		/// <summary>
		/// カメラを追従の割合 (1 で即時) で動かす
		/// </summary>
		public void SetCameraSmooth(Camera camera, float smooth)
		{
			// Also replaces the registered camera, so this call can change which camera
			// UpdateSystem moves.
			m_camera = camera;
			m_cameraSmooth = smooth;
		}

		/// <summary>
		/// owner の間、カメラを毎秒 speed だけ動かす
		/// </summary>
		public void AddCameraAdjustment(Camera camera, GameObject owner, Vector3 speed)
		{
			// Entries are matched by owner only, so adding again for the same owner replaces its
			// speed instead of stacking it.
			RemoveCameraAdjustment(camera, owner);
			m_cameraAdjustments.Add(new CameraAdjustment { owner = owner, speed = speed });
		}

		public void RemoveCameraAdjustment(Camera camera, GameObject owner)
		{
			m_cameraAdjustments.RemoveAll(a => a.owner == owner);
		}

		/// <summary>
		/// カメラのシフト(シーンブロックのシフト範囲への移動)を止める
		/// </summary>
		public void SetCameraShiftLock(bool isLock)
		{
			m_isCameraShiftLock = isLock;
		}

		/// <summary>
		/// カメラの横方向を centerX を中心とした length の範囲に固定する. 0 より大きい otherLength なら、縦も現在位置を中心にその長さで固定する.
		/// </summary>
		public void SetHorizontalLock(float centerX, float length, float otherLength)
		{
			m_isHorizontalLock = true;
			// Example: a center of 10 and a length of 16 give a range of 2 to 18. UpdateSystem
			// then subtracts the view half width, e.g. 8, leaving the camera x fixed at 10.
			m_horizontalLockMin = centerX - length * 0.5f;
			m_horizontalLockMax = centerX + length * 0.5f;
			// The other axis is centered on the camera's current position and is skipped when no
			// camera is registered.
			if (0.0f < otherLength && m_camera != null)
			{
				m_isVerticalLock = true;
				m_verticalLockMin = m_camera.transform.position.y - otherLength * 0.5f;
				m_verticalLockMax = m_camera.transform.position.y + otherLength * 0.5f;
			}
		}

		/// <summary>
		/// カメラの縦方向を centerY を中心とした length の範囲に固定する. 0 より大きい otherLength なら、横も現在位置を中心にその長さで固定する.
		/// </summary>
		public void SetVerticalLock(float centerY, float length, float otherLength)
		{
			m_isVerticalLock = true;
			m_verticalLockMin = centerY - length * 0.5f;
			m_verticalLockMax = centerY + length * 0.5f;
			if (0.0f < otherLength && m_camera != null)
			{
				m_isHorizontalLock = true;
				m_horizontalLockMin = m_camera.transform.position.x - otherLength * 0.5f;
				m_horizontalLockMax = m_camera.transform.position.x + otherLength * 0.5f;
			}
		}

		public void UnsetHorizontalLock()
		{
			m_isHorizontalLock = false;
		}

		public void UnsetVerticalLock()
		{
			m_isVerticalLock = false;
		}

		/// <summary>
		/// カメラが固定されているか
		/// </summary>
		public bool IsLocking()
		{
			// Stay also counts as locked, because the camera cannot leave the current block in
			// that state.
			return m_isHorizontalLock || m_isVerticalLock || m_sceneBlockState == SceneBlockState.Stay;
		}

		/// <summary>
		/// bounds をカメラの表示範囲に戻すための移動量
		/// </summary>
		public Vector3 GetDeltaVectorWithLock(Rect bounds, Camera camera)
		{
			// Returns the shift that brings bounds back inside the view. For example, bounds xMin
			// -1 with view xMin 0 gives delta.x +1. When bounds are wider than the view, the left
			// or bottom edge wins.
			Vector3 delta = Vector3.zero;
			if (camera == null)
			{
				return delta;
			}

			Rect view = GetCameraRect(camera);
			if (bounds.xMin < view.xMin)
			{
				delta.x = view.xMin - bounds.xMin;
			}
			else if (view.xMax < bounds.xMax)
			{
				delta.x = view.xMax - bounds.xMax;
			}
			if (bounds.yMin < view.yMin)
			{
				delta.y = view.yMin - bounds.yMin;
			}
			else if (view.yMax < bounds.yMax)
			{
				delta.y = view.yMax - bounds.yMax;
			}
			return delta;
		}

		//-------------------------------------------------------------------------
		// 通知
		//-------------------------------------------------------------------------

		public void AddEventListener(Action<EventType, SceneBlock> listener)
		{
			// Multicast delegate: adding the same listener twice makes it fire twice.
			m_eventListener += listener;
		}

		public void RemoveEventListener(Action<EventType, SceneBlock> listener)
		{
			m_eventListener -= listener;
		}

		public void NotifyMoveLeft(Camera camera, Vector3 cameraPosition)
		{
			Notify(EventType.OnNotifyMoveLeft);
		}

		public void NotifyMoveRight(Camera camera, Vector3 cameraPosition)
		{
			Notify(EventType.OnNotifyMoveRight);
		}

		public void NotifyMoveUp(Camera camera, Vector3 cameraPosition)
		{
			Notify(EventType.OnNotifyMoveUp);
		}

		public void NotifyMoveDown(Camera camera, Vector3 cameraPosition)
		{
			Notify(EventType.OnNotifyMoveDown);
		}

		//-------------------------------------------------------------------------
		// レベルの値
		//-------------------------------------------------------------------------

		/// <summary>
		/// 難易度のパラメータ (無ければ難易度指定の無いもの、それも無ければ null)
		/// </summary>
		public T GetLevelParameter<T>(string difficulty) where T : LevelParameter
		{
			if (m_root == null)
			{
				return null;
			}

			T common = null;
			// Inactive children are searched too. An exact difficulty match returns at once, while
			// the first parameter with an empty difficulty is kept as the fallback.
			foreach (T param in m_root.GetComponentsInChildren<T>(true))
			{
				if (param.difficulty == difficulty)
				{
					return param;
				}
				if (string.IsNullOrEmpty(param.difficulty) && common == null)
				{
					common = param;
				}
			}
			return common;
		}

		public int GetInteger(string key, int defaultValue)
		{
			string value = (m_levelSettings != null) ? m_levelSettings.Find(key) : null;
			int result;
			// Invariant culture makes the parse independent of the device locale. Unparsable text
			// falls back to defaultValue just like a missing key.
			if (value != null && int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return defaultValue;
		}

		public float GetFloat(string key, float defaultValue)
		{
			string value = (m_levelSettings != null) ? m_levelSettings.Find(key) : null;
			float result;
			// Same lookup as GetInteger. With invariant culture, "1.5" parses the same on every
			// locale.
			if (value != null && float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return defaultValue;
		}

		//-------------------------------------------------------------------------
		// 内部処理
		//-------------------------------------------------------------------------

		private void Setup(LevelPack pack, GameObject parent)
		{
			if (m_root != null)
			{
				UnityEngine.Object.Destroy(m_root);
			}

			// Settings are applied before the root is instantiated, so the scene block objects see
			// the new CurrentLevelSettings values when they are created.
			m_levelSettings = pack.levelSettings;
			if (m_levelSettings != null)
			{
				m_levelSettings.Apply();
			}

			// If the root prefab is not a GameObject, m_root stays null and the level remains
			// unloaded, with IsLoaded false.
			m_root = UnityEngine.Object.Instantiate(pack.rootPrefab) as GameObject;
			if (m_root == null)
			{
				Debug.LogError("LevelPlayer: the level pack '" + pack.name + "' has no root prefab.");
				return;
			}
			if (parent != null)
			{
				m_root.transform.SetParent(parent.transform, false);
			}

			m_sceneBlocks.Clear();
			// Inactive blocks are included because StartLevel decides which blocks are active.
			m_sceneBlocks.AddRange(m_root.GetComponentsInChildren<SceneBlock>(true));
			StartLevel(FindStartSceneBlock(null));
		}

		private void StartLevel(SceneBlock start)
		{
			// Every block except the start block is turned off. The start block is then turned off
			// too, so SwitchToSceneBlock sees it inactive and runs Activate plus its activate
			// event.
			foreach (SceneBlock block in m_sceneBlocks)
			{
				if (block != start)
				{
					block.gameObject.SetActive(false);
				}
			}

			m_isLoaded = true;
			// Cleared so the switch finds no old block and sends no move-out event.
			m_currentSceneBlock = null;
			start.gameObject.SetActive(false);
			SwitchToSceneBlock(start);
			// The level-started event fires after the start block has moved in and any auto Next
			// has run.
			start.InvokeOnLevelStarted();
		}

		private SceneBlock FindStartSceneBlock(string name)
		{
			foreach (SceneBlock block in m_sceneBlocks)
			{
				// A name search matches by GameObject name, while a null name searches for the
				// Start type. The fallback is the first block in list order.
				if (name != null ? block.name == name : block.type == SceneBlock.Type.Start)
				{
					return block;
				}
			}
			return m_sceneBlocks[0];
		}

		private void Notify(EventType ev)
		{
			// The current block is notified before the listeners. Listeners receive null as the
			// block when none is current.
			if (m_currentSceneBlock != null)
			{
				switch (ev)
				{
				case EventType.OnNotifyMoveLeft: m_currentSceneBlock.InvokeOnNotifyMoveLeft(); break;
				case EventType.OnNotifyMoveRight: m_currentSceneBlock.InvokeOnNotifyMoveRight(); break;
				case EventType.OnNotifyMoveUp: m_currentSceneBlock.InvokeOnNotifyMoveUp(); break;
				case EventType.OnNotifyMoveDown: m_currentSceneBlock.InvokeOnNotifyMoveDown(); break;
				}
			}

			if (m_eventListener != null)
			{
				m_eventListener(ev, m_currentSceneBlock);
			}
		}

		// カメラが動ける範囲 (現在のシーンブロック、次へ進めるなら次のシーンブロックまで、シフト固定中はシフト範囲)
		private Rect GetMovableRect()
		{
			// Shift lock applies only when the block's shift target has a positive width.
			// Otherwise the normal area is used.
			if (m_isCameraShiftLock && m_currentSceneBlock.cameraShiftInfo.targetRect.width > 0.0f)
			{
				return m_currentSceneBlock.GetShiftRect();
			}

			Rect rect = m_currentSceneBlock.GetRect();
			SceneBlock next = GetNextSceneBlock();
			if (m_sceneBlockState == SceneBlockState.Next && next != null)
			{
				Rect nextRect = next.GetRect();
				// The union of both blocks: for example (0,0)-(20,10) and (20,0)-(40,10) give
				// (0,0)-(40,10).
				rect = Rect.MinMaxRect(Mathf.Min(rect.xMin, nextRect.xMin), Mathf.Min(rect.yMin, nextRect.yMin),
									   Mathf.Max(rect.xMax, nextRect.xMax), Mathf.Max(rect.yMax, nextRect.yMax));
			}
			return rect;
		}

		private static Vector2 GetCameraHalfSize(Camera camera)
		{
			// Assumes an orthographic camera, where the size is the half height. A size of 5 with
			// an aspect of 1.6 gives a half size of (8, 5).
			float halfHeight = camera.orthographicSize;
			return new Vector2(halfHeight * camera.aspect, halfHeight);
		}

		private static Rect GetCameraRect(Camera camera)
		{
			Vector2 half = GetCameraHalfSize(camera);
			Vector3 pos = camera.transform.position;
			// World-space view rectangle centered on the camera position.
			return new Rect(pos.x - half.x, pos.y - half.y, half.x * 2.0f, half.y * 2.0f);
		}

		// 範囲が狭い場合は中央
		private static float Clamp(float value, float min, float max)
		{
			// When the area is smaller than the view, the range inverts and the camera is
			// centered. For example, min 12 and max 8 give 10.
			if (max < min)
			{
				return (min + max) * 0.5f;
			}
			return Mathf.Clamp(value, min, max);
		}
	}
}
