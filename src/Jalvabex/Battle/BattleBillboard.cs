/*
 * Turns billboard objects to match a camera each LateUpdate and pushes the background back on wide
 * screens. Plain and rotate targets are re-oriented only when the camera's local rotation x
 * component changes, and Add and AddRotate reset the cached value to force a pass. Effect
 * transforms are oriented every frame and destroyed once their animation has run past its end.
 * Initailize registers the background under "Main Camera/Background" as a plain target, and
 * targetCam must be assigned before LateUpdate runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALVABEX.Battle
{
    /// <summary>
    /// Card Battle Billboard議圻軋や
    /// </summary>
    public class BattleBillboard : MonoBehaviour
    {
        /// <summary>
        /// 盾鷹嗟囎輝注壘opinion塰及の辛扮
        /// </summary>
        public Transform targetCam;

        /// <summary>
        /// Transform narrowなか
        /// </summary>
        private List<Transform> targetList = new List<Transform>();
        /// <summary>
        /// Turned to match the camera, then spun 180 degrees about their own Y axis.
        /// </summary>
        private List<Transform> rotateTargetList = new List<Transform>();
        /// <summary>
        /// Turned every frame and destroyed when finished; each one needs an Animator component.
        /// </summary>
        private List<Transform> effectList = new List<Transform>();

        /// <summary>
        /// town器の冲承
        /// </summary>
        private float prevRotX = 999f;

        /// <summary>
        /// パンチラ鯉
        /// </summary>
        // 糞版柏雫らの秤贋奉燕噐ら2棋蔵噸検1480
        private readonly float limitRatio = 1.4f;

        /// <summary>
        /// パンチラ均光
        /// </summary>
        private readonly float limitDistance = 20f;

        /// <summary>
        /// Initializes the background target.
        /// </summary>
        public void
            Initailize()
        {
            // Transform narrowなか
            Transform bgTargetTr = GameObject.Find("Main Camera/Background").transform;
            targetList.Add(bgTargetTr);

            // town器の冲承
            float currentRatio = (float)Screen.height / (float)Screen.width;
            // A height-to-width ratio below 1.4 moves the background back along z by 20 for each
            // unit of shortfall. A 1920x1080 landscape screen gives 0.5625, so z drops by 0.8375 *
            // 20 = 16.75. Local x and y are also reset to 0.
            if (limitRatio > currentRatio)
            {
                // パンチラ坿頡の胆嶄と
                float limitOffsetRatio = limitRatio - currentRatio;
                // パンチラ坿頡に丼するBGの空崔量を
                bgTargetTr.localPosition = new Vector3(0, 0, bgTargetTr.localPosition.z - (limitOffsetRatio * limitDistance));
            }
        }

        /// <summary>
        /// transform を追加.
        /// </summary>
        public void
            Add(Transform t)
        {
            targetList.Add(t);
            // Resetting the cached value makes the next LateUpdate comparison differ, so the new
            // transform gets oriented.
            prevRotX = -1;
        }

        /// <summary>
        /// transform を追加.
        /// </summary>
        public void
            AddRotate(Transform t)
        {
            rotateTargetList.Add(t);
            prevRotX = -1;
        }

        public void
            AddEffect(Transform t)
        {
            effectList.Add(t);
        }

        /// <summary>
        /// Clears all targets.
        /// </summary>
        public void
            Clear()
        {
            targetList.Clear();
            rotateTargetList.Clear();
            effectList.Clear();
        }

        // Update is called once per frame
        private void
            LateUpdate()
        {
            Quaternion rot = targetCam.rotation;
            // Only the quaternion's x component is compared, so a camera turn that leaves x
            // unchanged does not re-orient the plain and rotate targets.
            if (prevRotX != targetCam.localRotation.x)
            {
                prevRotX = targetCam.localRotation.x;
                foreach (Transform tr in targetList)
                {
                    tr.rotation = rot;
                }

                foreach (Transform tr in rotateTargetList)
                {
                    tr.rotation = rot;
                    tr.Rotate(0, 180, 0);
                }
            }

            if (effectList.Count != 0)
            {
                List<Transform> removeList = new List<Transform>();
                foreach (Transform tr in effectList)
                {
                    tr.rotation = rot;
                    AnimatorStateInfo info = tr.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
                    // normalizedTime above 1 means the current state on layer 0 has played past
                    // one full length. Such effects are collected first and destroyed after the
                    // loop, so the list is not modified while it is being enumerated.
                    if (info.normalizedTime > 1.0f)
                    {
                        removeList.Add(tr);
                    }
                }
                foreach (Transform tr in removeList)
                {
                    effectList.Remove(tr);
                    Object.Destroy(tr.gameObject);
                }
            }
        }
    }
}
