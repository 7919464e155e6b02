using UnityEngine;


public class DrillDefine
{
	/** 웨이브 데이터 Pref Key */
	public static string WAVE_KEY_STRING = "WavePrefKey";
	/** 공간 데이터 Pref Key */
	public static string SPACE_KEY_STRING = "SpacePrefKey";
	/** 캐릭터 데이터 Pref Key */
	public static string CHARACTER_KEY_STRING = "CharacterPrefKey";
	/** 기타 데이터 Pref Key */
	public static string ETC_KEY_STRING = "ETCPrefKey";
	/** 엑스트라웨이브 데이터 Pref Key */
	public static string B_WAVE_KEY_STRING = "BWavePrefKey";
	/** 최고기록 저장 Pref Key  */
	public static string BEST_SCORE_KEY = "Key_BEST_SCoRe";

	/** 누적 드래그 감응도 Pref Key */
	public static string DRAG_SENSITIVITY_KEY = "DRAG_SENSITIVITY_KEY";

	public static string CHARACTER_INDEX = "CHARACTER_SELECTED_INDEX";

	public static string VIBRATION_KEY = "VIBRATION_KEY";
}
