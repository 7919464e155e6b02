/*
 * Sends the Escape key to the most recently registered BackKeyBehaviour, which sits on top of a
 * stack. A popup entry is popped and handled once. A non-popup entry is pushed back, so it keeps
 * handling Escape until something newer is registered above it. After each dispatch, further
 * presses are ignored for that behaviour's delay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BackKeyManager : Singleton<BackKeyManager> {

	private Stack<BackKeyBehaviour> backStack = new Stack<BackKeyBehaviour> ();

	float delayElapsed = 0f;

	float delay = 0f;

	private System.Object _lock = new System.Object();

	void Start () {
	
	}

	void Update () {
		delayElapsed += Time.deltaTime;
		// Example: after a dispatch from an entry with delay 0.05, presses in the next 0.05 s are
		// skipped.
		if (delayElapsed < delay) {
			return;
		}

		lock (_lock) {
    		if (Input.GetKeyUp(KeyCode.Escape) && backStack.Count > 0 ) {
	    		BackKeyBehaviour back = backStack.Pop ();
				// A destroyed behaviour compares equal to null in Unity, so it is dropped here
				// without running any handler.
				if (back == null) {
    	    		return;
    			}
                delayElapsed = 0;
                delay = back.delay;
    			
    			if (!back.isPopup) {
    				backStack.Push(back);
    			}

	    		for (var i = 0; i < back.onBackKey.Length; i++) {
					back.onBackKey[i].Execute();
    			}
			}
		}

	}

	public void ClearAll()
	{
		backStack.Clear ();
	}

	public void RegisterBackKeyStack(BackKeyBehaviour back)
	{
		backStack.Push (back);
	}
}
