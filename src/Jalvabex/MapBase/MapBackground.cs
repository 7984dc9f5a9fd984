/*
 * Shows a background image behind the map, scaled to the screen and to the downloaded image, and
 * slides it as the player moves. Initialize picks the normal or the wide transform, records the
 * player's start point and the background's start position, and starts the download. After that,
 * Update calls Move each frame, which offsets the background from its start position by the
 * player's grid movement and eases it toward that position. IsLoadImageComplete reports that the
 * download callback has run, even when no texture arrived.
 */
using UnityEngine;

namespace Jalvabex.MapBase
{
    public abstract class MapBackground<T> : MapManagerBase<T> where T : MapManager<T>
    {
        public Transform normalTransform;
        public Transform wideTransform;
        protected Transform backgroundTransform;
        protected Texture2D imageTexture;
        [SerializeField]
        protected bool isBgImageWide = false;
        /// <summary>
        /// This becomes true when the download callback runs, even if the texture is null.
        /// </summary>
        public bool IsLoadImage { get; protected set; }
        [SerializeField]
        protected float aspectRatio;

        [SerializeField]
        protected MapUtil.Point startPoint;
        protected Vector3 startPosition;

        protected readonly float SLIDE_VALUE = 5f;
        protected readonly float MOVE_TIME = 1f;

        protected MapUtil.Point prevPoint;

        protected Transform cameraTransform;

        /// <summary>
        /// This is not readonly, because a bg_img_wide image raises it to BASE_SCALE_WIDE.
        /// </summary>
        protected float BASE_SCALE = 600f;
        protected readonly float BASE_SCALE_WIDE = 1200f;

        public override void Initialize(T mapManager)
        {
            base.Initialize(mapManager);

            this.backgroundTransform = this.normalTransform;

            string path = string.Empty;
            // The load callback replaces this with width over height before any scaling uses it.
            this.aspectRatio = (float)Screen.height / (float)Screen.width;
            this.startPoint = new MapUtil.Point(this.mapManager.MapPlayer.point.x, this.mapManager.MapPlayer.point.y);

            this.cameraTransform = this.mapManager.MapCamera.transform;


            if (mapManager.MapParams.VariableDic.Contains("is_bg_img_wide"))
            {
                // Only the exact string "1" turns on the wide mode.
                this.isBgImageWide = (mapManager.MapParams.VariableDic["is_bg_img_wide"].ToString() == "1") ? true : false;
            }

            if (mapManager.MapParams.ImageDic.Contains("bg_img_id"))
            {
                path = mapManager.MapParams.ImageDic["bg_img_id"].ToString();
                path = path.Substring(path.IndexOf("/map/") + "/map/".Length).Replace(".png", string.Empty);
            }
            // When bg_img_wide exists it overrides bg_img_id and doubles the base scale to 1200,
            // regardless of is_bg_img_wide.
            if (mapManager.MapParams.ImageDic.Contains("bg_img_wide"))
            {
                path = mapManager.MapParams.ImageDic["bg_img_wide"].ToString();
                path = path.Substring(path.IndexOf("/map/") + "/map/".Length).Replace(".png", string.Empty);
                this.BASE_SCALE = this.BASE_SCALE_WIDE;
            }

            if (this.isBgImageWide)
            {
                this.backgroundTransform = this.wideTransform;
                if (mapManager.MapParams.VariableDic.Contains("bg_scroll_speed"))
                {
                    // The scroll speed is applied only to the wide transform's Animator.
                    this.backgroundTransform.GetComponent<Animator>().speed = (float)System.Convert.ToDouble(mapManager.MapParams.VariableDic["bg_scroll_speed"].ToString());
                }
            }

            // The start position is read after the transform is chosen, so Move offsets from the
            // transform that is shown.
            this.startPosition = this.backgroundTransform.localPosition;
            this.backgroundTransform.gameObject.SetActive(true);

            this.SetTexture(path);

            // Until this is set, Update skips Move.
            this.isInitialized = true;
        }

        private void Update()
        {
            if (!this.isInitialized)
            {
                return;
            }
            this.Move();
        }

        private void SetTexture(string path)
        {
            string key = string.Empty;
            // The wide key takes precedence; if neither key exists, an empty key is passed to
            // LoadImage.
            if (mapManager.MapParams.ImageDic.Contains("bg_img_wide"))
            {
                key = "bg_img_wide";
            }
            else if (mapManager.MapParams.ImageDic.Contains("bg_img_id"))
            {
                key = "bg_img_id";
            }
            
            this.StartCoroutine(mapManager.MapNetworkManager.LoadImage(key, delegate (Texture2D tex)
            {
                this.IsLoadImage = true;
                this.imageTexture = tex;

                if (this.imageTexture != null)
                {
                    if (isBgImageWide)
                    {
                        // In wide mode, every child renderer gets the texture instead of the
                        // transform's own renderer.
                        for (int i = 0; i < this.backgroundTransform.childCount; i++)
                        {
                            MapUtil.SetTexture(this.backgroundTransform.GetChild(i).GetComponent<Renderer>(), "_MainTex", this.imageTexture);
                        }
                    }
                    else
                    {
                        MapUtil.SetTexture(this.backgroundTransform.GetComponent<Renderer>(), "_MainTex", this.imageTexture);
                    }

                    this.aspectRatio = (float)Screen.width / (float)Screen.height;
                    float imageAspectRatio = (float)this.imageTexture.height / (float)this.imageTexture.width;

                    float ortho = this.mapManager.MapCamera.GetComponent<Camera>().orthographicSize / this.mapManager.MapCamera.DEFAULT_ORTHOGRAPHIC_SCALE;
                    // For a 1920x1080 screen, a 1024x512 image, ortho 1 and base 600, the x scale
                    // is 600 * 1.778 = 1066.7 and the y scale is 600 * 0.5 * 1.778 = 533.3.
                    this.backgroundTransform.localScale = new Vector3(BASE_SCALE * aspectRatio * ortho, BASE_SCALE * imageAspectRatio * aspectRatio * ortho, 1.0f);
                }

            }));
        }

        private void Move()
        {
            this.prevPoint = this.mapManager.MapPlayer.point;
            // Gives the player's displacement from the start point, in grid units.
            var movePoint = this.startPoint - this.mapManager.MapPlayer.point;

            Vector3 movePosition = this.startPosition;
            // Each grid step is projected through the camera's right vector x and z components, so
            // the slide follows the camera's yaw by SLIDE_VALUE units per step.
            movePosition += this.cameraTransform.up * this.SLIDE_VALUE * (movePoint.x * this.cameraTransform.right.x + -movePoint.y * this.cameraTransform.right.z);
            movePosition += this.cameraTransform.right * this.SLIDE_VALUE * (movePoint.x * this.cameraTransform.right.z + movePoint.y * this.cameraTransform.right.x);

            // Fixing z at 1000 keeps the background at a constant depth.
            movePosition = new Vector3(movePosition.x, movePosition.y, 1000.0f);

            // Each frame covers 20% of the remaining distance, so the easing speed depends on the
            // frame rate.
            this.backgroundTransform.localPosition = Vector3.Lerp(this.backgroundTransform.localPosition, movePosition, 0.2f);
        }

        public bool IsLoadImageComplete()
        {
            return this.IsLoadImage;
        }
    }
}
