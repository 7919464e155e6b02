// The small components, placed in MainTestScene (reached from the lobby's Show_Test), and the
// helpers the game calls.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ComponentTests
{
	/// <summary>
	/// Starts in DrillerMain and calls Show_Test after two frames without waiting for a ready
	/// lobby, then checks that MainTestScene exists.
	/// </summary>
	static Harness TestScene()
	{
		var h = new Harness("DrillerMain");
		h.Frames(2);
		h.Run("call DrillerMain Show_Test");
		Assert.NotNull(h.Find("MainTestScene"));
		return h;
	}

	/// <summary>
	/// One frame after pressing lets the back-key handlers react before counts are checked.
	/// </summary>
	static void Back(Harness h)
	{
		Host.PressBack();
		h.Frames(1);
	}

	[Fact]
	public void Back_key_runs_a_popup_handler_once_keeps_a_screen_handler_and_waits_its_delay()
	{
		using var h = TestScene();
		Transform popup = h.Find("MainTestScene/BackKeyPopup").transform, helper = h.Find("MainTestScene/BackKeyHelper").transform;
		bool vibration = VibrationOption.Option;

		Back(h);	// the popup's handler (top of the stack) and the helper, the popup parent being empty
		Assert.Equal(1, popup.childCount);
		Assert.Equal(1, helper.childCount);
		Assert.Equal(vibration, VibrationOption.Option);
		h.Frames(5);
		Back(h);	// the popup left the stack: the screen's handler runs and stays
		Assert.Equal(!vibration, VibrationOption.Option);
		Back(h);	// within the screen's 0.5 s delay: ignored
		Assert.Equal(!vibration, VibrationOption.Option);
		// Fifteen frames pass the screen's delay, so this back runs its handler again.
		h.Frames(15);
		Back(h);
		Assert.Equal(vibration, VibrationOption.Option);
		Assert.Equal(1, popup.childCount);
		// The popup's handler ran just once, while the helper added a child on each of the four
		// backs, including the one the delay ignored.
		Assert.Equal(4, helper.childCount);

		h.Run("open PopupOk");	// a popup open: the helper is past its activation depth
		int loadings = helper.childCount;
		Back(h);
		Assert.Equal(loadings, helper.childCount);
	}

	[Fact]
	public void Pause_lasts_while_the_pausing_popup_lives_and_app_pause_waits_for_no_popup()
	{
		using var h = new Harness("DrillerMain");
		h.Frames(2);
		h.Run("call DrillerMain Show_CharacterSelect");
		GameObject select = h.Find("DrillerMain/PopupParent/PopupCharacterSelect(Clone)");
		// A popup that pauses sets timeScale to 0; one frame after it is destroyed it is back to
		// 1.
		Assert.Equal(0f, Time.timeScale);
		Object.Destroy(select);
		h.Frames(1);
		Assert.Equal(1f, Time.timeScale);

		h.Run("call DrillerMain Show_Test");
		Transform appPause = h.Find("MainTestScene/AppPause").transform;
		// Pausing with no popup open adds one child under AppPause; resuming does not add another.
		Host.SetPaused(true);
		Host.SetPaused(false);
		Assert.Equal(1, appPause.childCount);
		h.Run("open PopupOk");
		Host.SetPaused(true);
		// With PopupOk open, pausing adds nothing under AppPause.
		Assert.Equal(1, appPause.childCount);
	}

	[Fact]
	public void Offline_guard_fades_and_disables_its_button_and_shows_the_icon_until_online_again()
	{
		using var h = new Harness("DrillerMain");
		Assert.True(h.RunUntil(() => Net_ST.I.IsConnect()));
		h.Frames(2);
		GameObject shop = h.Find("DrillerMain/UI/Menu/Show_Shop"), icon = h.Find("DrillerMain/UI/Menu/OfflineIcon(Clone)");
		// The offline icon is drawn one depth above the shop button's sprite.
		Assert.Equal(shop.GetComponent<UISprite>().depth + 1, icon.GetComponent<UISprite>().depth);
		Assert.False(icon.activeSelf);

		h.Server.Stop();
		Assert.True(h.RunUntil(() => !Net_ST.I.IsConnect()));
		h.Frames(1);
		// Offline, the button fades to alpha 0.2, is disabled, and the icon shows.
		Assert.Equal(0.2f, shop.GetComponent<UIButton>().defaultColor.a);
		Assert.False(shop.GetComponent<UIButton>().enabled);
		Assert.True(icon.activeSelf);

		h.StartServer();
		// Reconnecting may take up to 3000 frames; then the button is restored and the icon
		// hidden.
		Assert.True(h.RunUntil(() => Net_ST.I.IsConnect(), 3000));
		h.Frames(1);
		Assert.Equal(1f, shop.GetComponent<UIButton>().defaultColor.a);
		Assert.True(shop.GetComponent<UIButton>().enabled);
		Assert.False(icon.activeSelf);
	}

	[Fact]
	public void Scene_components_do_their_settings()
	{
		using var h = TestScene();
		Net_ST.I.INVEN_GEM = 77;
		h.Frames(1);
		Assert.Equal("77", h.LabelText("MainTestScene/Label_star"));

		bool vibration = VibrationOption.Option;
		h.Run("tap MainTestScene/Vibration");
		// The key stores 0 when vibration is off and 1 when on; 1 is also the default when unset.
		Assert.Equal(vibration ? 0 : 1, PlayerPrefs.GetInt(DrillDefine.VIBRATION_KEY, 1));
		Assert.Equal(!vibration, h.Find("MainTestScene/Vibration/On").activeSelf);
		Assert.Equal(vibration, h.Find("MainTestScene/Vibration/Off").activeSelf);

		Assert.False(h.Find("MainTestScene/MolPay").activeSelf);	// not the MolPay publisher
		Assert.True(G.Ads.BannerAd.Enabled);	// shown again after its second
		// Orthographic size scales 350 by the screen's height-to-width ratio.
		Assert.Equal((float)Screen.height / Screen.width * 350f, h.Get<Camera>("MainTestScene/Camera").orthographicSize);

		h.Run("tap MainTestScene/Restore");
		Assert.Equal(1, h.Find("MainTestScene/Restore").transform.childCount);
		h.Frames(31);	// two seconds of loading popup
		Assert.Equal(0, h.Find("MainTestScene/Restore").transform.childCount);

		// A single load destroys scene roots except those marked to stay, so KeepOnLoad survives
		// while MainTestScene is gone.
		GameObject keep = h.Find("KeepOnLoad");
		SceneManager.LoadScene("SkeletonMain");
		h.Frames(1);
		Assert.True(keep != null);
		Assert.Null(h.Find("MainTestScene"));
	}

	/// <summary>
	/// Receives the pools' EventDelegate calls, which name the method "Got", and records each item
	/// passed in.
	/// </summary>
	public class Watcher : MonoBehaviour
	{
		public List<object> m_got = new List<object>();
		void Got(object _item) { m_got.Add(_item); }
	}

	[Fact]
	public void Pools_keep_their_items_and_run_their_actions()
	{
		using var h = new Harness(null);
		var watch = new GameObject("Watcher").AddComponent<Watcher>();
		var pool = new PrefabPool(Prefabs.Get("OfflineIcon"));
		pool.SetGetAction(new EventDelegate(watch, "Got"));
		GameObject a = pool.Get();
		// Pool clones get a running "--n" suffix after the prefab's clone name.
		Assert.Equal("OfflineIcon(Clone)--1", a.name);
		pool.ReturnItem(a);
		Assert.Same(a, pool.Get(watch.transform));
		// Get with a transform parents the reused item under it.
		Assert.Same(watch.transform, a.transform.parent);
		pool.ExpandPool(3);	// one used, two more made and returned
		Assert.Equal("OfflineIcon(Clone)--2", pool.Get().name);
		// The get action ran for each item handed out here, five in all, starting with a.
		Assert.Equal(5, watch.m_got.Count);
		Assert.Same(a, watch.m_got[0]);

		// Pool of one item; the return action receives each returned item.
		var resources = new ResourcePool<CharacterUnlockData>(1);
		resources.SetReturnAction(new EventDelegate(watch, "Got"));
		CharacterUnlockData data = resources.Get();
		data.AddCharacterIndex(2);
		resources.ReturnItem(data);
		Assert.Same(data, watch.m_got[watch.m_got.Count - 1]);
		// A returned item comes back with its data kept, not reset; a further Get gives a
		// different object.
		Assert.True(resources.Get().HasCharacter(2));
		Assert.NotSame(data, resources.Get());
	}

	[Fact]
	public void Helpers_shuffle_move_reset_and_download()
	{
		using var h = new Harness(null);
		int[] cards = { 1, 2, 3, 4, 5, 6, 7, 8 };
		// The extension type is looked up by name; only the contents are checked, since the order
		// is random.
		typeof(DrillerMainScene).Assembly.GetType("RandomExtensions").GetMethod("Shuffle").MakeGenericMethod(typeof(int)).Invoke(null, new object[] { cards });
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, System.Linq.Enumerable.OrderBy(cards, c => c));

		var mover = new ParticlePositionMover();
		mover.Initialize(Vector3.zero, new Vector3(10f, 0f, 0f), new Vector3(0f, 1f, 0f), 1f);
		// Halfway through the one-second move, x is 5; AddTime returns true while moving.
		Assert.True(mover.AddTime(0.5f));
		Assert.Equal(new Vector3(5f, 1f, 0f), mover.Position);
		Assert.True(mover.AddTime(0.7f));	// stays at the target a little past the end
		Assert.Equal(new Vector3(10f, 1f, 0f), mover.Position);
		// True still for 0.2 s past the end, then false once that has elapsed.
		Assert.False(mover.AddTime(0.1f));

		var line = new LineData();
		line.meteors[0].hp = 5;
		line.items[1].amount = 3;
		line.barriers[0] = true;
		// Each of five cells prints hp in three digits, "m", amount in two, "i"; a barrier turns
		// the separator after its cell into '|'.
		Assert.Equal("005m00i|000m03i 000m00i 000m00i 000m00i", line.ToString());
		line.Reset();
		Assert.Equal("000m00i 000m00i 000m00i 000m00i 000m00i", line.ToString());

		string file = Path.GetTempFileName();
		File.WriteAllText(file, "a,b\n1,2");
		var docs = new GameObject("Docs").AddComponent<DocsDownloader>();
		docs.LoadDocs("file://" + file);
		Assert.True(h.RunUntil(() => docs.Text != null));
		Assert.Equal("a,b\n1,2", docs.Text);
		File.Delete(file);
		// a failed download gives no text
		var missing = new GameObject("Docs").AddComponent<DocsDownloader>();
		missing.LoadDocs("file://" + file);
		h.Frames(10);
		// The file is gone, so the download fails and Text stays null even after ten frames.
		Assert.Null(missing.Text);
	}
}
