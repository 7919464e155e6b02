/*
 * Game helper: finds the popup parent, pauses (Time.timeScale is 0 while any PauseObject is held),
 * gives and saves stars (the gems, Net_ST.I.INVEN_GEM), and plays the background music as the
 * option says.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : Singleton<GameManager>
{
	public float missileTimeElapsed;

	private List<PauseObject> m_pauses = new List<PauseObject>();
	private AudioSource m_bgm;
	private bool m_isBGM;

	public Transform PopupParent()
	{
		GameObject _go = GameObject.FindGameObjectWithTag("PopupParent");
		return _go == null ? null : _go.transform;
	}

	public PauseObject Pause()
	{
		PauseObject _pause = new PauseObject();
		m_pauses.Add(_pause);
		Time.timeScale = 0f;
		return _pause;
	}

	public void Unpause(PauseObject _pause)
	{
		_pause.Unpause();
		m_pauses.Remove(_pause);
		if (m_pauses.Count == 0) Time.timeScale = 1f;
	}

	// 별을 더하고, _isSave면 바로 저장한다.
	public void GetStar(int _star, bool _isSave = true)
	{
		Net_ST.I.INVEN_GEM += _star;
		Debug.Log("GetStar: " + _star + " -> " + Net_ST.I.INVEN_GEM);
		if (_isSave) StartCoroutine(Singleton<DataManager>.Instance.SaveGem(true));
	}

	public void PlayBGM()
	{
		if (m_bgm == null) m_bgm = gameObject.AddComponent<AudioSource>();
		m_isBGM = true;
		m_bgm.enabled = STD.I.OPTION_BGM;
		Debug.Log("BGM: " + (m_bgm.enabled ? "on" : "off"));
	}

	void Update()
	{
		if (m_isBGM && m_bgm.enabled != STD.I.OPTION_BGM) PlayBGM();
	}
}
