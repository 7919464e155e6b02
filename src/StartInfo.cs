/*
 * Start-of-run tuning values with fixed defaults; dragSensitivity has no default and starts at
 * zero.
 */
using UnityEngine;


public class StartInfo
{
	public float dragSensitivity;
	public float baseSpeed = 350f;
	public float speedRatio = 6f;
	public float maxSpeed = 700f;
	public float shipOffset = -300f;
	public int mineralUpgrade = 1;
}
