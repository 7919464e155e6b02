/*
 * The framework's resource manager. When a scene ends it releases the tables read so far; they are
 * read again on their next use.
 */
public class AF_STM
{
	private static AF_STM instance;

	public static AF_STM I
	{
		get
		{
			if (instance == null) instance = new AF_STM();
			return instance;
		}
	}

	public void Resource_Clear()
	{
		STM.I.Table_Clear();
	}
}
