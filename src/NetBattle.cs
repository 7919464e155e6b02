/*
 * The PVP match record kept in Net_ST.PVP_INFO: the chosen room, the state of the match, my score
 * and the enemy's id, score, nick and extra info. Init ends a match but keeps the chosen room.
 */
public enum PVP_RESULT
{
	win,
	lost,
	draw,
	cancel,
}

public class NetBattle
{
	public enum PVP_STATE
	{
		OFF,
		JOIN_ROOM,
		BATTLE,
	}

	public PVP_STATE STATE = PVP_STATE.OFF;
	public string m_ROOM_id = string.Empty;
	public string m_ME_score = string.Empty;
	public string m_ENEMY_id = string.Empty;
	public string m_ENEMY_score = string.Empty;
	public string m_ENEMY_nick = string.Empty;
	public string m_ENEMY_moreinfo = string.Empty;

	public void Init()
	{
		STATE = PVP_STATE.OFF;
		m_ME_score = string.Empty;
		m_ENEMY_id = string.Empty;
		m_ENEMY_score = string.Empty;
		m_ENEMY_nick = string.Empty;
		m_ENEMY_moreinfo = string.Empty;
	}
}
