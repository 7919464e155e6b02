/*
 * NGUI 위젯이 아닌 내용물(파티클, 스프라이트 애니 등)을 NGUI 깊이 순서에 넣는 표시.
 */
using UnityEngine;

public class AF_NGUI : MonoBehaviour
{
	public int depth;
}
