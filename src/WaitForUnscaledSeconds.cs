/*
 * Waits in real time (Time.unscaledTime), whatever Time.timeScale is.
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
