using UnityEngine;

namespace LORBERIA
{
/// <summary>
/// シーケンスクラス
/// </summary>
public class Sequence : SystemBase
{
  // コンストラクタ
  protected Sequence() : this(null)
  {
  }
  /// <summary>
  /// The parameter is kept as object. Callers cast what GetParam returns.
  /// </summary>
  protected Sequence(object tParam)
  {
    m_tParam = tParam;
  }
	
	// 引数取得
	protected object GetParam()
	{
		// Returns the value given to the constructor unchanged, or null from the parameterless
		// one.
		return m_tParam;
	}


  /// <summary>
  /// 初期化
  /// </summary>
  /// <param name="tPreSeq">前シーケンス</param>
	public virtual void OnInitialize(Sequence tPreSeq){}

  /// <summary>
  /// システム更新
  /// </summary>
	public virtual void OnUpdateSystem(){}

  /// <summary>
  /// 更新
  /// </summary>
	public virtual void OnUpdate(){}
	
  /// <summary>
  /// 並行更新
  /// </summary>
	public virtual void OnParallelUpdate(){}
	
  /// <summary>
  /// 固定更新
  /// </summary>
	public virtual void OnFixedUpdate(){}

  /// <summary>
  /// GUI描画
  /// </summary>
	public virtual void OnGUI(){}

  /// <summary>
  /// 並行GUI描画
  /// </summary>
	public virtual void OnParallelOnGUI(){}

  /// <summary>
  /// 終了
  /// </summary>
	public virtual void OnTerminate(){}

  //---------------------
  // 子シーケンス
  //---------------------
  
  /// <summary>
  /// 子シーケンスコール
  /// </summary>
  /// <param name="tChildSeq">子シーケンス</param>
	public virtual void OnSleep(Sequence tChildSeq){}
	
  /// <summary>
  /// 子シーケンスリターン
  /// </summary>
  /// <param name="tChildSeq">子シーケンス</param>
	public virtual void OnReturn(Sequence tChildSeq){}

  /// <summary>
  /// メッセージ
  /// </summary>
  /// <param name="tMes">メッセージ</param>
	public virtual void OnMessage(object tMes){}
	
	// 上位パラメーター参照
	private object m_tParam;
}
}
