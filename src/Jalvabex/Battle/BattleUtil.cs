/*
 * Static helpers for battle scenes: capped sound playback, delayed calls, particle cleanup
 * coroutines, and renderer tint, alpha and shader-property changes. Initialize must run before any
 * managed PlaySound call, ClearSound, SetRenderBlock, the property-block SetAlpha overloads or the
 * shader getters and setters, because they share the static block and dictionaries it creates.
 * Destroy sets them back to null. Managed sound counts only rise until ClearSound resets them. The
 * IEnumerator methods do nothing until a caller runs them as coroutines, for example with
 * StartCoroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Jalvabex.Battle
{
    public class BattleUtil : MonoBehaviour
    {
        /// <summary>
        /// One block is reused for every renderer call, and each call clears it first so properties
        /// set for an earlier renderer are not carried over.
        /// </summary>
        static MaterialPropertyBlock matPB;
        /// <summary>
        /// For each sound type, how many times each label has been played through managed PlaySound
        /// since the last ClearSound.
        /// </summary>
        static Dictionary<SOUND_TYPE, Dictionary<string, int>> soundDic;
        static Dictionary<SOUND_TYPE, int> soundNumDic; //同時発声数

        /// <summary>
        /// Limit on managed plays of a single label within one sound type.
        /// </summary>
        static readonly int SAME_SE_MAX_NUM = 3;
        /// <summary>
        /// Limit on managed plays of all labels together within one sound type.
        /// </summary>
        static readonly int SE_MAX_NUM = 12;

        public static void Initialize()
        {
            matPB = new MaterialPropertyBlock();
            soundDic = new Dictionary<SOUND_TYPE, Dictionary<string, int>>();
            soundNumDic = new Dictionary<SOUND_TYPE, int>();
            // Adds an entry for every enum value below LENGTH, so lookups by a real SOUND_TYPE
            // always find one; LENGTH itself gets no entry.
            for (int i = 0; i < (int)SOUND_TYPE.LENGTH; i++)
            {
                soundDic[(SOUND_TYPE)i] = new Dictionary<string, int>();
            }
            for (int i = 0; i < (int)SOUND_TYPE.LENGTH; i++)
            {
                soundNumDic[(SOUND_TYPE)i] = 0;
            }
        }

        public static void Destroy()
        {
            matPB = null;
            // These null checks let Destroy run before Initialize, or twice, without throwing.
            if (soundDic != null) {
              soundDic.Clear();
            }
            if (soundNumDic != null) {
              soundNumDic.Clear();
            }
            soundDic = null;
            soundNumDic = null;
        }

        static public void PlaySound(string label, SOUND_TYPE soundType = SOUND_TYPE.OTHER, bool manageFlag = false)
        {
            // Unmanaged plays skip all counting. Managed plays read soundDic, so they need
            // Initialize first.
            if (manageFlag)
            {
                Dictionary<string, int> pDic = soundDic[soundType];
                int num = soundNumDic[soundType];
                // Example: if WEAPON already totals 12 plays, nothing plays. At a total of 5, a
                // label already at 3 is skipped, while a label at 2 plays and moves to 3, with the
                // total moving to 6.
                if (num < SE_MAX_NUM)
                {
                    if (pDic.ContainsKey(label))
                    {
                        if (pDic[label] < SAME_SE_MAX_NUM)
                        {
                            USnd.AudioManager.Play(label);
                            pDic[label]++;
                            soundNumDic[soundType]++;
                        }
                    }
                    else
                    {
                        USnd.AudioManager.Play(label);
                        pDic.Add(label, 1);
                        soundNumDic[soundType]++;
                    }
                }
            }
            else
            {
                USnd.AudioManager.Play(label);
            }
        }

        static public IEnumerator PlaySoundAsync(string label, float time, bool randomize = false)
        {
            // With randomize set, the delay is drawn from 0 up to time.
            float t = randomize ? UnityEngine.Random.Range(0f, time) : time;
            yield return new WaitForSeconds(t);
            USnd.AudioManager.Play(label);
        }

        static public void ClearSound()
        {
            if (soundDic != null)
            {
                for (int i = 0; i < (int)SOUND_TYPE.LENGTH; i++)
                {
                    soundDic[(SOUND_TYPE)i].Clear();
                    soundNumDic[(SOUND_TYPE)i] = 0;
                }
            }
        }

        /// <summary>
        /// Checks once per frame until the system and its children are no longer alive, then
        /// destroys the whole GameObject. If the particle is destroyed elsewhere first, the loop
        /// simply ends.
        /// </summary>
        static public IEnumerator AutoDestroy(ParticleSystem particle)
        {
            while (particle != null)
            {
                if (!particle.IsAlive())
                {
                    UnityEngine.Object.Destroy(particle.gameObject);
                    break;
                }
                // Yielding 0 waits one frame before the next check.
                yield return 0;
            }
        }

        /// <summary>
        /// Uses the same polling as AutoDestroy, but deactivates the GameObject instead of
        /// destroying it, so the object can be reactivated later.
        /// </summary>
        static public IEnumerator AutoStop(ParticleSystem particle)
        {
            while (particle != null)
            {
                if (!particle.IsAlive())
                {
                    particle.gameObject.SetActive(false);
                    Debug.Log("Auto stop");
                    break;
                }
                yield return 0;
            }
        }

        /// <summary>
        /// Delays the callback using the same timing rule as PlaySoundAsync.
        /// </summary>
        static public IEnumerator CallMethodAsync(BattleDefine.BattleMethod method, float time, bool randomize = false)
        {
            float t = randomize ? UnityEngine.Random.Range(0f, time) : time;
            yield return new WaitForSeconds(t);
            method();
        }

        /// <summary>
        /// Sets tint and, if given, the main texture through a property block, so the material
        /// asset shared with other renderers is left unchanged.
        /// </summary>
        public static void SetRenderBlock(BattleDefine.RendererBlock renderBlock, Color color)
        {
            matPB.Clear();
            matPB.SetColor("_Color", color);
            if (renderBlock.tex != null)
            {
                matPB.SetTexture("_MainTex", renderBlock.tex);
            }
            renderBlock.render.SetPropertyBlock(matPB);
        }

        static public void SetAlpha(SpriteRenderer spriteRenderer, float alpha)
        {
            if (spriteRenderer != null)
            {
                // Replaces RGB with white, which drops any existing tint.
                spriteRenderer.color = new Color(1, 1, 1, alpha);
            }
        }

        static public void SetAlpha(Renderer renderer, float alpha)
        {
            if (renderer != null)
            {
                // Reading renderer.material gives this renderer its own material instance, so
                // other objects are not affected.
                Color color = renderer.material.color;
                renderer.material.color = new Color(color.r, color.g, color.b, alpha);
            }
        }

        static public void SetAlpha(Renderer[] rendererArray, float alpha)
        {
            matPB.Clear();
            matPB.SetColor("_Color", new Color(1, 1, 1, alpha));
            // The loop stops at the first null element, and any renderers after it keep their
            // alpha.
            for (int i = 0; i < rendererArray.Length && rendererArray[i] != null; i++)
            {
                Color color = rendererArray[i].material.color;
                rendererArray[i].material.color = new Color(color.r, color.g, color.b, alpha);
            }
        }

        public static void SetAlpha(List<Renderer> rendererList, float alpha)
        {
            matPB.Clear();
            matPB.SetColor("_Color", new Color(1, 1, 1, alpha));
            // Unlike the array overload, elements here are not checked for null.
            for (int i = 0; i < rendererList.Count; i++)
            {
                Color color = rendererList[i].material.color;
                rendererList[i].material.color = new Color(color.r, color.g, color.b, alpha);
            }
        }

        public static void SetAlpha(BattleDefine.RendererBlock renderBlock, float alpha)
        {
            // Returns early when there is no renderer. Otherwise it works like SetRenderBlock with
            // a white tint at the given alpha.
            if (renderBlock.render == null)
            {
                return;
            }
            matPB.Clear();
            matPB.SetColor("_Color", new Color(1, 1, 1, alpha));
            if (renderBlock.tex != null)
            {
                matPB.SetTexture("_MainTex", renderBlock.tex);
            }
            renderBlock.render.SetPropertyBlock(matPB);
        }

        static public void SetShaderFloat(GameObject obj, string paramName, float alpha)
        {
            if (obj == null)
            {
                return;
            }
            // Reads the renderer's existing block first, so properties already set on it are kept
            // and only paramName changes. The object needs a Renderer component.
            matPB.Clear();
            obj.GetComponent<Renderer>().GetPropertyBlock(matPB);
            matPB.SetFloat(paramName, alpha);
            obj.GetComponent<Renderer>().SetPropertyBlock(matPB);
        }

        static public float GetShaderFloat(GameObject obj, string paramName)
        {
            if (obj == null)
            {
                return 0;
            }
            matPB.Clear();
            obj.GetComponent<Renderer>().GetPropertyBlock(matPB);
            return matPB.GetFloat(paramName);
        }

        public static void SetShaderTexture(GameObject obj, string paramName, Texture2D tex)
        {
            if (obj == null)
            {
                return;
            }
            matPB.Clear();
            obj.GetComponent<Renderer>().GetPropertyBlock(matPB);
            matPB.SetTexture(paramName, tex);
            obj.GetComponent<Renderer>().SetPropertyBlock(matPB);
        }

        /// <summary>
        /// LENGTH is not a real sound type; it marks the count that the setup and clear loops run
        /// up to.
        /// </summary>
        public enum SOUND_TYPE
        {
            WEAPON,
            DAMAGE,
            OTHER,
            LENGTH
        }
    }
}
