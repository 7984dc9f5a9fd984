/*
 * Toggles the active state of the GameObjects in m_DispObjects, chosen by array index. An id
 * outside the array throws.
 */
using UnityEngine;

public class DispCanvasObject : MonoBehaviour {
    public GameObject[] m_DispObjects;		// 表示、非表示にするオブジェクトの一覧
    public float[] m_DispPos = {0.5f};		// 各要素が、いくつの位置で表示されるか
    private RectTransform m_ContentRT;		// コンテンツ

    void Start () {
    }
    
    public void Show(int id){
        m_DispObjects[id].SetActive(true);
    }
    public void Hide(int id){
        m_DispObjects[id].SetActive(false);
    }
    public void Disp(int id,bool flag){
        m_DispObjects[id].SetActive(flag);
    }
}
