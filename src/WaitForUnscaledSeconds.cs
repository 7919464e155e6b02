/*
 * Time.timeScale과 상관없이 실제 시간(Time.unscaledTime)으로 기다린다.
 */
using UnityEngine;

public class WaitForUnscaledSeconds : CustomYieldInstruction
{
	private float m_endTime;

	public WaitForUnscaledSeconds(float _seconds)
	{
		m_endTime = Time.unscaledTime + _seconds;
	}

	public override bool keepWaiting
	{
		get { return Time.unscaledTime < m_endTime; }
	}
}
