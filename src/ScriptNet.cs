/*
 * A sender for requests whose replies are awaited with Receive_Coroutine; it has no Event work of
 * its own.
 */
public class ScriptNet : MonoBehaviour_Event
{
	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
	}
}
