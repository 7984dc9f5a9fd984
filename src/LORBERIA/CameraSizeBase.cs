/*
 * Fits an attached camera to a fixed aspect ratio and orthographic size. Subclasses call
 * AutoAdjustCamera each frame. It reapplies settings only when the screen size or the requested
 * values change. Applying a setting means setting the camera's viewport rect to a centered
 * letterbox or pillarbox, then setting its orthographic size.
 */
using UnityEngine;

namespace LORBERIA
{
    /// <summary>
    /// このクラスを任意の Camera に以下のようにアタッチすると
    /// 適正なカメラ設定が毎フレーム（実行中のみ）行われます。
    /// 
    /// @code
    /// public class HogeCameraSize : CameraSizeBase
    /// {
    ///     void Update()
    ///     {
    ///         AutoAdjustCamera(CAMERA_ASPECT, CAMERA_SIZE);
    ///     }
    /// }
    /// @endcode
    /// </summary>
    [AddComponentMenu("")] // ビヘイビアメニューには表示させない。ただし、スクリプト継承クラス名には表示させる。
    public class CameraSizeBase : ObjectBase
    {
        #region variables
        /// <summary>
        /// These hold the values last applied. They start at zero, so the first call with a real
        /// screen always adjusts.
        /// </summary>
        private int lastScreenWidth = 0;
        private int lastScreenHeight = 0;
        private float lastAspect = 0;
        private float lastSize = 0;
        #endregion

        #region functions
        /// <summary>
        /// カメラを自動調整する
        /// </summary>
        protected bool AutoAdjustCamera(float aspect, float size)
        {
            // Returns true only on frames where something changed and the camera was adjusted.
            // Otherwise it returns false and touches nothing.
            if (this.lastScreenWidth != Screen.width || this.lastScreenHeight != Screen.height || this.lastAspect != aspect || this.lastSize != size)
            {
                this.lastScreenWidth = Screen.width;
                this.lastScreenHeight = Screen.height;
                this.lastAspect = aspect;
                this.lastSize = size;

                this.AdjustCamera(aspect, size);

                return true;
            }

            return false;
        }

        /// <summary>
        /// カメラ調整！
        /// </summary>
        protected void AdjustCamera(float aspect, float size)
        {
            this.AdjustCameraViewPort(aspect);
            this.AdjustCameraSize(size);
        }

        /// <summary>
        /// カメラのビューポートを調整する
        /// </summary>
        private void AdjustCameraViewPort(float aspect)
        {
            // Without a Camera on this object, both adjust steps silently do nothing.
            if (base.GetComponent<Camera>() == null)
            {
                return;
            }

            base.GetComponent<Camera>().rect = this.GetViewPortRect(aspect);
        }

        /// <summary>
        /// カメラのサイズを調整する
        /// </summary>
        private void AdjustCameraSize(float size)
        {
            if (base.GetComponent<Camera>() == null)
            {
                return;
            }

            // A perspective camera is left unsized and an error is logged. Its viewport rect has
            // already been set by this point.
            if (!base.GetComponent<Camera>().orthographic)
            {
                string errorMessage = "カメラのサイズ調整がおこなえませんでした！カメラ ('" + base.GetComponent<Camera>().name + "') の Projection プロパティが 'Orthographics' ではありません。カメラの Projection プロパティを確認してください。";
                Debug.LogError(errorMessage);
                return;
            }

            base.GetComponent<Camera>().orthographicSize = size;
        }

        /// <summary>
        /// ビューポートを計算
        /// </summary>
        protected Rect GetViewPortRect(float aspect)
        {
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;
            float aspectRatioX = aspect;

            // Aspects within 0.0001 of each other count as equal and get the full-screen rect.
            float currentAspectRatio = screenWidth / screenHeight;
            if (Mathf.Abs(currentAspectRatio - aspectRatioX) > 0.0001f)
            {
                // A screen narrower than the target gets bands above and below. At 800x800 with
                // aspect 4/3, deltaHeight is (800−600)/800 = 0.25, giving Rect(0, 0.125, 1, 0.75).
                // A wider screen gets side bands: 1600x900 at 4/3 gives deltaWidth 0.25 and
                // Rect(0.125, 0, 0.75, 1).
                if (currentAspectRatio < aspectRatioX)
                {
                    // 上下黒帯
                    float deltaHeight = (screenHeight - screenWidth / aspectRatioX) / screenHeight;

                    // カメラを 上下に Rect する
                    return new Rect(0f, deltaHeight * 0.5f, 1f, 1f - deltaHeight);
                }
                else
                {
                    // 左右黒帯
                    float deltaWidth = (screenWidth - screenHeight * aspectRatioX) / screenWidth;

                    // カメラを 左右に Rect する
                    return new Rect(deltaWidth * 0.5f, 0f, 1f - deltaWidth, 1f);
                }
            }
            else
            {
                return new Rect(0f, 0f, 1f, 1f);
            }
        }
        #endregion
    }
}
