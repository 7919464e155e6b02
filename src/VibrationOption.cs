/*
 * Shares one vibration on/off setting across all instances through static fields, backed by
 * PlayerPrefs. Each instance shows the on or off object to match, and ChangeOption toggles the
 * setting.
 */
using UnityEngine;


public class VibrationOption : MonoBehaviour {

    public GameObject on;
    public GameObject off;

    static bool inited = false;
    static bool option;
    
    public static bool Option
    {
        get
        {
            if (!inited)
            {
                // Read lazily on the first get, with a missing key counting as on (1).
                option = (PlayerPrefs.GetInt(DrillDefine.VIBRATION_KEY, 1) == 1) ? true : false;
                inited = true;
            }
            return option;
        }
        set
        {
            // The setter writes to PlayerPrefs at once, so even if inited is still false, the next
            // get reloads the same value.
            option = value;
            OnChangeOption();
        }
    }

	void Start ()
    {
	}
	
	/// <summary>
	/// Polled every frame so every instance follows a change made elsewhere.
	/// </summary>
	void Update()
    {
        bool on = Option;
        this.on.gameObject.SetActive(on);
        this.off.gameObject.SetActive(!on);                
	}

    static void OnChangeOption()
    {
        if (!option)
        {
            PlayerPrefs.SetInt(DrillDefine.VIBRATION_KEY, 0);
        }
        else
        {
            PlayerPrefs.SetInt(DrillDefine.VIBRATION_KEY, 1);
        }
    }

    public void ChangeOption()
    {
        Option = !Option;
    }
}
