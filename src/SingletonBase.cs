/*
 * A generic base whose static GetInstance finds the first active object of type T in the scene and
 * caches it. When none exists, it logs an error, returns null and searches again on the next call.
 */
using UnityEngine;

public class SingletonBase<T> : MonoBehaviour where T : MonoBehaviour {
    private static T m_Instance;

    public static T GetInstance { 
        get {
            if( m_Instance == null ) {
                m_Instance = (T)FindObjectOfType(typeof(T));
                if( m_Instance == null ) {
                    DebugEx.LogError(typeof(T) + "is nothing");//そんなオブジェクトないよーって文句言わなきゃだめ
                }
            }
            return m_Instance;
        }

    }

}
