/*
 * Message types of the game server's protocol. A line is "seq|TYPE|tokens..."; a reply carries its
 * request's type, or one of the SERVER_MSG_ error types when the server refuses it. Pushes (seq 0)
 * are SERVER_ALERT and the PVP messages.
 */
public enum MSG_TYPE
{
	NONE,

	// 오류 (서버의 거절, 또는 연결 없음)
	SERVER_MSG_NOT_FOUND_ID,
	SERVER_MSG_LOG_OUT_FIRST,
	SERVER_MSG_ALREADY_USE_VAL,
	SERVER_MSG_NEED_LOGIN,
	SERVER_MSG_NOT_ENOUGH_VAL,
	SERVER_MSG_WRONG_REQUEST,
	SERVER_MSG_OFFLINE,

	// 서버 알림
	SERVER_ALERT,

	// 계정
	QUICK_JOIN,
	QUICK_LOGIN,
	SOCIAL_LOGIN,
	SOCIAL_LINK,
	LOG_OUT,
	KILL_ME,

	// 플레이어 데이터
	VALUE_GET,
	VALUE_SET,
	VALUE_ADD,
	PUBLIC_VALUE,
	OFF_LOAD,
	OFF_SAVE,
	LOG_ADD,
	MAIL_ADMIN,
	OFFERWALL_VER,
	OFFERWALL_LIST,

	// 메일, 쿠폰
	MAIL_LIST,
	MAIL_GET,
	MAIL_READ,
	MAIL_DEL,
	COUPON,

	// 인벤, 상점
	INVEN_MONEY,
	INVEN_DB,
	INVEN_NOW,
	INVEN_SELL,
	INVEN_BUY,
	PAKAGE_DB,
	PAKAGE_BUY,

	// 뽑기
	GACHA_MSG,
	GACHA,

	// 랭킹
	RANK_INFO,
	RANK_MY,

	// PVP
	PVP_ROOMS,
	PVP_IN,
	PVP_OUT,
	PVP_MSG,
	PVP_END,
}
