/*
 * A receiver of server messages: Net_ST hands it the replies to its requests that no
 * Receive_Coroutine waits for, and the pushes it was registered for.
 */
public interface MonoBehaviour_Event
{
	void Event(MSG_TYPE _msg_type, MSG_paser _msg);
}
