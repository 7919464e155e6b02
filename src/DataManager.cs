/*
 * 저장 데이터 도우미: 보석을 오프라인/서버 저장소(Net_ST.OFF_Load/OFF_Save)와 주고받고,
 * 드래그 감응도를 PlayerPrefs에 둔다.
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

	// _isWait면 저장이 끝날 때까지 기다리고, 아니면 이 오브젝트에서 따로 저장한다.
	public IEnumerator SaveGem(bool _isWait)
	{
		Dictionary<string, string> _data = new Dictionary<string, string>();
		_data.Add("gem", Net_ST.I.INVEN_GEM.ToString());
		if (_isWait) yield return Net_ST.I.OFF_Save(_data);
		else StartCoroutine(Net_ST.I.OFF_Save(_data));
	}
}
