/*
 * Scrolls a Text leftwards inside this RectTransform when it is wider than the container, pausing
 * between cycles. timerForNextMoving counts up from 0 while waiting. It is set to -1 once the wait
 * reaches timeWait, and the text then moves at speed. When the text is fully off the left edge it
 * reappears at the right edge, and it pauses again once it comes back to 0. Text that fits is held
 * at 0. Update resizes and repositions the Text every frame, in edit mode too.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Jalvabex.Utils {
	/// <summary>
	/// SWFC2.4 Swfc.Utils スクロールユーティリティ UIテキストのマーキー機能
	/// </summary>
	// ------------------------------------------------------------
	[ExecuteInEditMode]
	[RequireComponent(typeof(RectTransform))]
	public class TextMarquee : MonoBehaviour {
		// ------------------------------------------------------------
		// SerializeField
		[SerializeField]
		private Text text;
		/// <summary>
		/// Measured in units per second. The setter clamps negative values to 0.
		/// </summary>
		[SerializeField]
		private float speed		= 20.0f;
		/// <summary>
		/// Pause in seconds at the start position before each scroll.
		/// </summary>
		[SerializeField]
		private float timeWait	= 5.0f;
		/// <summary>
		/// Normal uses scaled time. Any other value uses unscaled time, so the marquee keeps
		/// running while timeScale is 0.
		/// </summary>
		[SerializeField]
		private UpdateModeType	updateMode;
		/// <summary>
		/// When set, enabling the component skips the first wait and starts scrolling at once.
		/// </summary>
		[SerializeField]
		private bool	moveOnEnable;
		/// <summary>
		/// Current left-edge x of the text, relative to the container.
		/// </summary>
		private float	posX;
		/// <summary>
		/// Position on the previous frame. It is used to detect when the text returns across 0
		/// after a wrap.
		/// </summary>
		private float	prevPosX;
		/// <summary>
		/// A value of 0 or more is elapsed wait time in seconds. A negative value means the text is
		/// moving.
		/// </summary>
		private float	timerForNextMoving;
		
		// ------------------------------------------------------------
		// foregroundのRectTransform
		private RectTransform rectTransform;
		
		// ------------------------------------------------------------
		// プロパティ
		// ------------------------------------------------------------
		public float Speed { 
			get { return speed; }
			// Negative speeds are stored as 0, which keeps the text still while in the moving
			// state.
			set { speed = value >= 0.0f ? value: 0.0f; }
		}
		
		// ------------------------------------------------------------
		public float TimeWait { 
			get { return timeWait; }
			set { timeWait = value >= 0.0f ? value: 0.0f; }
		}
		
		// -----------------------------------------------------------------------------------------------------------
		public UpdateModeType UpdateMode { 
			get{ return updateMode; }
			set{ updateMode = value; }
		}
		
		// -----------------------------------------------------------------------------------------------------------
		public Text Text { 
			get { return text; }
			set { text = value; }
		}
		
		// -----------------------------------------------------------------------------------------------------------
		public bool MoveOnEnable { 
			get { return moveOnEnable; }
			set { moveOnEnable = value; }
		}

		// -----------------------------------------------------------------------------------------------------------
		public bool IsMoving { 
			// True only while scrolling, because any negative timer marks the moving state.
			get { return timerForNextMoving < 0; }
		}


		// ----------------------------------------------------------------
		#region MonoBehaviour
		private void OnEnable() {
			this.rectTransform = GetComponent<RectTransform>();
			// -1 enters the moving state straight away, and 0 starts a fresh wait.
			this.timerForNextMoving = this.moveOnEnable ? -1.0f: 0.0f;
			this.posX = this.prevPosX = 0.0f;
		}

		// ----------------------------------------------------------------
		private void OnDisable() {
		}

		// ----------------------------------------------------------------
		private void Update() {
			if( this.text == null ) {
				return;
			}
			
			// A left pivot and a width equal to preferredWidth make anchoredPosition.x the text's
			// left edge and its width the full text length.
			this.text.rectTransform.pivot		= new Vector2( 0.0f, this.text.rectTransform.pivot.y );
			this.text.rectTransform.sizeDelta	= new Vector2( this.text.preferredWidth, this.text.rectTransform.sizeDelta.y );
			
			// Text that fits is reset and held at 0, so it starts with a fresh wait if it later
			// grows too wide.
			if( this.text.preferredWidth <= this.rectTransform.rect.width ) {
				this.posX = this.prevPosX = 0.0f;
				this.timerForNextMoving = 0.0f;
			} else if( this.timerForNextMoving >= 0.0f ) {
				this.posX = this.prevPosX = 0.0f;
				// The wait accumulates frame time. For example, timeWait 5 with 0.02 s frames
				// lasts 250 frames before moving starts.
				if( this.timeWait > this.timerForNextMoving ) {
					this.timerForNextMoving += 
						this.updateMode == UpdateModeType.Normal ?
						Time.deltaTime: Time.unscaledDeltaTime;
				} else {
					this.timerForNextMoving = -1.0f;
				}
			} else {
				// For example, speed 20 over a 0.05 s frame moves the text 1 unit left.
				this.posX -= ( this.updateMode == UpdateModeType.Normal ?
					Time.deltaTime: Time.unscaledDeltaTime ) * this.speed;
				// Once the right end has passed the left edge, the text jumps to the container's
				// right edge and scrolls in from there.
				if( this.posX < -this.text.preferredWidth ) {
					this.posX = this.rectTransform.rect.width;
				} else if( this.posX <= 0f && this.prevPosX > 0f ) {
					this.timerForNextMoving = 0.0f;
				}
			}
			this.text.rectTransform.anchoredPosition = new Vector2( this.posX, this.text.rectTransform.anchoredPosition.y);
			// Recorded after the move, so the crossing test on the next frame compares against
			// this frame's position.
			this.prevPosX = this.posX;
		}
		#endregion
	} // class
} // namespace
