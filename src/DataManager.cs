/*
 * Saved-data helper: loads and saves the gems through the offline and server store
 * (Net_ST.OFF_Load/OFF_Save), and keeps the drag sensitivity in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataManager : Singleton<DataManager>
{
	public float DragSensitivity
	{
		get { return PlayerPrefs.GetFloat(DrillDefine.DRAG_SENSITIVITY_KEY, 150f); }
		set { PlayerPrefs.SetFloat(DrillDefine.DRAG_SENSITIVITY_KEY, value); }
	}

	public IEnumerator LoadAllNetworkData()
	{
		Dictionary<string, string> _data = new Dictionary<string, string>();
		_data.Add("gem", "0");
		yield return Net_ST.I.OFF_Load(_data, delegate
		{
			Net_ST.I.INVEN_GEM = int.Parse(_data["gem"]);
		});
	}

	// 저장이 끝날 때까지 기다린다 (부르는 쪽은 모두 _isWait 를 참으로 준다).
	public IEnumerator SaveGem(bool _isWait)
	{
		Dictionary<string, string> _data = new Dictionary<string, string>();
		_data.Add("gem", Net_ST.I.INVEN_GEM.ToString());
		yield return Net_ST.I.OFF_Save(_data);
	}
}
