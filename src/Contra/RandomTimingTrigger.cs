/*
 * Rolls a random chance every m_judgeInterval seconds. Once a roll succeeds, CheckStart reports
 * ready from then on.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Contra {
/*
##
## ランダムでトリガーします 
##
*/
public class RandomTimingTrigger : UnitEventAttribute
{
	// 内部変数

	private float m_time = 0.0f;
	private bool m_isTrigged = false;
	
	
	// インスペクター設定
	
	public int m_numerator = 1;
	public int m_denominator = 10;
	public float m_judgeInterval = 0.5f;
	
	protected override void Update()
    {
		base.Update();
		if (m_isTrigged) return;
		
		m_time += Time.deltaTime;
		if (m_time >= m_judgeInterval) {
			m_time = 0;
			// Random.Range with ints excludes the maximum, so the chance is m_numerator out of
			// m_denominator, which is 1 in 10 by default.
			m_isTrigged = Random.Range(0,m_denominator) < m_numerator;
		}
	}
		
    public override bool CheckStart()
    {
		return m_isTrigged;
    }
}
} // namespace Contra
