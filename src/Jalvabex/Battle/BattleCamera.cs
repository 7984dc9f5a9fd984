/*
 * Drives the battle's main camera as an orbit around a target transform. Initialize wires up the
 * cameras and the target and scales the zoom limits for tall screens. StartCameraAnimation plays
 * the opening move, and LateUpdate then places the camera each frame according to the
 * CameraSetting value. The yaw x, pitch y and Distance fields are shared state: touch drag and
 * pinch in Common and Reset write them, and LateUpdate reads them. MoveCamera runs as a coroutine
 * that keeps re-centring the target and the field of view on the occupied top-row deck slots,
 * while FocusRay2D and FocusRay share collision2DFlag so a tap on a 2D collider neither rotates
 * the camera nor picks a 3D card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Jalvabex.Battle
{
	public class BattleCamera : MonoBehaviour
	{
		/// <summary>
		/// In SceneStart, LateUpdate does nothing and the camera is left to the tweens; BattleStart
		/// eases toward the orbit position and BattleSequence snaps to it.
		/// </summary>
		public enum CameraSetting
		{
			SceneStart = 0,
			BattleStart,
			BattleSequence,
		}

		private BattleManager bMgr;
		private Camera gameCamera;
		private Transform targetObj;
		private CameraSetting cameraSetting;

        public Transform TargetObj { get { return targetObj; } }

        /// <summary>
        /// Target offset relative to the ally card parent, used by Initialize and Reset when
        /// FollowFlag is set.
        /// </summary>
        private readonly Vector3 TARGET_INIT_POSITION = new Vector3(0f, 0f, -2.5f);
        private readonly Vector3 CAMERA_INIT_POSITION = new Vector3(0.06f, 7.0f, 0f);
        private readonly float DISTANCE_DEFAULT = 6f;
        private readonly float DISTANCE_MIN = 4f;
        private readonly float DISTANCE_MAX = 8f;
        private readonly float CAMERA_INIT_ANGLE = 35f;
        /// <summary>
        /// Height/width ratio above which Initialize scales up the orbit distance and its limits.
        /// </summary>
        private readonly float ASPECT_THRESHOULD = 1.4615f;
        private readonly float RATIO_VALUE = 0.55f;
        private readonly float FILED_OF_VIEW_FACTOR = 15f;
        private readonly int FIELD_OF_VIEW_DEFAULT = 60;

		private bool FollowFlag = true;
        public bool CanControl = true;

		public Camera uiCamera;
		private Transform uiCameraTransform;

		public bool XClamp;
		public bool YClamp = true;
		/// <summary>
		/// Current orbit radius; the field defaults (Distance 6, DtcMin 6, DtcMax 20) stay in force
		/// unless the screen is taller than ASPECT_THRESHOULD.
		/// </summary>
		public float Distance = 6f;
		public float DtcMax = 20f;
		public float DtcMin = 6f;
		public float XSpeed = 250f;
		public float YSpeed = 120f;
		public float XMinLimit = -60f;
		public float XMaxLimit = 60f;
		public float YMinLimit = -20f;
		public float YMaxLimit = 80f;
		public float Damping = 1f;
		public float DistanceSpeed = 0.5f;
		private int change = 3;
		
		private BattleCard targetBC;

        public CameraSetting CameraSettingValue
        {
            set { cameraSetting = value; }
        }

		/// <summary>
		/// Yaw and pitch in degrees, seeded from the transform in Initialize and applied as
		/// Euler(y, x, 0) in LateUpdate.
		/// </summary>
		private float x = 0.0f;
		private float y = 0.0f;
		/// <summary>
		/// Finger spacing in pixels at the previous pinch step.
		/// </summary>
		private float backDist = 0.0f;
		/// <summary>
		/// Set while a press began over a 2D collider; it blocks one-finger rotation and 3D picking
		/// until the mouse button is released.
		/// </summary>
		private bool collision2DFlag = false;

		private int gridIntervalNum;

		/// <summary>
		/// Must run before the other methods, because it caches uiCamera's transform and finds the
		/// objects named "Target" and "3D/Card/Card_Ally".
		/// </summary>
		public void Initialize(BattleManager bMgr, int gridInterval)
		{
            this.bMgr = bMgr;
			gameCamera = GetComponent<Camera>();
			uiCameraTransform = uiCamera.transform;

			targetObj = GameObject.Find("Target").transform;

			Vector3 angles = transform.eulerAngles;
			x = angles.y;
			y = angles.x;

			if (FollowFlag)
			{
				targetObj.SetParent(GameObject.Find("3D/Card/Card_Ally").transform);
				targetObj.localPosition = TARGET_INIT_POSITION;
			}

			// Example: a 2.0 height/width screen gives ratio 1 + 0.5385 * 0.55 ≈ 1.296, so
			// Distance ≈ 7.78, DtcMin ≈ 5.18 and DtcMax ≈ 10.37.
			float aspect = (float)Screen.height / (float)Screen.width;
			if (aspect > ASPECT_THRESHOULD)
			{
				float ratio = 1 + (aspect - ASPECT_THRESHOULD) * RATIO_VALUE;
				Distance = DISTANCE_DEFAULT * ratio;
				DtcMin = DISTANCE_MIN * ratio;
				DtcMax = DISTANCE_MAX * ratio;
			}

			// The position is set after the aspect step, so the starting pull-back uses the scaled
			// Distance.
			transform.position = new Vector3(CAMERA_INIT_POSITION.x, CAMERA_INIT_POSITION.y, -Distance);
			gridIntervalNum = gridInterval;
		}

		/// <summary>
		/// Copies the game camera's current position, so it is only meaningful once Initialize has
		/// placed that camera.
		/// </summary>
		public void InitializeUiCamera()
		{
			uiCameraTransform.position = transform.position;
		}

		public void StartCameraAnimation()
		{
				Hashtable args = new Hashtable();
				// The end depth shifts by one GRID_INTERVAL for each step that gridIntervalNum
				// differs from 7, plus a fixed 0.8 offset.
				args.Add("z", -(Distance - (7 - gridIntervalNum) * BattleDefine.GRID_INTERVAL + 0.8f));
				args.Add("y", 4);
				args.Add("time", 3.5f);
				args.Add("easetype", iTween.EaseType.easeInOutQuad);
				iTween.MoveTo(gameObject, args);

				// The pitch snaps to 30 degrees and then turns to CAMERA_INIT_ANGLE over 2
				// seconds, which ends before the 3.5 second move does.
				transform.rotation = Quaternion.Euler(30, 0, 0);
				iTween.RotateTo(gameObject, iTween.Hash("x", CAMERA_INIT_ANGLE, "time", 2f));
		}

		/// <summary>
		/// LateUpdate runs after the frame's Update-time work, such as a MoveCamera step, so the
		/// camera follows the target's current position.
		/// </summary>
		void LateUpdate()
		{
			if (targetObj != null && cameraSetting != CameraSetting.SceneStart)
			{
				Common();

				Quaternion rotation = Quaternion.Euler(y, x, 0);
				// Slerp by deltaTime * Damping eases toward the requested angles instead of
				// snapping; at Damping 1 and 60 fps, about 1.7% of the remaining turn is covered
				// per frame.
				rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * Damping);

				transform.rotation = rotation;
				// Orbit point: the offset (0.035, 0, -Distance) is rotated and then added to the
				// target, so Distance acts as the radius.
				Vector3 vec = rotation * new Vector3(0.035f, 0, -Distance) + targetObj.position;

				if (cameraSetting == CameraSetting.BattleStart)
				{
					// MoveUpdate re-aims a one-second tween at the moving goal every frame, which
					// gives a smooth chase.
					iTween.MoveUpdate(gameObject, iTween.Hash("x", vec.x, "y", vec.y, "z", vec.z, "time", 1));
				}
                else if (cameraSetting == CameraSetting.BattleSequence)
                {
                    transform.position = vec;
                }
			}
		}

		/// <summary>
		/// Waits until bMgr.Deck exists and then loops forever, one step per frame; the caller has
		/// to stop the coroutine to end the tracking.
		/// </summary>
		public IEnumerator MoveCamera()
		{
            while(bMgr.Deck == null) { yield return 0; }
			float minX = -1;
			float maxX = -1;
			int cardCount = 0;
			Vector3 pos = Vector3.zero;
			BattleCard bcMin = null;
			BattleCard bcMax = null;
			int minIndex = 0;
			int maxIndex = 0;
            int rowNum = 1;

			while (true)
			{
				maxX = minX = -1;
				cardCount = 0;

                // 上列
				for (int i = 0; i < BattleDefine.DECK_POS_X.Length; i++)
				{
					// The first occupied top-row slot becomes the min card, and each later one
					// overwrites the max, so max ends as the rightmost. Testing cardCount > 0
					// first keeps the first card from also becoming max.
					if (bMgr.Deck[0, 0, i] != null)
					{
						if (cardCount > 0)
						{
							bcMax = bMgr.Deck[0, 0, i];
                            maxX = BattleDefine.DECK_POS_X[i];
                            maxIndex = i;
                            cardCount++;
						}

						if (cardCount == 0)
						{
							bcMin = bMgr.Deck[0, 0, i];
                            minIndex = i;
							minX = BattleDefine.DECK_POS_X[i];
							cardCount++;
						}
					}
				}
				
                // 残りの列
                for (int i = 1; i < BattleDefine.DECK_Y; i++)
                {
                    // rowNum starts at 1 for the top row and gains one for each lower row that
                    // holds any card; the break makes each row count once.
                    for (int j = 0; j < BattleDefine.DECK_X; j++)
                    {
                        if (bMgr.Deck[0, i, j] != null)
                        {
                            rowNum += 1;
                            break;
                        }
                    }
                }

                // With rowNum equal to DECK_Y the result is 60, and each row with no card narrows
                // the view by 15 / DECK_Y degrees.
                float nextFieldOfView = FIELD_OF_VIEW_DEFAULT - FILED_OF_VIEW_FACTOR * (1f - (float)rowNum / (float)BattleDefine.DECK_Y);

				switch (cardCount)
				{
				// An empty top row sends the target home and restores the full 60-degree view.
				case 0:
					pos = new Vector3(0, 0, -2.5f);
                    nextFieldOfView = 60f;
					break;
				case 1:
					pos = new Vector3(minX - 0.03f, 0, -2.5f);

					// A single card wider than one column is centred over all of its columns, and
					// its width sets the view instead of the row count.
					if (bcMin.size.x > 1)
					{
                        maxX = BattleDefine.DECK_POS_X[minIndex + (int)bcMin.size.x - 1];
						pos = new Vector3((minX + maxX) / 2f - 0.03f, 0, -2.5f);
                        nextFieldOfView = FIELD_OF_VIEW_DEFAULT - FILED_OF_VIEW_FACTOR * (1f - (bcMin.size.x / BattleDefine.DECK_POS_X.Length));
					}
					break;
				default:
					// The rightmost card's width extends maxX to its last column before the
					// midpoint is taken.
					if (bcMax.size.x != 1)
					{
                        maxX = BattleDefine.DECK_POS_X[maxIndex + (int)bcMax.size.x - 1];
					}
					pos = new Vector3((minX + maxX) / 2f - 0.03f, 0, -2.5f);
					break;
				}

				// Each frame closes 10% of the gap to the goal position and 15% of the
				// field-of-view gap, so changes ease in over several frames.
				targetObj.localPosition = Vector3.Lerp(targetObj.localPosition, pos, 0.1f);
                gameCamera.fieldOfView = Mathf.Lerp(camera.fieldOfView, nextFieldOfView, 0.15f);

                // Reset so that the next frame counts rows from scratch.
                rowNum = 1;
				yield return 0;
			}
		}

		/// <summary>
		/// Tweens the target home and sets yaw 0 and pitch CAMERA_INIT_ANGLE; LateUpdate then
		/// slerps the camera to those angles.
		/// </summary>
		public void Reset()
		{
			if (FollowFlag) TweenV3(targetObj.transform.localPosition, TARGET_INIT_POSITION);
			else TweenV3(targetObj.transform.localPosition, Vector3.zero);

			x = 0;
			y = CAMERA_INIT_ANGLE;
		}
		
		/// <summary>
		/// Moves targetObj in local space to the to position over 0.8 seconds with quad easing.
		/// </summary>
		private void TweenV3(Vector3 from, Vector3 to)
		{
			Hashtable args = new Hashtable();
			args.Add("islocal", true);
			args.Add("x", to.x);
			args.Add("y", to.y);
			args.Add("z", to.z);
			args.Add("easetype", iTween.EaseType.easeInOutQuad);
			args.Add("time", 0.8f);
			iTween.MoveTo(targetObj.gameObject, args);
		}

		/// <summary>
		/// Applies touch input to the shared angles and Distance and then clamps them; it runs
		/// inside LateUpdate before the rotation is built.
		/// </summary>
		private void Common()
		{
			// タッチ操作
			FocusRay2D();

            if (CanControl)
            {
            if (Input.touchCount == 1 && !collision2DFlag)
            {
                Touch touch = Input.GetTouch(0);

                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        break;

                    case TouchPhase.Canceled:
                        break;

                    case TouchPhase.Ended:
                        break;

                    // Drag reads the Mouse X and Mouse Y axes scaled by speed and 0.02; dragging
                    // upward lowers y, the pitch.
                    case TouchPhase.Moved:
                        // 回転移動（UnityEngine.Angle変更）
                        x += Input.GetAxis("Mouse X") * XSpeed * 0.02f;
                        y -= Input.GetAxis("Mouse Y") * YSpeed * 0.02f;
                        break;
                }
            }

            if (Input.touchCount == 2)
            {
                Touch touch0 = Input.GetTouch(0);
                Touch touch1 = Input.GetTouch(1);

                // The pinch baseline is stored when the second finger lands and then follows each
                // move; moving the fingers apart lowers Distance, which zooms in.
                if (touch1.phase == TouchPhase.Began)
                {
                    backDist = Vector2.Distance(touch0.position, touch1.position);
                }
                else if (touch0.phase == TouchPhase.Moved && touch1.phase == TouchPhase.Moved)
                {
                    float nowDist = Vector2.Distance(touch0.position, touch1.position);
                    // Example: fingers moving 200 pixels further apart give dist = -0.1.
                    float dist = (backDist - nowDist) / 2000f;
                    backDist = nowDist;

                    if (dist != 0)
                    {
                        Distance += dist;

                        // The clamp runs after every step, so Distance stays between DtcMin and
                        // DtcMax.
                        if (Distance > DtcMax)
                        {
                            Distance = DtcMax;
                        }

                        if (Distance < DtcMin)
                        {
                            Distance = DtcMin;
                        }
                    }
                }
            }
            }

			if (XClamp) 
			{
				// Yaw is mapped to -180..180 for the clamp and then back to 0..360; with the
				// default limits, 200 becomes -160, is clamped to -60 and is stored as 300.
				float uiAngle = (x > 180) ? x - 360 : x;
				uiAngle = Mathf.Clamp(uiAngle, XMinLimit, XMaxLimit);
				uiAngle = (uiAngle < 0) ? uiAngle + 360 : uiAngle;
				x = uiAngle;
			}

			if (YClamp) {
				y = ClampAngle(y, YMinLimit, YMaxLimit);
			}
			
			// Releasing the button clears the 2D-press flag, so the next gesture can rotate again.
			if (Input.GetMouseButtonUp(0))
			{
				collision2DFlag = false;
			}
		}

		/// <summary>
		/// Only one 360-degree wrap is applied before clamping, so 400 becomes 40 and then lies
		/// inside the default pitch range.
		/// </summary>
		private static float ClampAngle(float value, float min, float max)
		{
			if (value < -360f)
			{
				value += 360f;
			}

			if (value > 360f)
			{
				value -= 360f;
			}

			return Mathf.Clamp(value, min, max);
		}

		/// <summary>
		/// On the press frame, sets collision2DFlag when the screen point lies on a 2D collider; it
		/// only ever sets the flag, and Common clears it on release.
		/// </summary>
		public void FocusRay2D()
		{
			if (Input.GetMouseButtonDown(0)) {
				Vector2 tapPoint = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
				Collider2D collision2D = Physics2D.OverlapPoint (tapPoint);
				
				if (collision2D) {
					RaycastHit2D hit2D = Physics2D.Raycast (tapPoint, -Vector2.up);
					
					if (hit2D) {
						collision2DFlag = true;
					}
				}
			}
		}

        /// <summary>
        /// targetBC persists between calls and is replaced only on a press frame that did not hit a
        /// 2D collider; a press that hits nothing in 3D clears it.
        /// </summary>
        public BattleCard FocusRay()
		{
			FocusRay2D ();

			if (!collision2DFlag && Input.GetMouseButtonDown(0))
			{
                Ray ray = camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

				if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity))
				{
					targetBC = hit.transform.GetComponent<BattleCard>();
				}
				else
				{
					targetBC = null;
				}
			}
			return targetBC;
		}
	}
}
