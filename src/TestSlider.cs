/*
 * Sensitivity slider: maps the child UISlider's 0..1 to m_min..m_max (100..200).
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
