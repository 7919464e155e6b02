/*
 * Marks content that is not an NGUI widget (particles, sprite animations, ...) with a place in
 * NGUI's depth order.
 */
using UnityEngine;

public class AF_NGUI : MonoBehaviour
{
	public int depth;
}
