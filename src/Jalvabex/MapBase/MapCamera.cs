/*
 * Drives an orbiting map camera, its UI camera and a minimap camera around a target. Initialize
 * optionally applies a rotation and a minimap offset from the map parameters, seeds the yaw and
 * pitch from the transform, and only then lets LateUpdate run. Each LateUpdate calls Common, which
 * pans the target from a one-finger drag or eases it back to a default spot and clamps the angles.
 * LateUpdate then eases the rotation and places both cameras Distance behind the target, and moves
 * the minimap camera by its own offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.MapBase
{
    public abstract class MapCamera<T> : MapBase<T> where T : MapManager<T>
    {
        public Transform targetObj;
        public Camera MiniMapCamera;
        public Camera UiCamera;
        public Transform MiniMapTarget;

        [SerializeField] protected float miniMapDistance;
        /// <summary>
        /// x is yaw (taken from eulerAngles.y) and y is pitch (taken from eulerAngles.x), combined
        /// later as Euler(y, x, 0).
        /// </summary>
        protected float x = 0;
        protected float y = 0;
        /// <summary>
        /// The last screen point of the drag, used to sum movement between frames.
        /// </summary>
        [SerializeField] Vector3 movePosition;
        /// <summary>
        /// The summed absolute drag in pixels since the touch began; it is cleared when the touch
        /// ends or is cancelled.
        /// </summary>
        [SerializeField] Vector3 moveDiffPosition;

        public bool CanControl = true;
        public bool XClamp = false;
        public bool YClamp = true;

        public float Distance = 6;
        public float DtcMax = 20.0f;
        public float DtcMin = 6.0f;
        public float XSpeed = 250.0f;
        public float YSpeed = 120.0f;
        public float XMinLimit = -60f;
        public float XMaxLimit = 60f;
        public float YMinLimit = -20f;
        public float YMaxLimit = 80f;
        public float Damping = 1f;
        public float DistanceSpeed = 0.5f;
        public float MoveSpeed = 5.0f;

        public readonly float DEFAULT_ORTHOGRAPHIC_SCALE = 250f;

        public Vector3 miniMapCameraOffset = new Vector3(0, -500, 0);

        public float magicNumber = 3470;
        public float magicNumberSize = 2000f;
        public float magicNumber2 = 2670;
        public float miniMapYPosRatio = 0.4f;

        /// <summary>
        /// Once the summed x plus y drag passes 50 pixels, UI input is switched off so a pan is not
        /// read as a tap.
        /// </summary>
        protected readonly float INPUT_VALID_THRESHOULD = 50;
        protected readonly Vector3 DEFAULT_TARGET_POSITION = new Vector3(12, 27, 28);

        public void Initialize(T mapManager)
        {
            base.Initialize(mapManager);

            if (MapUtil.CheckKey("camera_rot"))
            {
                var strAngles = mapManager.MapParams.VariableDic["camera_rot"] as System.Collections.IList;
                if(strAngles != null)
                {
                    transform.eulerAngles = new Vector3((float)Convert.ToDouble(strAngles[0].ToString()), (float)Convert.ToDouble(strAngles[1].ToString()), (float)Convert.ToDouble(strAngles[2].ToString()));
                }
            }

            if (MapUtil.CheckKey("minimap_camera_offset"))
            {
                var strOffsetAngle = mapManager.MapParams.VariableDic["minimap_camera_offset"] as System.Collections.IList;
                if(strOffsetAngle != null)
                {
                    miniMapCameraOffset = new Vector3((float)Convert.ToDouble(strOffsetAngle[0].ToString()), (float)Convert.ToDouble(strOffsetAngle[1].ToString()), (float)Convert.ToDouble(strOffsetAngle[2].ToString()));
                }
            }

            // Read after any configured rotation, so that the first Slerp starts from the current
            // orientation; eulerAngles (30, 45, 0) gives x = 45 and y = 30.
            var angles = transform.eulerAngles;
            x = angles.y;
            y = angles.x;

            isInitialized = true;
        }

        protected virtual void LateUpdate()
        {
            if (isInitialized == false)
            { return; }

            //Common()で移動量算出：この結果が、targetObj.localPositionに反映
            if (targetObj)
            {
                Common();

                var qt = Quaternion.Euler(y, x, 0);

                // With Damping 1 at 60 fps the factor is about 0.017, so each frame turns a small
                // share of the remaining angle.
                qt = Quaternion.Slerp(transform.rotation, qt, Time.deltaTime * Damping);
                transform.rotation = qt;
                UiCamera.transform.rotation = qt;

                // camera position from targetobj
                //カメラ設定の中には、本オブジェクトと、UiCamera
                Vector3 n;
                if (!mapManager.MapParams.IsValidCameraNoneInterpolation)
                {
                    // A CameraInterpolationRatio of 0.1 closes 10% of the gap each frame, and a
                    // timeScale of 0 freezes the camera.
                    n = Vector3.Lerp(transform.position, qt * new Vector3(0, 0, -Distance) + targetObj.position, mapManager.MapParams.CameraInterpolationRatio * Time.timeScale);
                }
                else
                {
                    // An unrotated qt with Distance 6 puts the camera at the target plus (0, 0,
                    // -6).
                    n = qt * new Vector3(0, 0, -Distance) + targetObj.position;
                }

                var magic = ((float)Screen.width / (float)Screen.height);

                transform.position = n;
                UiCamera.transform.position = n;
     
                if (MiniMapCamera.isActiveAndEnabled)
                {
                    MiniMapCamera.transform.rotation = qt;
                    // At 1920x1080 the aspect is about 1.78, so the lift is (1.78 - 0.4) * 3470,
                    // about 4781 units on Y.
                    Vector3 vector = qt * new Vector3(0, 0, -miniMapDistance) + MiniMapTarget.position + miniMapCameraOffset + new Vector3(0, (magic - miniMapYPosRatio) * magicNumber, 0);
                    MiniMapCamera.transform.position = vector;
                }
            }
        }

        public float GetOrthographicRatio()
        {
            // Reads the Camera on this same object; an orthographicSize of 500 gives 2, and the
            // inverse gives 0.5.
            return GetComponent<Camera>().orthographicSize / DEFAULT_ORTHOGRAPHIC_SCALE;
        }

        public float GetOrthographicRatioInv()
        {
            return DEFAULT_ORTHOGRAPHIC_SCALE / GetComponent<Camera>().orthographicSize;
        }

        protected void Common()
        {
            if (mapManager.MapParams.IsValidMapMove)
            {
                // Only a single touch pans; any other count, none included, eases the target
                // toward DEFAULT_TARGET_POSITION.
                if (Input.touchCount == 1)
                {
                    Touch _touch = Input.GetTouch(0);
                    switch (_touch.phase)
                    {
                        case TouchPhase.Began:
                            movePosition = new Vector3(
                                Mathf.Abs(Input.mousePosition.x),
                                Mathf.Abs(Input.mousePosition.y), 0);
                            break;

                        case TouchPhase.Ended:
                            // Lifting or cancelling the touch turns UI input back on and resets
                            // the drag sum.
                            mapManager.MapUiManager.SetInputEnable(true);
                            moveDiffPosition = Vector3.zero;
                            break;

                        case TouchPhase.Canceled:
                            mapManager.MapUiManager.SetInputEnable(true);
                            moveDiffPosition = Vector3.zero;
                            break;

                        case TouchPhase.Moved:
                            // The Mouse X and Mouse Y axis deltas move the target along the
                            // camera's right and forward vectors.
                            var mx = Input.GetAxis("Mouse X");
                            var my = Input.GetAxis("Mouse Y");

                            // Using the unscaled frame time ignores timeScale, so panning
                            // keeps the same real-time speed under slow motion.
                            targetObj.localPosition += mapManager.MapParams.MapMoveSpeed * Time.unscaledDeltaTime * transform.forward * my;
                            targetObj.localPosition += mapManager.MapParams.MapMoveSpeed * Time.unscaledDeltaTime * transform.right * mx;

                            // A move of 30 pixels right and then 25 pixels up sums to 55, which
                            // passes the threshold.
                            moveDiffPosition += new Vector3(
                                Mathf.Abs(Input.mousePosition.x - movePosition.x),
                                Mathf.Abs(Input.mousePosition.y - movePosition.y), 0);
                            movePosition = Input.mousePosition;

                            if (moveDiffPosition.x + moveDiffPosition.y > INPUT_VALID_THRESHOULD)
                            {
                                mapManager.MapUiManager.SetInputEnable(false);
                            }

                            break;
                    }

                }
                else
                {
                    targetObj.localPosition = Vector3.Lerp(targetObj.localPosition, DEFAULT_TARGET_POSITION, mapManager.MapParams.CameraInterpolationRatio * Time.timeScale);
                }
            }

            if (XClamp)
            {
                // Maps yaw to the range -180 to 180, clamps it, and then returns it to 0 to 360:
                // 350 becomes -10, stays inside the range, and is 350 again, while 200 becomes
                // -160, is clamped to -60, and ends as 300.
                var deg = x > 180 ? x - 360 : x;
                deg = Mathf.Clamp(deg, XMinLimit, XMaxLimit);
                deg = deg < 0 ? deg + 360 : deg;
                x = deg;
            }

            if (YClamp)
            {
                y = ClampAngle(y, YMinLimit, YMaxLimit);
            }
        }

        /// <summary>
        /// Wraps the value by 360 only once before clamping, so 400 becomes 40, but 800 becomes 440
        /// and is then clamped to max.
        /// </summary>
        static float ClampAngle(float value, float min, float max)
        {
            if (value < -360f) value += 360f;
            if (value > 360f) value -= 360f;
            return Mathf.Clamp(value, min, max);
        }
    }
}
