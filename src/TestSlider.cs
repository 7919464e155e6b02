/*
 * 감응도 슬라이더: 자식 UISlider의 0~1을 m_min~m_max(100~200)로 바꿔 준다.
 */
using UnityEngine;

namespace Ex
{
	public class TestSlider : MonoBehaviour
	{
		public UISlider m_slider;
		public float m_min = 100f;
		public float m_max = 200f;

		public float GetValue()
		{
			return m_min + (m_max - m_min) * m_slider.value;
		}
	}
}
