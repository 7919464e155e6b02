/*
 * 컴포넌트 싱글톤. 씬에 놓인 것이 있으면 그것을, 없으면 처음 부를 때 DontDestroyOnLoad 오브젝트로 만든다.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject _go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(_go);
				instance = _go.AddComponent<T>();
			}
			return instance;
		}
	}

	protected void Awake()
	{
		if (instance == null) instance = this as T;
	}
}
