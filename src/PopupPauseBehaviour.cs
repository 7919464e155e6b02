/*
 * Holds a pause token from GameManager for as long as this object lives: Start requests it, and
 * OnDestroy hands it back through Close.
 */
using UnityEngine;

public class PopupPauseBehaviour : MonoBehaviour
{
    PauseObject pause;
    
    // Use this for initialization
    void  Start ()
    {
        Pause ();
    }
	
	void Close()
    {
        Singleton<GameManager>.Instance.Unpause(pause);
	}

	/** 일시 정지 시킨다.*/
	void Pause()
    {
        pause = Singleton<GameManager>.Instance.Pause();
	}

	void OnDestroy()
    {
        Close();
	}

}
