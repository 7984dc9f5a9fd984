using UnityEngine;
using System.Collections.Generic;

namespace LORBERIA
{
    /// <summary>
    /// 入力情報を管理するクラスです.
    /// </summary>
    public class InputManager : SystemBase
    {
        /// <summary>
        /// 押下したボタン情報
        /// </summary>
        private class InputInfo
        {
            /// <summary>
            /// The button whose collider is hit-tested each frame; the same object reference is
            /// what AddButton, RemoveButton and GetButtonId compare against.
            /// </summary>
            public GameObject tButtonObject;
            /// <summary>
            /// Per-frame press history: index 0 is this frame and index 1 is the previous frame.
            /// PushInputInfo shifts it, so the list must keep at least two entries.
            /// </summary>
            public List<bool> lstInputLog = new List<bool>();

            public InputInfo(GameObject tButtonObj)
            {
                tButtonObject = tButtonObj;

                // Both slots start as "not pressed", so a newly added button cannot report a click
                // or a release on its first frame.
                lstInputLog.Add(false);
                lstInputLog.Add(false);
            }
        }

        private Camera m_tCamera;                           // カメラ情報

        private readonly Vector2 ERROR_VECTOR2 = new Vector2(-1000, -1000);     // 存在し得ない座標

        // スライド入力 ( 押下中のままほかのボタンに指を移動する場合をサポートするか )
        private bool m_bSlideOn;

        // タッチの座標
        private Vector2 m_vecNowPosition;

        // クリックの状態を管理するもの
        private bool m_bIsClickHit;


        // 入力情報
        private List<InputInfo> m_lstInputInfo;

        /// <summary>
        /// 初期化を行います.
        /// </summary>
        /// <param name='tCamera'>
        /// トップの画面に表示されるカメラ
        /// </param>
        /// <returns>
        /// 初期化に成功した場合は、<c>true</c> を返します。
        /// 既に初期化済みの場合は、初期化は失敗し、<c>false</c> を返します。<br />
        /// また、カメラがインスペクターでセットされていない場合も初期化に失敗し、<c>false</c> を返します。<br />
        /// Returns <c>true</c>, if initialize success.<br />
        /// Returns <c>false</c>, if already initialized or camera is null.<br />
        /// </returns>
		public bool Initialize(Camera tCamera)
		{
            // A second Initialize is refused while a list exists. Call Terminate first to switch
            // cameras.
            if (m_lstInputInfo != null || tCamera == null)
            {
                // 不正な呼び出し
                // WRONG CALL
                return false;
            }

            // Every hit test and viewport conversion uses this camera, so it must be the camera
            // the buttons are drawn with.
            m_tCamera = tCamera;
			m_lstInputInfo = new List<InputInfo> ();

			return true;
		}

        /// <summary>
        /// 終了処理を行います.
        /// </summary>
        /// <returns>
        /// 初期化済の場合のみ、処理を行い、<c>true</c> を返します。<br />
        /// 初期化済でなければ、何の処理も行わず、終了し、<c>false</c> を返します。<br />
		/// Returns <c>true</c>, if initialized.<br />
        /// Returns <c>false</c>, if not initialize.<br />
        /// </returns>
		public bool Terminate()
		{
            if (m_lstInputInfo == null)
            {
                // 不正な呼び出し
                // WRONG CALL
                return false;
            }

            // Terminate drops the button list as well, so after a new Initialize every button must
            // be added again.
            m_tCamera = null;
			m_lstInputInfo = null;

            // 正常な処理
            return true;
		}

        /// <summary>
        /// 更新処理
        /// </summary>
        public void UpdateSystem()
		{
            // 初期化がされていない場合、更新処理を行わない
            if (m_lstInputInfo == null)
            {
                // Before Initialize and after Terminate nothing is recorded, so IsPushed,
                // IsClicked and IsReleased all return false.
                return;
            }

            // クリック中ではない場合、クリック判定を初期化しておく
            if (IsInputReleased() == true)
            {
                // This reset runs before the loop, so on the release frame no button can be held
                // by m_bIsClickHit.
                m_bIsClickHit = false;
            }
            
            // 要素数を取得しておく
            int nSize = m_lstInputInfo.Count;

            // 座標位置を受け取る
            m_vecNowPosition = GetInputPosition ();
            // Every registered button gets one history entry per frame, even with no input.
            // Without that entry the press-to-release edge would never appear in the log.
            for (int i = 0; i < nSize; ++i)
            {
                // 座標が正常か確認する
                if (m_vecNowPosition.x < 0)
                {
                    // エラーのため、情報をInputInfoに記録して次の処理へ
                    PushInputInfo(false, i);
                    // A press outside the viewport or no input at all still pushes false, which is
                    // what lets IsReleased fire.
                    continue;
                }

                // 入力情報が正常か記録するフラグ
                bool bFlag = false;

                // このオブジェクト情報を受け取る
                GameObject tObj = m_lstInputInfo[i].tButtonObject;

                // If an object has both a 3D Collider and a Collider2D, only the 3D collider is
                // tested.
                if (tObj.GetComponent<Collider>() == null)
                {
                    // 2Dで押下判定を取っていた場合

                    // コライダー2Dを取得する
                    Collider2D tCol2D = tObj.GetComponent<Collider2D>();

                    // コライダーがnull以外の場合、判定を行う
                    if (tCol2D != null)
                    {
                        // カメラの座標からスクリーン座標に変換する
                        Vector3 vecCameraScreenVector = m_tCamera.ViewportToScreenPoint(m_vecNowPosition);

                        // The z value is the camera's distance to the z = 0 plane. For a camera at
                        // z = -10 it is 10, so the point lands on z = 0, where the 2D buttons are
                        // expected.
                        Vector3 vecCameraWorldVector = m_tCamera.ScreenToWorldPoint(new Vector3(vecCameraScreenVector.x, vecCameraScreenVector.y, -m_tCamera.transform.position.z));

                        // 2Dのレイを飛ばす
                        RaycastHit2D hitObj2D = Physics2D.Raycast(vecCameraWorldVector, Vector2.zero);

                        // オブジェクトがヒットした場合
                        if (hitObj2D == true)
                        {
                            // ヒットしたオブジェクトがボタンオブジェクトと同じだった場合
                            if (hitObj2D.collider == tCol2D)
                            {
                                // 押下を確認する
                                bFlag = true;
                            }
                        }
                    }
                }
                else
                {
                    // 3Dで押下判定を取っていた場合
                    Collider tCol3D = tObj.GetComponent<Collider>();

                    // The ray is cast only against this button's own collider, up to 1000 units,
                    // so other colliders in front of it do not block it. The 2D path differs: it
                    // compares only the first hit.
                    Ray tRay3D = m_tCamera.ViewportPointToRay(new Vector3(m_vecNowPosition.x, m_vecNowPosition.y, 0.0f));
                    RaycastHit tHitInfo = new RaycastHit();

                    // ray を飛ばして、ヒットしたか確認する
                    if (tCol3D.Raycast(tRay3D, out tHitInfo, 1000))
                    {
                        // 押下を確認する
                        bFlag = true;
                    }
                }

                // 押下情報が記録されているか確認するフラグ
                bool bCheck = false;

                // 押下されているか
                if (bFlag == true)
                {
                    // 不具合対策
                    if (m_bSlideOn == true)
                    {
                        // スライド入力が有効の場合

                        // 入力をそれっぽく見せるための処理
                        bCheck = true;
                    }
                    else
                    {
                        // スライド入力が無効の場合

                        // クリック判定を行う
                        if (IsInputClicked() == true)
                        {
                            // クリックが押されたので、クリックされた状態を記録しておく
                            m_bIsClickHit = true;
                        }

                        // m_bIsClickHit is shared by all buttons and stays set until release. A
                        // press that began over any registered button keeps counting while the
                        // finger moves. A press that began elsewhere never counts.
                        if (m_bIsClickHit == true)
                        {
                            // クリックされた状態が記録されているので、押下しているように見せる

                            // 入力をそれっぽく見せるための処理
                            bCheck = true;
                        }
                    }
                }

                // 押下情報を update する
                PushInputInfo(bCheck, i);
            }
		}

        /// <summary>
        /// ボタンを追加します.
        /// </summary>
        /// <param name='tObj'>
        /// 追加するボタンオブジェクト
        /// </param>
        /// <returns>
        /// ボタンの追加に成功した場合は、<c>true</c> を返します。
        /// オブジェクトが既に追加済みの場合は、追加に失敗し、<c>false</c> を返します。<br />
        /// Returns <c>true</c>, if add button succeed.<br />
        /// Returns <c>false</c>, if not initialize.<br />
        /// </returns>
		public bool AddButton(GameObject tObj)
		{
			// 引数のオブジェクトが正常かを確認する
			if(tObj == null || (tObj.GetComponent<Collider> () == null && tObj.GetComponent<Collider2D>() == null))
			{
				// 不正な呼び出し
				// WRONG CALL
				return false;
			}

			// オブジェクトの追加処理を行っているか確認する
			if(m_lstInputInfo == null)
			{
				// 不正な呼び出し
				// WRONG CALL
				return false;
			}

			// 入力情報がすでに追加されていないか確認する
			if(GetInputInfo(tObj) != null)
			{
				// Duplicates are refused, so each object holds exactly one ID.
				return false;
			}

			// リストに追加する
			m_lstInputInfo.Add(new InputInfo(tObj));

            // 正常な処理
            return true;
		}

        /// <summary>
        /// 引数にて、指定されたボタンを削除します.
        /// </summary>
        /// <param name='tObj'>
        /// ボタンオブジェクト
        /// </param>
        /// <returns>
        /// ボタンの削除に成功した場合は、<c>true</c> を返します。
        /// 削除に失敗した場合は、<c>false</c> を返します。<br />
        /// Returns <c>true</c>, if remove button succeed.<br />
        /// Returns <c>false</c>, if remove button failed.<br />
        /// </returns>
		public bool RemoveButton(GameObject tObj)
		{
			// 引数のオブジェクトが正常かを確認する
			if(tObj == null)
			{
				// 不正な呼び出し
				// WRONG CALL
				return false;
			}

			// オブジェクトの追加処理を行っているか確認する
			if(m_lstInputInfo == null)
			{
				// 不正な呼び出し
				// WRONG CALL
				return false;
			}

			// The index of every button after the removed one drops by one, so IDs cached from
			// GetButtonId become stale.
			InputInfo tInfo = GetInputInfo(tObj);
			if(tInfo == null)
			{
				return false;
			}

			// Removing a button from the list also discards its press history.
			return m_lstInputInfo.Remove(tInfo);
		}

        /// <summary>
        /// アタッチされているすべてのボタンを削除します.
        /// </summary>
        /// <returns>
        /// 初期化されている場合は、<c>true</c> を返します。<br />
        /// 初期化されていない場合は、<c>false</c> を返します。<br />
        /// Returns <c>true</c>, if initialized.<br />
        /// Returns <c>false</c>, if not initialize.<br />
        /// </returns>
		public bool ClearButton()
		{
			// オブジェクトの追加処理を行っているか確認する
			if(m_lstInputInfo == null)
			{
				// 不正な呼び出し
				// WRONG CALL
				return false;
			}

			// リストの情報をクリアする
			m_lstInputInfo.Clear();

            // 正常な処理
            return true;
		}

        /// <summary>
        /// スライド入力を管理するフラグを設定します.
        /// </summary>
        /// <param name="bFlag">スライド入力を管理するフラグ</param>
        public void SetSlideOn(bool bFlag)
        {
            // The change takes effect on the next UpdateSystem, inside the press decision for each
            // button.
            m_bSlideOn = bFlag;
        }

        /// <summary>
        /// スライド入力を管理するフラグを取得します.
        /// </summary>
        /// <returns>スライド入力を管理するフラグ</returns>
        public bool GetSlideOn()
        {
            return m_bSlideOn;
        }

        /// <summary>
        /// 現在のタッチ座標のビューポート座標を Vector2(x, y) を返します.<br />
        /// </summary>
        /// <returns>現在のクリック、もしくは押下座標のビューポート座標を返す</returns>
        public Vector2 GetTouchPosition()
        {
            // Holds the last value from GetInputPosition. With no press it is (-1000, -1000)
            // rather than a viewport position.
            return m_vecNowPosition;
        }

        /// <summary>
        /// 引数として渡されたゲームオブジェクトが保存している
        /// ID を返します.
        /// </summary>
        /// <returns>-1 以下を返した場合は、正常に ID が取得できなかった</returns>
        /// <param name="tButton">取得するゲームオブジェクト</param>
        public int GetButtonId(GameObject tButton)
        {
            if(m_lstInputInfo == null || tButton == null)
            {
                // 不正な呼び出し
                return -1;
            }

            // The counter starts at -1 and is incremented before the comparison, so the first
            // button gets ID 0. That is the list index IsPushed expects.
            int nId = -1;

            foreach (InputInfo info in m_lstInputInfo)
            {
                ++nId;

                if (info.tButtonObject == tButton)
                {
                    return nId;
                }
            }

            // Also the result when the button was never added or has been removed.
            return -1;
        }

		/// <summary>
		/// ボタンの押下状態を取得します.
		/// </summary>
		/// <returns>
		/// ボタンが押下されていれば、<c>true</c> を返しています.<br />
        /// ボタンが押下されていなければ、<c>false</c> を返しています.<br />
        /// Return <c>true</c>, if button pressed.<br />
        /// Return <c>false</c>, if button is not pressed.<br />
		/// </returns>
		/// <param name='nId'>
		/// ボタンのID
		/// </param>
        public bool IsPushed(int nId)
        {
            // 引数チェック
            if (m_lstInputInfo == null || nId < 0 || m_lstInputInfo.Count <= nId)
            {
                // Out-of-range IDs, including -1 from GetButtonId, read as "not pressed" instead
                // of throwing.
                return false;
            }

            // 押下判定を返す
            return m_lstInputInfo[nId].lstInputLog[0];
        }

        /// <summary>
        /// ボタンの Click 状態を取得します.
        /// </summary>
        /// <returns> ボタンされていれば、<c>true</c> を返します.<br />
        /// ボタンされていなければ、<c>false</c> を返します.<br />
        /// Return <c>true</c>, if button clicked.<br />
        /// Return <c>false</c>, if button is not clicked.<br />
        /// </returns>
        /// <param name='nId'>
        /// ボタンのID
        /// </param>
        public bool IsClicked(int nId)
        {
            // 引数チェック
            if (m_lstInputInfo == null || nId < 0 || m_lstInputInfo.Count <= nId)
            {
                // Bounds are checked before the list is indexed, so a stale or -1 ID reads as
                // false.
                return false;
            }

            // 過去のログを見て、Clickされたか判定し、結果を返す
            return m_lstInputInfo[nId].lstInputLog[0] && !m_lstInputInfo[nId].lstInputLog[1];
        }

        /// <summary>
        /// ボタンが押され、離したか 一回のタップの状態を取得する.
        /// </summary>
        /// <returns>
        /// ボタンのタップが完了したら、<c>true</c> を返します.<br />
        /// ボタンのタップが完了していないのならば、<c>false</c> を返します.<br />
        /// Return <c>true</c>, if button touched release.<br />
        /// Return <c>false</c>, if button touched not release.<br />
        /// </returns>
        /// <param name='nId'>
        /// ボタンのID
        /// </param>
        public bool IsReleased(int nId)
        {
            // リリース判定用のフラグ
            bool bFlag = true;

            // 引数チェック
            if (m_lstInputInfo == null || nId < 0 || m_lstInputInfo.Count <= nId)
            {
                // Bounds are checked before indexing, so a stale or -1 ID reads as false.
                return false;
            }

            // 過去のログを見て、Releasedされたか判定し、結果を返す
            return !m_lstInputInfo[nId].lstInputLog[0] && m_lstInputInfo[nId].lstInputLog[1] == bFlag;
        }

        /// <summary>
        /// 画面への入力座標を受け取ります.
        /// </summary>
        /// <returns>
        /// 画面への入力座標を返しています.<br />
        /// エラーの場合は ERROR_VECTOR2 を返します。<br />
        /// </returns>
        private Vector3 GetInputPosition()
        {
            // In the editor the mouse path is always taken, even when the build target is mobile.
            if (IsPlatformPC() == true)
            {
                // Mouse Down でなかった場合のエラー座標
                if(Input.GetMouseButton(0) == false)
                {
                    // x = -1000 fails the x < 0 test in UpdateSystem, so every button records "not
                    // pressed" for this frame.
                    return ERROR_VECTOR2;
                }

                // Viewport coordinates run from 0 to 1 across this camera's rect, so any real
                // point inside it has x >= 0.
                Vector3 vecScreen = m_tCamera.ScreenToViewportPoint(Input.mousePosition);
                return new Vector2(vecScreen.x, vecScreen.y);
            }
            else
            {
                // タッチではない場合のエラー座標
                if (Input.touchCount <= 0 || IsInputPressed() == false)
                {
                    // Only the first touch is read. A second finger is ignored.
                    return ERROR_VECTOR2;
                }

                Vector3 vecScreen = m_tCamera.ScreenToViewportPoint(Input.GetTouch(0).position);
                return new Vector2(vecScreen.x, vecScreen.y);
            }
        }

        /// <summary>
        /// ボタンが押下された情報を格納する処理
        /// 情報としては、ボタンの1フレーム前の情報のリストにて持ち合わせている
        /// </summary>
        /// <param name='bInputFlag'>
        /// ボタンが押下されているか / されていないか
        /// </param>
        /// <param name='unButtonIndex'>
        /// 基となるボタンのリストの Index
        /// </param>
        private void PushInputInfo(bool bInputFlag, int unButtonIndex)
        {
            // 押下情報のリストを受け取る
            List<bool> lstKeyFlags = m_lstInputInfo[unButtonIndex].lstInputLog;

            // 正常に受け取れているか?
            if (lstKeyFlags == null)
            {
                return;
            }

            // Shifts the history one slot toward older entries before the new value is written at
            // index 0. With two entries it runs once and copies [0] into [1].
            for (int i = 1; i < lstKeyFlags.Count; i++)
            {
                // (現在の情報の数 - (現在のインデックス + 1))
                int nIndex = lstKeyFlags.Count - (i + 1);
                lstKeyFlags[nIndex + 1] = lstKeyFlags[nIndex];
            }

            // Written last, so the previous frame's value has already been moved into [1].
            lstKeyFlags[0] = bInputFlag;
        }

		/// <summary>
		/// These players and the editor read the mouse. Every other platform reads touch 0.
		/// </summary>
		private bool IsPlatformPC()
		{
			// PC での起動の場合、Mouse で入力を行う
			if(Application.platform == RuntimePlatform.OSXPlayer ||
				Application.platform == RuntimePlatform.OSXWebPlayer ||
				Application.platform == RuntimePlatform.WindowsPlayer||
				Application.platform == RuntimePlatform.WindowsWebPlayer ||
				Application.isEditor == true) 
			{
				return true;
			}

			return false;
		}

        /// <summary>
        /// Held state: mouse button 0 down, or touch 0 in Began, Moved or Stationary phase.
        /// </summary>
        private bool IsInputPressed()
        {
            if (IsPlatformPC() == true)
            {
                return Input.GetMouseButton(0);
            }
            if (Input.touchCount == 0)
            {
                return false;
            }

            return Input.GetTouch(0).phase == TouchPhase.Began ||
                Input.GetTouch(0).phase == TouchPhase.Moved ||
                Input.GetTouch(0).phase == TouchPhase.Stationary;
        }

        /// <summary>
        /// True only on the frame the press starts.
        /// </summary>
        private bool IsInputClicked()
        {
            if (IsPlatformPC() == true)
            {
                return Input.GetMouseButtonDown(0);
            }
            if (Input.touchCount == 0)
            {
                return false;
            }
            return Input.GetTouch(0).phase == TouchPhase.Began;
        }
        
        /// <summary>
        /// True only on the frame the press ends. A canceled touch also counts as ended.
        /// </summary>
        private bool IsInputReleased()
        {
            if (IsPlatformPC() == true)
            {
                return Input.GetMouseButtonUp(0);
            }
            if (Input.touchCount == 0)
            {
                return false;
            }

            return Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled;
        }

		/// <summary>
		/// ボタンのInformationを取得する
		/// </summary>
		/// <returns>
		/// ヒットしていれば、ヒットしたオブジェクトのInformationを返す
		/// ヒットしていなければ、NULLを返す
		/// </returns>
		/// <param name='tObj'>
		/// GameObject型のオブジェクト
		/// </param>
		private InputInfo GetInputInfo(GameObject tObj)
		{
			// The comparison is by reference, so an object that was destroyed and recreated counts
			// as a different button.
			foreach (InputInfo tInfo in m_lstInputInfo)
			{
				if(tInfo.tButtonObject == tObj)
				{
					return tInfo;
				}
			}

			return null;
		}
    }
}
