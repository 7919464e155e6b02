/*
 * Sprite animation. The animations are in the table below (id, name, group, frame count) and are
 * started by id, by name or by ANI_NAME. Each frame sets the UISprite on the same object to
 * "name_frame" and tints it with m_Color. A non-looping animation stops on its last frame and sets
 * m_isPause, which is also set while nothing plays. m_startID, when set, starts in Awake.
 * Get_AniNAMEs gives the names in group m_aniGroup (the tutorial pages, ...).
 */
using System.Collections.Generic;
using UnityEngine;

public class AF_SPRITE_ANI : MonoBehaviour
{
	// 값이 곧 애니 번호 (PVE_ATTANDANCE_IN + n 은 n번째 감정 애니)
	public enum ANI_NAME
	{
		TOUCH_IN = 40003,
		PVE_ATTANDANCE_IN = 40010,
		PVE_EMOTION_1,
		PVE_EMOTION_2,
		PVE_EMOTION_3,
	}

	class AniData
	{
		public int m_id;
		public string m_name;
		public string m_group;
		public int m_frames;

		public AniData(int _id, string _name, string _group, int _frames)
		{
			m_id = _id; m_name = _name; m_group = _group; m_frames = _frames;
		}
	}

	static readonly AniData[] s_table =
	{
		new AniData(40001, "eyecatch_out", "eyecatch", 8),
		new AniData(40002, "eyecatch_in", "eyecatch", 8),
		new AniData(40003, "TOUCH_IN", "check", 6),
		new AniData(40007, "gacha_ani_loop", "gacha", 4),
		new AniData(40008, "gacha_ani_open", "gacha", 10),
		new AniData(40009, "reward_box", "reward_box", 4),
		new AniData(40010, "PVE_ATTANDANCE_IN", "emotion", 6),
		new AniData(40011, "PVE_EMOTION_1", "emotion", 6),
		new AniData(40012, "PVE_EMOTION_2", "emotion", 6),
		new AniData(40013, "PVE_EMOTION_3", "emotion", 6),
		new AniData(40101, "tutorial_1", "tutorial", 1),
		new AniData(40102, "tutorial_2", "tutorial", 1),
		new AniData(40103, "tutorial_3", "tutorial", 1),
		new AniData(40104, "tutorial_4", "tutorial", 1),
	};

	const float FRAME_TIME = 1f / 15f;

	public int m_startID;
	public string m_aniGroup;
	public bool m_isLoop;
	public bool m_isPause = true;
	public Color m_Color = new Color(1f, 1f, 1f, 1f);

	private AniData m_ani;
	private int m_frame;
	private float m_time;

	void Awake()
	{
		if (m_startID != 0 && m_ani == null) SetAnimation(m_startID);
	}

	void Update()
	{
		if (m_ani != null && !m_isPause)
		{
			m_time += Time.unscaledDeltaTime;
			while (m_time >= FRAME_TIME && !m_isPause)
			{
				m_time -= FRAME_TIME;
				if (++m_frame < m_ani.m_frames) continue;
				if (m_isLoop) m_frame = 0;
				else { m_frame = m_ani.m_frames - 1; m_isPause = true; }
			}
		}
		ShowFrame();
	}

	void ShowFrame()
	{
		UISprite _sprite = GetComponent<UISprite>();
		if (_sprite == null) return;
		_sprite.color = m_Color;
		if (m_ani != null) _sprite.spriteName = m_ani.m_name + "_" + m_frame;
	}

	void Play(AniData _ani)
	{
		if (_ani == null) Debug.LogError("AF_SPRITE_ANI: 없는 애니");
		m_ani = _ani;
		m_frame = 0;
		m_time = 0f;
		m_isPause = _ani == null;
		ShowFrame();
	}

	public void SetAnimation(int _id)
	{
		Play(System.Array.Find(s_table, a => a.m_id == _id));
	}

	public void SetAnimation(string _name)
	{
		Play(System.Array.Find(s_table, a => a.m_name == _name));
	}

	public void SetAnimation(ANI_NAME _name)
	{
		SetAnimation((int)_name);
	}

	public int GetAnimationID()
	{
		return m_ani == null ? 0 : m_ani.m_id;
	}

	public string GetAnimationName()
	{
		return m_ani == null ? string.Empty : m_ani.m_name;
	}

	public List<string> Get_AniNAMEs()
	{
		List<string> _names = new List<string>();
		foreach (AniData _ani in s_table)
		{
			if (_ani.m_group == m_aniGroup) _names.Add(_ani.m_name);
		}
		return _names;
	}
}
