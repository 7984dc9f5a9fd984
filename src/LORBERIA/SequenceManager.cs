/*
 * Runs sequences as a stack: the pool list holds them from bottom to top, and the last entry is
 * the one currently running. Add pushes a new sequence, sending OnSleep to the one below and
 * OnInitialize to the new one. Change terminates the top and puts another in its place, and the
 * remove methods terminate a sequence and everything above it, then wake the new top with
 * OnReturn. Each frame the top gets its system and normal updates, and every pooled sequence gets
 * its parallel update. Messages go by reference, by index, or to the neighbour one slot below
 * (parent) or above (child).
 */
using System.Collections.Generic;

namespace LORBERIA
{
	// シークエンス管理クラス
	public class SequenceManager : SystemBase
	{
		// 基礎メンバ変数系
		private Sequence		m_tNowSequence;							// 現在実行中のシーケンスへのポインタ
		/// <summary>
		/// Order matters: index 0 is the bottom, and while the list is non-empty its last element
		/// is m_tNowSequence.
		/// </summary>
		private List<Sequence>	m_lstSequencePool = new List<Sequence>();	// シーケンスのプール先
		/// <summary>
		/// When false only the update methods stop; adding, removing and messaging still work.
		/// </summary>
		private bool			m_bEnable = true;						// 実行能力の設定


		//*******************************************************************
		// virtual function
		//*******************************************************************
		// 更新処理
		public void UpdateSystem()
		{
			// The lock is reentrant on the same thread, so sequence callbacks run inside it may
			// call Add, Change or the remove methods without deadlocking.
			lock(this)
			{
				// 実行能力が無いなら、このシステムは何もしません
				if(!m_bEnable)return;

				// 現在連鎖中のシーケンスが無いなら何もしません。
				if(m_tNowSequence==null)return;
				
				// システム系の更新処理
				m_tNowSequence.OnUpdateSystem();
				// A callback may have removed every sequence and left no current one, so each step
				// checks again.
				if(m_tNowSequence==null)return;

				// 通常系の更新処理
				m_tNowSequence.OnUpdate();
				if(m_tNowSequence==null)return;

				// 並列実行系の更新処理
				for(int i =0;i<m_lstSequencePool.Count;i++)
				{
					Sequence seq = m_lstSequencePool[i];
					seq.OnParallelUpdate();
					// A parallel update can change the pool, so the loop finds this sequence again
					// and continues after it, or stops if it was removed. With [A, B, C], if B's
					// update removes B (and with it C), IndexOf gives -1 and the loop ends.
					i = m_lstSequencePool.IndexOf(seq);
					if(i<0)break;
				}
			}
		}


		// リフレッシュ更新処理
		public void UpdateFixedSystem()
		{
			lock(this)
			{
				// 実行能力が無いなら、このシステムは何もしません
				if(!m_bEnable)return;

				// 現在連鎖中のシーケンスが無いなら何もしません。
				if(m_tNowSequence==null)return;
				
				m_tNowSequence.OnFixedUpdate();
			}
		}


		// OnGUI更新処理
		public void UpdateOnGUI()
		{
			// 実行能力が無いなら、このシステムは何もしません
			if(!m_bEnable)return;

			// 現在連鎖中のシーケンスが無いなら何もしません。
			if(m_tNowSequence==null)return;
			
			// 通常系の更新処理
			m_tNowSequence.OnGUI();

			// 並列実行系の更新処理
			for(int i =0;i<m_lstSequencePool.Count;i++)
			{
				Sequence seq = m_lstSequencePool[i];
				seq.OnParallelOnGUI();
				i = m_lstSequencePool.IndexOf(seq);
				if(i<0)break;
			}
		}


		//*******************************************************************
		// public function
		//*******************************************************************
		// シーケンスの追加
		public bool Add(Sequence tSeq)
		{
			lock(this)
			{
				// 既に管理対象に入っていたら追加はできません。
				if(m_lstSequencePool.IndexOf(tSeq)!=-1)return false;
				
				// シーケンスの中身処理
				return AddTask(tSeq);
			}
		}


		// シーケンスの変更
		// 実行中のものを止めて、新しく追加します
		public bool Change(Sequence tSeq)
		{
			lock(this)
			{
				// シーケンスがヌルだったら、変更は出来ません。
				if(tSeq == null)return false;
				
				// シーケンスの中身処理
				return ChangeTask(tSeq);
			}
		}


		// 現在実行中のシーケンスを削除
		public bool Remove()
		{
			lock(this)
			{
				// 実行中のシーケンスが無いなら、削除は出来ません
				if(m_tNowSequence==null)return false;
				
				// シーケンスの中身処理
				return RemoveTask(m_tNowSequence);
			}
		}
		// 指定シーケンスを削除
		public bool RemoveAt(Sequence tSeq)
		{
			lock(this)
			{
				// 指定シーケンスがプール先に無かったら削除出来ない。
				if(m_lstSequencePool.IndexOf(tSeq)==-1)return false;

				// シーケンスの中身処理
				return RemoveTask(tSeq);
			}
		}
		
		
		// 指定シーケンスを削除
		public bool RemoveIndex(int nIndex)
		{
			lock(this)
			{
				// 指定シーケンスがプール先に無かったら削除出来ない。
				if(nIndex<0||m_lstSequencePool.Count<=nIndex)return false;

				// シーケンスの中身処理
				Sequence tSeq = m_lstSequencePool[nIndex];
				return RemoveTask(tSeq);
			}
		}
		
		
		// 全シーケンスを削除
		public bool RemoveAll()
		{
			lock(this)
			{
				// プールに入力されてないなら何もしません。
				if(m_lstSequencePool.Count<=0)return false;

				// シーケンスの中身処理
				Sequence tSeq = m_lstSequencePool[0];
				// Removing from index 0 terminates the whole pool from bottom to top and leaves no
				// current sequence.
				return RemoveTask(tSeq);
			}
		}


		// 指定シーケンスに対してメッセージを送信します。
		// tSeq = メッセージを送信するシーケンスのポインタ
		//		= このポインタが、プール先にないなら、メッセージ送信はしないでfalseを返ります。
		// tMes = メッセージそのもの。
		public bool SendMessage(Sequence tSeq, object tMes)
		{
			lock(this)
			{
				// 指定シーケンスがプール先に無かったら、shareが出来ない。
				if(m_lstSequencePool.IndexOf(tSeq)==-1)return false;
				
				// メッセージを送信する
				tSeq.OnMessage(tMes);
				return true;
			}
		}
		
		
		// 指定シーケンスに対してメッセージを送信します。
		// nIndex    = メッセージを送信するシーケンスのインデックス
		//			 = このインデックスが、プール先にないなら、メッセージ送信はしないでfalseを返ります。
		// tMes = メッセージそのもの。
		public bool SendMessageIndex(int nIndex, object tMes)
		{
			lock(this)
			{
				// 指定シーケンスがプール先に無かったら、shareが出来ない。
				if(nIndex<0||m_lstSequencePool.Count<=nIndex)return false;
				
				// メッセージを送信する
				Sequence tSeq = m_lstSequencePool[nIndex];
				tSeq.OnMessage(tMes);
				return true;
			}
		}


		// 自分の親シーケンスにメッセージを送信します
		// 	tMes = メッセージ
		//	= 親シーケンスがもし無かったら、
		//    shareしないで、falseを返します。
		public bool SendMessageParent(Sequence tSeq, object tMes)
		{
			lock(this)
			{
				// もし親が無いなら処理を実行しません。
				int nIndex = m_lstSequencePool.IndexOf(tSeq)-1;
				if(nIndex<0)return false;
				
				// メッセージを送信する
				Sequence tNextSeq = m_lstSequencePool[nIndex];
				tNextSeq.OnMessage(tMes);
				return true;
			}
		}


		// 自分の子シーケンスにメッセージを送信します
		// 	tMes = メッセージ
		//	= 子シーケンスがもし無かったら、
		//    shareしないで、falseを返します。
		public bool SendMessageChild(Sequence tSeq, object tMes)
		{
			lock(this)
			{
				// もし子が無いなら処理を実行しません。
				int nIndex = m_lstSequencePool.IndexOf(tSeq);
				// Fails when the sequence is not pooled or is already on top.
				if(nIndex<0 || m_lstSequencePool.Count<=nIndex+1)return false;
				
				// メッセージを送信する
				Sequence tNextSeq = m_lstSequencePool[nIndex+1];
				tNextSeq.OnMessage(tMes);
				return true;
			}
		}
		

		// システムの実行能力の設定
		public void SetEnable(bool bFlag)
		{
			m_bEnable = bFlag;
		}

		
		// シーケンスのエントリー数を返します
		public int GetSequenceNum()
		{
			return m_lstSequencePool.Count;
		}
		
		
		// 指定のシーケンスが何番目のインデックスに居るか返します
		public int GetSequenceIndex(Sequence tSeq)
		{
			return m_lstSequencePool.IndexOf(tSeq);
		}


		// 実行しているシーケンスを返します
		public Sequence GetNowSequence()
		{
			return m_tNowSequence;
		}


		// シーケンスを得ます
		public Sequence GetSequence(int nIndex)
		{
			if(nIndex<0 || m_lstSequencePool.Count<=nIndex)return null;
			return m_lstSequencePool[nIndex];
		}


		//*******************************************************************
		// private function
		//*******************************************************************
		private bool AddTask(Sequence tSeq)
		{
			// ヌルが渡されたら何もしません
			if(tSeq==null)return false;
			
			// 現在のシーケンスのリストの中に
			// 追加しようとしているシーケンスが既に存在していたら抜けます。
			if(m_lstSequencePool.IndexOf(tSeq)!=-1)return false;
				
			// 現在実行されているシーケンスへ、スリープ命令を出します
			if(m_tNowSequence!=null)m_tNowSequence.OnSleep(tSeq);

			// 新しいシーケンスの命令キューに追加し、
			// それを常に指すようにポインタを変更する。
			m_lstSequencePool.Add(tSeq);
			// OnSleep above was told the incoming sequence; OnInitialize is given the previous
			// top, which is null when the pool was empty.
			Sequence tLastSeq = m_tNowSequence;
			m_tNowSequence = tSeq;
			
			// プロセスへ初期化命令をだす。
			tSeq.OnInitialize(tLastSeq);

			return true;
		}
		

		private bool ChangeTask(Sequence tSeq)
		{
			// ヌルが渡されたら何もしません
			if(tSeq==null)return false;

			// もし現在何も実行してないなら、ただ追加するだけ。
			// add を呼び出して変更する。
			if(m_tNowSequence==null)return Add(tSeq);
				
			// 現在のシーケンスのリストの中に
			// 追加しようとしているシーケンスが既に存在していたら抜けます。
			if(m_lstSequencePool.IndexOf(tSeq)!=-1)return false;
			
			// 現在実行しているシーケンスをいったん終了させて pool から削除し、
			// pool の最後へ送る。
			m_tNowSequence.OnTerminate();
			// The current sequence is the last entry, so the new one takes its place on top. With
			// [A, B] and B running, Change(C) gives [A, C] and calls C.OnInitialize(B).
			m_lstSequencePool.Remove(m_tNowSequence);
			m_lstSequencePool.Add(tSeq);
				
			// ポインターを変更する
			Sequence tLastSeq = m_tNowSequence;
			m_tNowSequence = tSeq;
			
			// プロセスへ初期化命令をだす。
			tSeq.OnInitialize(tLastSeq);

			return true;
		}


		private bool RemoveTask(Sequence tSeq)
		{
			// 指定されたシーケンスがヌルであれば、処理を抜けます。
			if(tSeq==null)return false;
			
			// リストの中を検索して、対象のシーケンスがどこにあるか確認する
			int nIndex = m_lstSequencePool.IndexOf(tSeq);
			if(nIndex==-1)return false;
				
			// リストから指定されたシーケンス以下を削除する
			while(nIndex<m_lstSequencePool.Count)
			{
				// Removal is always at the same index, so the entries above slide down and are
				// terminated in order from the given one up to the top.
				Sequence tDeleteSeq = m_lstSequencePool[nIndex];
				tDeleteSeq.OnTerminate();
				m_lstSequencePool.RemoveAt(nIndex);
			}
				
			// 最後にプール先に入っているシーケンスがあるか探す。
			// 見つからなかったら、nullをいれ込む
			// 見つかったら standby を呼び出す。
			int nLastIndex = m_lstSequencePool.Count-1;
			if(nLastIndex<0)
			{
				m_tNowSequence = null;
			}else
			{
				m_tNowSequence = m_lstSequencePool[nLastIndex];
				// The new top is told which sequence was removed. With [A, B, C], removing B
				// terminates B then C, makes A current and calls A.OnReturn(B).
				m_tNowSequence.OnReturn(tSeq);
			}

			return true;
		}
	}
}
