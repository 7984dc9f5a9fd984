/*
 * Generic base whose static GetInstance finds the first scene object of type T with
 * FindObjectOfType and caches it for later calls.
 */
using UnityEngine;


namespace Jalvabex.Singleton
{
    /// <summary>
    /// 使わない
    /// 他のと衝突しかねないため
    /// 必要になったら書き足す
    /// </summary>
    [System.Obsolete ("ゆくゆく廃止の方向で", false)]
    public class SingletonBase<T> : MonoBehaviour where T : MonoBehaviour {
        private static T m_Instance = null;
        public static T GetInstance {
            get {
                if (m_Instance == null) {
                    m_Instance = (T)FindObjectOfType (typeof(T));
                    // When none exists it logs an error and returns null, so the next call
                    // searches again.
                    if (m_Instance == null) {
                        Debug.LogError (typeof(T) + "is nothing");
                    }
                }
                return m_Instance;
            }
        }
    }
}
