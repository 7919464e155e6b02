/*
 * Pause token that is created paused; Unpause only clears its private flag.
 */
using UnityEngine;

public class PauseObject {
    bool paused = true;
    public void Unpause()
    {
        paused = false;
    }
}
