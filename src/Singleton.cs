/*
 * Component singleton: the one placed in the scene if there is one, else a DontDestroyOnLoad object
 * made on first use.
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
