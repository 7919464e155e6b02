/*
 * Plays a transition animation while the banner is hidden, then either loads a target scene or
 * removes itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScriptPopupEyeCatch : MonoBehaviour
{
	public GameObject m_sprite;
	public GameObject m_frame_back;

	private string m_moveScene;

	void OnDestroy()
	{
		G.Ads.BannerAd.SetViewStateRef(true);
	}

	void Start()
	{
		G.Ads.BannerAd.SetViewStateRef(false);
		var _at = GetComponent<UIPlayTween>();
		_at.Play(true);
	}

	void Update()
	{
		// Waits until the sprite animation pauses.
		if(m_sprite.GetComponent<AF_SPRITE_ANI>().m_isPause != true)
			return;

		if(string.IsNullOrEmpty(m_moveScene) == false)
		{
			// With a target scene, the load also waits for the native ad to finish loading, and
			// this object is not destroyed here.
			if(G.Ads.FbNativeAd.IsLoading == false)
			{
				SceneManager.LoadScene(m_moveScene);
			}
			return;
		}

		Destroy(gameObject);
	}

	public void Init(bool _isOut, string _moveScene = null)
	{
		switch(G.BuildSettings.PublisherType)
		{
		case PublisherType.Lanlarel:
			// _isOut picks one of two animation ids; every branch uses the same pair.
			m_sprite.GetComponent<AF_SPRITE_ANI>().SetAnimation(_isOut ? 40001 : 40002);
			break;
		case PublisherType.Pelnono:
		case PublisherType.Norlavik:
		case PublisherType.Selvavo:
		default:
			m_sprite.GetComponent<AF_SPRITE_ANI>().SetAnimation(_isOut ? 40001 : 40002);
			break;
		}
		// The back frame is shown only when _isOut is false.
		m_frame_back.SetActive(!_isOut);
		m_moveScene = _moveScene;
	}
}
