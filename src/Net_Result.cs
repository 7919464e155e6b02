/*
 * Outcome of Net_ST's account coroutines (QUICK_JOIN, QUICK_LOGIN), handed to their callbacks.
 */
public class Net_Result
{
	public bool IsSuccess;

	public Net_Result(bool _isSuccess)
	{
		IsSuccess = _isSuccess;
	}
}
