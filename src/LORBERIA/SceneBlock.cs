/*
 * Marks a rectangular region of the level. The region's lower-left corner is the transform
 * position, and its size is the level-wide block size plus per-block extras. GetRect is the basis
 * for the center, containment and delta queries, which compare other rects against this region.
 * The block links to up to two following blocks and can switch off their auto-activation. Activate
 * and Deactivate toggle the object and notify every LevelObjectBase beneath it, inactive ones
 * included. The Invoke methods broadcast named messages to this object and its children.
 */
using UnityEngine;

namespace LORBERIA
{
	public class SceneBlock : ObjectBase
	{
		public enum SmoothMode{
			None,
			VerticalAdjustLeftToRight,
			VerticalAdjustRightToLeft,
			VerticalDownToUp,
			VerticalUpToDown,
		};
		public enum Type{
			Normal,
			Start,
		};
		public Type type = Type.Normal;
		[System.Serializable]
		public class ScrollLockInfo {
			public bool lockLeft = false;
			public bool lockRight = false;
			public bool lockUp = false;
			public bool lockDown = false;
		};
		/// <summary>
		/// The lock flags, link fields and most options below are only stored here; this class does
		/// not read them.
		/// </summary>
		public ScrollLockInfo scrollLockInfo = new ScrollLockInfo();
		[System.Serializable]
		public class ShiftInfo {
			//current
			public Vector2 current = Vector2.zero;
			//target
			public Vector2 target = Vector2.zero;
			public Rect targetRect = new Rect();
		};
		public ShiftInfo cameraShiftInfo = new ShiftInfo();

		public SceneBlock nextSceneBlock = null;
		public SceneBlock nextSceneBlockAlt = null;
		public bool autoActivateNext = true;
		public bool autoActivateNextAlt = true;

		/// <summary>
		/// These are added to the level-wide block size in GetRect.
		/// </summary>
		public float extraWidth = 0;
		public float extraHeight = 0;
		public bool keepLinksOverSceneBlock = false;

		[HideInInspector]
		public bool canEnter = false;

		[HideInInspector]
		public UnityEngine.Object contentsPrefab = null;

		/// <summary>
		/// auto activate を全無効にする
		/// </summary>
		public void DisableNext(){
			// The links' flags are cleared only when the linked object is itself marked active
			// (activeSelf). Inactive links keep their settings.
			this.autoActivateNext = false;
			this.autoActivateNextAlt = false;
			if (this.nextSceneBlock != null && this.nextSceneBlock.gameObject.activeSelf) {
				this.nextSceneBlock.autoActivateNext = false;
				this.nextSceneBlock.autoActivateNextAlt = false;
			}
			if (this.nextSceneBlockAlt != null && this.nextSceneBlockAlt.gameObject.activeSelf) {
				this.nextSceneBlockAlt.autoActivateNext = false;
				this.nextSceneBlockAlt.autoActivateNextAlt = false;
			}
		}

		/// <summary>
		/// 中心位置取得
		/// </summary>
		public Vector3 Center{
			get{
				Rect rect = GetRect();
				return new Vector3( rect.x + rect.width/2f, rect.y + rect.height/2f, 0f);
			}
		}

		/// <summary>
		/// 位置チェック
		/// </summary>
		public bool Contains(Vector2 position){
			Rect rect = this.GetRect ();

			// Widening every side by 0.01 makes points on or just past an edge count as inside.
			const float epsilon = 0.01f;
			rect.x -= epsilon;
			rect.y -= epsilon;
			rect.width += epsilon * 2;
			rect.height += epsilon * 2;
			return rect.Contains (position);
		}

		public bool Contains(Rect otherRect){
			// True only when the other rect needs no push on either axis, that is, when it lies
			// wholly within this block.
			if (this.GetVerticalDelta (otherRect).delta == 0f) {
				if (this.GetHorizontalDelta (otherRect).delta == 0f) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 基本位置取得
		/// </summary>
		/// <returns>The rect.</returns>
		public Rect GetBaseRect(){
			float x = transform.position.x ;
			float y = transform.position.y ;
			// The position is the rect's minimum corner, not its center.
			float width = CurrentLevelSettings.SceneBlockWidth;
			float height = CurrentLevelSettings.SceneBlockHeight;
			return new Rect (x, y, width, height);
		}

		/// <summary>
		/// 位置取得
		/// </summary>
		/// <returns>The rect.</returns>
		public Rect GetRect(){
			Rect rect = this.GetBaseRect ();
			rect.width += this.extraWidth;
			rect.height += this.extraHeight;
			return rect;
		}

		/// <summary>
		/// シフト位置取得
		/// </summary>
		/// <returns>The rect.</returns>
		public Rect GetShiftRect(){
			Rect rect = this.cameraShiftInfo.targetRect;
			Rect baseRect = this.GetRect ();
			// targetRect is in fractions of the block's size, offset from the block's position.
			// Example: with a 20x10 block, targetRect (0.5, 0, 0.5, 1) yields x = position.x + 10,
			// width 10, height 10.
			rect.x = gameObject.transform.position.x + baseRect.width * rect.x;
			rect.y = gameObject.transform.position.y + baseRect.height * rect.y;
			rect.width  = baseRect.width * rect.width;
			rect.height = baseRect.height * rect.height;
			return rect;
		}

		public struct DeltaInfo
		{
			public SceneBlock sceneBlock;
			public float delta;
			/// <summary>
			/// Both delta methods leave isFixFirst false.
			/// </summary>
			public bool isFixFirst;
		}

		public DeltaInfo GetHorizontalDelta(Rect otherRect){
			DeltaInfo result = new DeltaInfo();
			result.sceneBlock = this;
			result.delta = 0f;
			result.isFixFirst = false;
			Rect rect = this.GetRect();

			// The delta is negative by the overhang past the left edge, or positive by the
			// overhang past the right edge. The left check wins when both sides overhang. Example:
			// a block spanning 0–20 and another spanning 18–24 give +4.
			if( otherRect.min.x < rect.min.x ){
				result.delta = otherRect.min.x - rect.min.x;
			}else if( rect.max.x < otherRect.max.x){
				result.delta = otherRect.max.x - rect.max.x;
			}
			return result;
		}
		public DeltaInfo GetVerticalDelta(Rect otherRect){
            DeltaInfo result = new DeltaInfo();
            result.sceneBlock = this;
            result.delta = 0f;
            result.isFixFirst = false;
            Rect rect = this.GetRect();

            // Same rule on y: negative past the bottom, positive past the top.
            if (otherRect.min.y < rect.min.y)
            {
                result.delta = otherRect.min.y - rect.min.y;
            }
            else if (rect.max.y < otherRect.max.y)
            {
                result.delta = otherRect.max.y - rect.max.y;
            }
            return result;
        }

        /// <summary>
        /// 初期化符
        /// </summary>
        public static SceneBlock Create(GameObject parent = null){
			GameObject gameObject = new GameObject ("SceneBlock");
			if (parent != null) {
				// Without a parent, the new object stays at the scene root.
				gameObject.transform.parent = parent.transform;
			}
			SceneBlock com = gameObject.AddComponent<SceneBlock> ();
			return com;
		}

		public void Activate(){
			gameObject.SetActive (true);
			// The object is made active first, so the unpacked children exist before the
			// notification pass. Passing true to GetComponentsInChildren also reaches inactive
			// objects.
			LevelPlayer.UnpackSceneBlockChildrenFromPrefab (this);
			LevelObjectBase[] children = GetComponentsInChildren<LevelObjectBase> (true);
			foreach (LevelObjectBase c in children) {
				c.OnLevelActive( true );
			}
		}

		public void Deactivate(){
			LevelObjectBase[] children = GetComponentsInChildren<LevelObjectBase> (true);
			foreach (LevelObjectBase c in children) {
				// Children are told before the object is switched off.
				c.OnLevelActive(false);
				
			}
			gameObject.SetActive (false);
		}


		public void InvokeOnLevelStarted(){
			// DontRequireReceiver means no error is raised when nothing handles the message.
			BroadcastMessage ("OnLevelStarted", SendMessageOptions.DontRequireReceiver);
		}

		public void InvokeOnSceneBlockMoveOut(){
			BroadcastMessage ("OnSceneBlockMoveOut", SendMessageOptions.DontRequireReceiver);
		}

		public void InvokeOnSceneBlockMoveIn(){
			BroadcastMessage ("OnSceneBlockMoveIn", SendMessageOptions.DontRequireReceiver);
		}

		public void InvokeOnSceneBlockActivate(){
			BroadcastMessage ("OnSceneBlockActivate", SendMessageOptions.DontRequireReceiver);
		}
		public void InvokeOnSceneBlockNext(){
			BroadcastMessage ("OnSceneBlockNext", SendMessageOptions.DontRequireReceiver);
		}

		public void InvokeOnNotifyMoveLeft(){
			BroadcastMessage ("OnNotifyMoveLeft", SendMessageOptions.DontRequireReceiver);
		}
		public void InvokeOnNotifyMoveRight(){
			BroadcastMessage ("OnNotifyMoveRight", SendMessageOptions.DontRequireReceiver);
		}
		public void InvokeOnNotifyMoveUp(){
			BroadcastMessage ("OnNotifyMoveUp", SendMessageOptions.DontRequireReceiver);
		}
		public void InvokeOnNotifyMoveDown(){
			BroadcastMessage ("OnNotifyMoveDown", SendMessageOptions.DontRequireReceiver);
		}
	}

}
