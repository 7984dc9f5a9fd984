/*
 * Creates and tears down a game's root object and builds orthographic cameras under it.
 * StartGameSystem makes a uniquely named root GameObject and attaches the GameEngine subclass T to
 * it. The camera helpers parent new cameras to that root and return null if it does not exist yet.
 * EndGameSystem destroys the root and, with it, those child cameras.
 */
using UnityEngine;

namespace LORBERIA
{
    public class UnityActionGame2D : SystemBase
    {
        private GameObject m_topGameObject;

        /// <summary>
        /// ゲームを起動する処理です.
        /// </summary>
        /// <param name='titleName'>
        /// ゲームのタイトル名 / ゲームクラスを作成するゲームオブジェクトの名前に使用される
        /// </param>
        /// <returns>
        /// T 型で指定したゲームクラスを返します.
        /// </returns>
        protected virtual T StartGameSystem<T>(string titleName) where T : GameEngine
        {
            string m_title = titleName;

            // 指定された名前が null / empty の場合、既定の名前をセットする
            if (m_title == null || m_title.Equals(string.Empty))
            {
                m_title = "LORBERIA_GAME";
            }

            // オブジェクトの名前がかぶっていた時の対策
            int nConflictCount = 1;
            // GameObject.Find only sees active objects. Suffixes accumulate: with "LORBERIA_GAME"
            // and "LORBERIA_GAME-1" both present, the loop tries "LORBERIA_GAME-1" and then
            // "LORBERIA_GAME-1-2".
            while (GameObject.Find(m_title) != null)
            {
                m_title = m_title + "-" + nConflictCount;
                nConflictCount++;
            }

            // トップゲームオブジェクトの作成
            m_topGameObject = new GameObject(m_title);
            m_topGameObject.transform.position = Vector3.zero;

            // ゲームシステムのスクリプトをインスタンス化し、そのまま返す
            return m_topGameObject.AddComponent<T>();
        }

        /// <summary>
        /// ゲームを終了する処理です.
        /// </summary>
        protected virtual void EndGameSystem()
        {
            // Object.Destroy is deferred until the end of the frame. The field is not reset, but
            // Unity's null comparison makes later calls return early once the object is gone.
            if (m_topGameObject == null)
            {
                return;
            }

            // トップゲームオブジェクトを破棄
            Object.Destroy(m_topGameObject);
        }

        protected GameObject GetTopGameObject()
        {
            return m_topGameObject;
        }

        protected virtual Camera CreateGameCamera()
        {
            if (m_topGameObject == null)
            {
                return null;
            }

            // ゲーム用のCameraを作成します
            GameObject tCameraChild = new GameObject("GameCamera");
            tCameraChild.transform.parent = m_topGameObject.transform;
            Camera tCamera = tCameraChild.AddComponent<Camera>();
            tCamera.orthographic = true;
            tCamera.transform.position = new Vector3(0, 0, -10);

            return tCamera;
        }
        
        protected virtual Camera CreateBackgroundCamera(Camera mainCamera, Color backgroundColor)
        {
            if (m_topGameObject == null)
            {
                return null;
            }

            // 背景用のCameraを作成します
            GameObject tBgCameraChild = new GameObject("BackgroundCamera");
            tBgCameraChild.transform.parent = m_topGameObject.transform;

            Camera tBgCamera = tBgCameraChild.AddComponent<Camera>();
            tBgCamera.orthographic = true;
            tBgCamera.transform.position = new Vector3(0, 0, -10);

            tBgCamera.backgroundColor = backgroundColor;

            tBgCamera.rect = new Rect(0, 0, 1, 1);
            tBgCamera.depth = 0;

            // mainCamera must not be null. Depth 0 renders first and fills the screen with
            // backgroundColor, then the main camera at depth 1 draws without clearing, so its
            // output lands on top of that color.
            mainCamera.depth = 1;
            tBgCamera.clearFlags = CameraClearFlags.Color;
            mainCamera.clearFlags = CameraClearFlags.Nothing;

            // レイヤーは、DefaultLayer は 0 なので、5 を指定しています
            tBgCamera.cullingMask = 1 << 5;

            return tBgCamera;
        }
    }
}
