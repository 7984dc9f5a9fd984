/*
 * Base component for the visual effects, plus the static entry points that start, query and end
 * them on a GameObject. Each Start helper looks for an existing component of the requested type,
 * reuses it if present or adds one otherwise, and calls its StartEffect. Blink restarts an effect
 * that is already running, while flash, fade and destruction return null if one is running. A
 * component's enabled flag marks it as running: Awake clears it, each subclass sets it in
 * StartEffect, and it is cleared, or the object destroyed, when the effect ends. Camera shake
 * always targets the game camera.
 */
using UnityEngine;

namespace Contra
{
    public class SystemEffect : LORBERIA.ObjectBase
    {
    	/// <summary>
    	/// With the default speed of 0.08, each hidden or shown half lasts 0.08 s.
    	/// </summary>
    	public static BlinkEffect StartBlinkEffect(GameObject mainObj, float time, float speed = 0.08f)
        {
            if (null == mainObj)
            {
                return null;
            }

            // 多重エフェクト予防
            lock (mainObj)
            {
                BlinkEffect effect = null;
                // IsEffect fills effect with any existing BlinkEffect, even a disabled one, so
                // that component is reused instead of a second one being added.
                if (IsEffect<BlinkEffect>(ref effect, mainObj))
                {
                    // Ending first queues the blink's check task, which the restart then clears;
                    // renderers cached by the earlier run are reused.
                    EndEffect(mainObj, typeof(BlinkEffect));
                }

                // コンポーネント取得（なければ追加
                if (null == effect)
                {
                    effect = mainObj.AddComponent<BlinkEffect>();
                }

                // エフェクト開始
                effect.StartEffect(mainObj, time, speed);

                return effect;
            }
        }



        public static FlashEffect StartFlashEffect(GameObject mainObj, Color color, float brightness = 0.7f, int flashNum = 1, float effectTime = 0.05f)
        {
            if (null == mainObj)
            {
                return null;
            }

            // 多重エフェクト予防
            lock (mainObj)
            {
                FlashEffect effect = null;
                // A running flash blocks a new one; the caller gets null and the running flash
                // carries on.
                if (IsEffect<FlashEffect>(ref effect, mainObj))
                {
                    return null;
                }

                // コンポーネント取得（なければ追加
                if (null == effect)
                {
                    effect = mainObj.AddComponent<FlashEffect>();
                }

                // エフェクト開始
                effect.StartEffect(mainObj, color, brightness, flashNum, effectTime);

                return effect;
            }
        }



        /// <summary>
        /// 破壊エフェクトを開始
        /// </summary>
        /// <param name="mainObj">マスターオブジェクト</param>
        /// <param name="dir">方向</param>
        /// <param name="angleRange">角度範囲</param>
        /// <returns>エフェクトコンポーネント</returns>
        public static DestructionEffect StartDestructionEffect(GameObject mainObj, Vector3 dir, float angleRange = 60f, float pow = 1f)
        {
            DestructionEffect effect = null;
            // A running destruction blocks a second one; a disabled component left on the object
            // is reused.
            if (IsEffect<DestructionEffect>(ref effect, mainObj))
            {
                // 多重エフェクトを防ぐ
                return null;
            }

            // コンポーネント取得（なければ追加
            if (null == effect)
            {
                effect = mainObj.AddComponent<DestructionEffect>();
            }

            // エフェクト開始
            effect.StartEffect(mainObj, dir, angleRange, pow);

            return effect;
        }



        public static FadeEffect StartFadeEffect(GameObject mainObj, FadeEffect.FADE_TYPE fadeType, float time)
        {
            if (null == mainObj)
            {
                return null;
            }

            // 多重エフェクト予防
            lock (mainObj)
            {
                FadeEffect effect = null;
                // Only a disabled component is reused; while a fade is running, a new request
                // returns null instead of being queued.
                if (IsEffect<FadeEffect>(ref effect, mainObj))
                {
                    return null;
                }

                // コンポーネント取得（なければ追加
                if (null == effect)
                {
                    effect = mainObj.AddComponent<FadeEffect>();
                }

                // エフェクト開始
                effect.StartEffect(mainObj, fadeType, time);

                return effect;
            }
        }



        public static CameraShakeEffect StartCameraShakeEffect(CameraShakeEffect.SHAKE_TYPE type, float time = 0.5f, float pow = 1f, int shakeNum = 10)
        {
            // The shake always goes on the engine's game camera; no target object is taken.
            var camera = ContraGameEngine.GetInstance().GetGameCamera();

            if (null == camera)
            {
                return null;
            }

            // 多重エフェクト予防
            lock (camera.gameObject)
            {
                if (null == camera)
                {
                    return null;
                }

                // There is no running check here, because CameraShakeEffect.StartEffect itself
                // deals with a shake in progress.
                CameraShakeEffect effect = camera.gameObject.GetComponent<CameraShakeEffect>();

                // コンポーネント取得（なければ追加
                if (null == effect)
                {
                    effect = camera.gameObject.AddComponent<CameraShakeEffect>();
                }

                // エフェクト開始
                effect.StartEffect(type, camera, time, pow, shakeNum);

                return effect;
            }
        }



        /// <summary>
        /// With no type, every SystemEffect on the object is ended; passing
        /// typeof(CameraShakeEffect) redirects the call to the game camera whatever mainObj was.
        /// </summary>
        public static void EndEffect(GameObject mainObj, System.Type effectType = null)
        {
            if (null != effectType)
            {
                if (effectType.Equals(typeof(CameraShakeEffect)))
                {
                    mainObj = (ContraGameEngine.GetInstance().GetGameCamera()).gameObject;
                }
            }

            if (null == mainObj)
            {
                return;
            }

            lock (mainObj)
            {
                // 特定の型のみ
                var effects = mainObj.GetComponents<SystemEffect>();

                foreach (var e in effects)
                {
                    // Matches the exact runtime type, so a subclass of effectType is not ended.
                    if (null == effectType || e.GetType() == effectType)
                    {
                        e.EndEffect();
                    }
                }
            }
        }



        // エフェクトを取得
        public static bool IsEffect<T>(GameObject mainObj) where T : SystemEffect
        {
            // パラメータ補正（カメラシェイクは強制的にメインカメラへ）
            if (typeof(T).Equals(typeof(CameraShakeEffect)))
            {
                mainObj = (ContraGameEngine.GetInstance().GetGameCamera()).gameObject;
            }

            if (null == mainObj)
            {
                return false;
            }

            lock (mainObj)
            {
                var effect = mainObj.GetComponent<T>();
                // A component that exists but is disabled counts as not running, so this is false
                // between effects.
                if (null == effect || !effect.enabled)
                {
                    return false;
                }

                return true;
            }
        }
        /// <summary>
        /// Same test as the overload above, but it also hands back the component found, enabled or
        /// not, so callers can reuse a disabled one.
        /// </summary>
        public static bool IsEffect<T>(ref T outEffect, GameObject mainObj) where T : SystemEffect
        {
            // パラメータ補正（カメラシェイクは強制的にメインカメラへ）
            if (typeof(T).Equals(typeof(CameraShakeEffect)))
            {
                mainObj = (ContraGameEngine.GetInstance().GetGameCamera()).gameObject;
            }

            lock (mainObj)
            {
                if (null == mainObj)
                {
                    return false;
                }

                outEffect = mainObj.GetComponent<T>();

                if (null == outEffect || !outEffect.enabled)
                {
                    return false;
                }

                return true;
            }
        }



        /// <summary>
        /// Components start disabled, so Update drives no tasks until a StartEffect enables them.
        /// </summary>
        protected virtual void Awake()
        {
            enabled = false;
        }
    	/// <summary>
    	/// The default ending only disables the component, which each subclass's IsStarted then
    	/// reads as not running.
    	/// </summary>
    	public virtual void EndEffect()
        {
            enabled = false;
        }
    }
}
