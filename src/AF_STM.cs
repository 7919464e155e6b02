/*
 * 프레임워크의 리소스 관리자. 씬이 끝날 때 읽어 둔 테이블을 놓아 준다 (다음에 쓸 때 다시 읽는다).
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
