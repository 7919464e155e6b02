using UnityEngine;

public class BackKeyHelper : MonoBehaviour {

	public EventDelegate[] backKeyEvent;

	public GameObject popupParent;

	/** 팝업 체크 여부 */
	public bool isPopup = false;

	/** 해당 긴급이벤트 트리거가 팝업이 열려있을 때 비활성화되는 층수
	 * e.g. 진정벌레의 경우 101층(=100층) 보다 높은 팝업에서 비활성화
	 */ 
	public int activationDepth = 100;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (popupParent == null)
		{
			popupParent = Singleton<GameManager>.Instance.PopupParent ().gameObject;
		}

		if (isPopup)
		{

			if (popupParent.transform.childCount <= activationDepth)
				popupParent = GameObject.FindGameObjectWithTag ("PopupParent");
			else
			{
				Debug.Log ("팝업인데 범위밖 - 차일드수 : " + popupParent.transform.childCount);
				return;
			}
		}

        if (Input.GetKeyUp (KeyCode.Escape))
		{
			foreach (EventDelegate back in this.backKeyEvent)
			{
                back.Execute();
			}
		}
	}
}
