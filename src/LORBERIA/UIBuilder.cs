/*
 * Builds Unity UI objects in code. Each helper creates a named GameObject, optionally parents it,
 * and adds the components a canvas, image or text element needs. Each new component goes to an
 * optional callback right after it is added, so callers can configure it. CreateBackground
 * combines these helpers into a canvas drawn by a camera with one stretched image inside it, and
 * returns the canvas object.
 */
namespace LORBERIA {
    using UnityEngine;
    using UnityEngine.UI;

    public class UIBuilder {
        /// <summary>
        /// Returns the canvas root, with the image as a child named bgImage. OnBackgroundImage runs
        /// after the default tiled, black settings, so it can override them, for example to assign
        /// a sprite or another color.
        /// </summary>
        public static GameObject CreateBackground(string name, Camera camera, GameObject parent = null, System.Action<Image> OnBackgroundImage = null) {
            var bg = CreateCanvas(name, parent, null,
                c => {
                    // ScreenSpaceCamera makes the given camera render the canvas, instead of
                    // drawing it as an overlay.
                    c.renderMode = RenderMode.ScreenSpaceCamera;
                    c.worldCamera = camera;
                }
           );

            System.Action<Image> rebuild = img => {
                img.type = Image.Type.Tiled;
                img.color = Color.black;
                if (OnBackgroundImage != null) {
                    OnBackgroundImage(img);
                }
            };

            CreateImage("bgImage", bg,
                rt => {
                    rt.anchoredPosition3D = Vector3.zero;
                    // Anchors at (0,0) and (1,1) tie the image's corners to the canvas corners, so
                    // it follows the canvas size.
                    rt.anchorMin = new Vector2(0f, 0f);
                    rt.anchorMax = new Vector2(1f, 1f);
                },
                null,
                rebuild
            );
            return bg;
        }

        /// <summary>
        /// Each callback runs right after its own component is added, before the next component
        /// exists. The order is RectTransform, Canvas, CanvasScaler, GraphicRaycaster, and the
        /// raycaster is what lets an EventSystem hit this canvas.
        /// </summary>
        private static GameObject CreateCanvas(string name, GameObject parent = null,
                                   System.Action<RectTransform> OnRectTransform = null,
                                   System.Action<Canvas> OnCanvas = null,
                                   System.Action<CanvasScaler> OnCanvasScaler = null,
                                   System.Action<GraphicRaycaster> OnGraphicRaycaster = null) {
            var go = CreateGameObject(name, parent);

            var rt = go.AddComponent<RectTransform>();
            if (OnRectTransform != null) {
                OnRectTransform(rt);
            }

            var c = go.AddComponent<Canvas>();
            if (OnCanvas != null) {
                OnCanvas(c);
            }

            var cs = go.AddComponent<CanvasScaler>();
            if (OnCanvasScaler != null) {
                OnCanvasScaler(cs);
            }

            var gr = go.AddComponent<GraphicRaycaster>();
            if (OnGraphicRaycaster != null) {
                OnGraphicRaycaster(gr);
            }

            return go;
        }

        /// <summary>
        /// Works like CreateCanvas. RectTransform handles layout, CanvasRenderer handles drawing,
        /// then the Image is added. Null callbacks leave Unity defaults.
        /// </summary>
        private static GameObject CreateImage(string name, GameObject parent = null,
                                  System.Action<RectTransform> OnRectTransform = null,
                                  System.Action<CanvasRenderer> OnCanvasRenderer = null,
                                  System.Action<Image> OnImage = null) {
            var go = CreateGameObject(name, parent);

            var rt = go.AddComponent<RectTransform>();
            if (OnRectTransform != null) {
                OnRectTransform(rt);
            }

            var c = go.AddComponent<CanvasRenderer>();
            if (OnCanvasRenderer != null) {
                OnCanvasRenderer(c);
            }

            var i = go.AddComponent<Image>();
            if (OnImage != null) {
                OnImage(i);
            }

            return go;
        }

        /// <summary>
        /// Mirrors CreateImage, with a Text component in place of the Image.
        /// </summary>
        private static GameObject CreateText(string name, GameObject parent = null,
                                 System.Action<RectTransform> OnRectTransform = null,
                                 System.Action<CanvasRenderer> OnCanvasRenderer = null,
                                 System.Action<Text> OnText = null) {
            var go = CreateGameObject(name, parent);

            var rt = go.AddComponent<RectTransform>();
            if (OnRectTransform != null) {
                OnRectTransform(rt);
            }

            var c = go.AddComponent<CanvasRenderer>();
            if (OnCanvasRenderer != null) {
                OnCanvasRenderer(c);
            }

            var i = go.AddComponent<Text>();
            if (OnText != null) {
                OnText(i);
            }

            return go;
        }

        /// <summary>
        /// Assigning transform.parent keeps the world position, so the child's local position is
        /// adjusted to match.
        /// </summary>
        public static GameObject CreateGameObject(string name, GameObject parent = null) {
            var go = new GameObject(name);
            if (parent != null) {
                go.transform.parent = parent.transform;
            }

            return go;
        }
    }
}
