// Test harness: one game server stand-in, one PlayerPrefs file and one freshly built scene per test,
// driven through the host's commands and frames.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Harness : IDisposable
{
	public GameServer.Server Server;
	public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
	readonly StringWriter m_out = new StringWriter();
	readonly TextWriter m_oldOut = Console.Out;

	/// <summary>Everything printed since the harness started (Debug.Log, OpenURL, LoadScene, ...).</summary>
	public string Output => m_out.ToString();

	/// <param name="online">false: GAME_SERVER names a port where nothing listens (start one later with StartServer).</param>
	public Harness(string scene = "DrillerMain", bool online = true,
		RuntimePlatform platform = RuntimePlatform.WindowsEditor, SystemLanguage lang = SystemLanguage.English)
	{
		Console.SetOut(m_out);
		ResetGame();
		int port = online ? (Server = GameServer.Server.Start(0)).Port : FreePort();
		Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + port);
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
		Host.Reset();
		Application.platform = platform;
		Application.systemLanguage = lang;
		Commands.Quit = false;
		Scenes.RegisterAll();
		if (scene != null)
			SceneManager.LoadScene(scene);
	}

	/// <summary>Forgets the game's static singletons and services so each test starts as a new run.</summary>
	public static void ResetGame()
	{
		var net = Field(typeof(Net_ST));
		if (net.GetValue(null) is Net_ST n)
			n.Exit();
		net.SetValue(null, null);
		Field(typeof(STD)).SetValue(null, null);
		Field(typeof(STM)).SetValue(null, null);
		G.Ads = null;
		G.Platform = null;
		G.Store = null;
		G.TapjoyManager = null;
		G.BuildSettings = new BuildSettings();
		G.EventSystem = new EventSystem();
	}

	static FieldInfo Field(Type t) => t.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);

	static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// <summary>Starts the server on the port GAME_SERVER names (for a test that began offline).</summary>
	public GameServer.Server StartServer()
	{
		var address = Environment.GetEnvironmentVariable("GAME_SERVER");
		return Server = GameServer.Server.Start(int.Parse(address.Substring(address.LastIndexOf(':') + 1)));
	}

	/// <summary>Runs one host command (and the frames after it).</summary>
	public void Run(string command) => Commands.Run(command);

	public void Frames(int n) => Commands.Step(n);

	/// <summary>Steps frames (with short sleeps for the server's replies) until the condition holds.</summary>
	public bool RunUntil(Func<bool> condition, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition())
				return true;
			Commands.Step(1);
		}
		return condition();
	}

	/// <summary>Like RunUntil, tapping the close button of the top popup under the popup parent
	/// every few frames, as a player taps through start-up popups.</summary>
	public bool TapThrough(Func<bool> condition, int maxFrames = 3000)
	{
		return RunUntil(() =>
		{
			if (Host.FrameCount % 10 == 0)
			{
				var pp = GameObject.FindGameObjectWithTag("PopupParent");
				if (pp != null && pp.transform.childCount > 0)
				{
					var close = pp.transform.GetChild(pp.transform.childCount - 1).Find("BtnClose");
					if (close != null && close.gameObject.activeInHierarchy)
						close.gameObject.SendMessage("OnClick");
				}
			}
			return condition();
		}, maxFrames);
	}

	public GameObject Find(string path) => Commands.Find(path);

	public T Get<T>(string path) where T : Component
	{
		var go = Find(path);
		Assert.True(go != null, "no object at " + path);
		return go.GetComponent<T>();
	}

	public string LabelText(string path) => Get<UILabel>(path).text;

	public string Show(string path = null) => Commands.Show(path == null ? null : Find(path));

	public void Dispose()
	{
		ResetGame();
		Host.Reset();
		if (Server != null)
			Server.Stop();
		Console.SetOut(m_oldOut);
		try { File.Delete(PrefsFile); } catch (Exception) { }
	}
}
