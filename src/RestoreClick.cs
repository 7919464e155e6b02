using UnityEngine;
using System.Collections;


public class RestoreClick : MonoBehaviour {

	/** 캐쉬 초기화 시 로딩 창을 띄운다.*/
	public void Cash_RESTORE()
	{
		Show_Restore();
	}

	/** 로딩 창을 띄운다.*/
	public void Show_Restore()
	{
		this.StartCoroutine(ProcessShowLoading(this.transform));
	}
	public IEnumerator ProcessShowLoading(Transform _parent)
	{
		GameObject _loading = STM.I.PopupLoading (_parent);

		yield return new WaitForSeconds(2);

		Destroy (_loading);
	}
}
