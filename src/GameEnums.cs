/*
 * Enums shared by several scripts.
 */

// 한 번만 보여줄 창의 상태
public enum VIEW_STATE
{
	NONE,
	SHOWING,
	OPENED,
}

// 언어 테이블(Resources/Table/lang)의 열. 이름의 소문자가 Net_ST.I.m_LANG 값이다.
public enum TABLE_LANG_X
{
	KO,
	EN,
}

public enum BLOCK_COLOR
{
	RANGE_1,
}

public enum ITEM_TYPE
{
	NONE,
}
