/*
 * Static coroutine helpers poll an Animator's layer 0 once per frame until a named state runs past
 * a normalized time, then call a callback. The file also has a plain delayed call, plus color and
 * texture setters that share one MaterialPropertyBlock across all renderers.
 */
using UnityEngine;
using System.Collections;

namespace Jalvabex.WarshipCombat{
    public class WarshipCombatBattleUtil : MonoBehaviour {
        public delegate void EventFunc();

        // timeで指定した時間を経過した時にfuncを実行する
        public static IEnumerator WaitAnimation( Animator animator, string animName, float time, EventFunc func ){
            // Skipping the first frame lets a Play issued just before this starts take effect;
            // after that the loop runs until the condition holds, and without end if the state is
            // never reached.
            yield return(0);

            while( true ){
                AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo( 0 );
                //animNameで指定したアニメーションが指定時間分実行されてたら
                if( animInfo.normalizedTime > time && animInfo.IsName( animName ) ){
                    //特定のフレーム数過ぎたらイベント呼んで
                    func();

                    //終了
                    break;
                }
                yield return(0);
            }
        }

        public static IEnumerator WaitAnimation( Animator animator, string[] animNameArray, float[] timeArray, EventFunc func ){
            yield return(0);

            while( true ){
                AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo( 0 );
                // Fires for the first listed name whose state is current and past its paired time;
                // timeArray must be at least as long as animNameArray.
                int count = animNameArray.Length;

                // animNameで指定したアニメーションが指定時間分実行されてたら
                for( int i = 0; i < count; i++ ){
                    if( animInfo.normalizedTime > timeArray[ i ] && animInfo.IsName( animNameArray[i] ) ){
                        // 特定のフレーム数過ぎたらイベント呼んで
                        func();

                        // 終了
                        yield break;
                    }
                }

                yield return(0);
            }
        }

        public static IEnumerator WaitAnimationOrBreak( Animator animator, string animName, float time, EventFunc func ){
            yield return(0);

            while (true) {
                // Also fires as soon as the current state is not animName, so it ends right after
                // its first frame if that state has not started yet.
                AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo (0);
                // animNameで指定したアニメーションが指定時間分実行されてるか
                // isName( animName) に異なるAnimationが見えれば 演出を強制中断する
                if ((animInfo.normalizedTime > time && animInfo.IsName (animName)) || !animInfo.IsName (animName)) {
                    // 特定のフレーム数過ぎたらイベント呼んで
                    func ();

                    // 終了
                    break;
                }
                yield return(0);
            }
        }

        public static IEnumerator WaitMethod( float time, EventFunc func ){
            yield return new WaitForSeconds( time );
            func();
        }

        // マテリアル設定
        private static MaterialPropertyBlock matPB;
        /// <summary>
        /// The shared block is cleared and then filled with the renderer's existing overrides, so
        /// only "_Color" changes.
        /// </summary>
        public static void SetColor(Renderer renderer, Color color){
            if( matPB==null ) matPB = new MaterialPropertyBlock ();
            matPB.Clear ();
            renderer.GetPropertyBlock (matPB);
            matPB.SetColor ("_Color",color);
            renderer.SetPropertyBlock (matPB);
        }
        public static void SetTexture(Renderer renderer,string paramName ,Texture2D texture){
            if( matPB==null ) matPB = new MaterialPropertyBlock ();
            // A null texture is logged and leaves the renderer untouched.
            if (texture == null) {
                Debug.Log ("texture is null");
                return;
            }
            matPB.Clear ();
            renderer.GetPropertyBlock (matPB);
            matPB.SetTexture (paramName, texture);
            renderer.SetPropertyBlock (matPB);
        }
    }
}
