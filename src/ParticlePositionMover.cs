/*
 * Moves a point linearly from initialPos to target over animationTime, adds a fixed offset, and is
 * advanced by AddTime calls.
 */
using UnityEngine;

public class ParticlePositionMover
{
	float time = 0;
	public float animationTime = 0;
	public Vector3 initialPos;
	public Vector3 target;
	public Vector3 offset;

	float staySecond = 0.1f;
	
	public void Initialize(Vector3 particlePos, Vector3 target, Vector3 offset, float animationTime)
	{
		this.initialPos = particlePos;
		this.animationTime = animationTime;
		this.target = target;
		this.time = 0;
		this.offset = offset;
	}

	public bool AddTime(float time)
	{
		// AddTime keeps accepting time until the elapsed time passes animationTime plus 0.1 s. For
		// example, with animationTime 1 it returns false once time exceeds 1.1.
		if (this.animationTime + staySecond < this.time)
			return false;
		this.time += time;
		return true;
	}

	public Vector3 Position {
		get {
			// Vector3.Lerp clamps t to 1, so during the extra hold the position stays at target
			// plus offset.
			return Vector3.Lerp (initialPos, target, time / animationTime) + offset;
		}
	}
}
