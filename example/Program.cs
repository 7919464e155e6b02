// The host: does Unity's part. It starts the server stand-in unless one listens, builds the named
// scene, runs frames, and passes typed commands (stdin, one a line) on to the game.
//   dotnet run --project example -- [--scene DrillerMain|SkeletonMain|MainTestScene]
//       [--platform WindowsEditor|Android|IPhonePlayer|...] [--lang Korean|English|...] [--no-server]
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		string scene = "DrillerMain";
		bool startServer = true;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
			case "--scene": scene = args[++i]; break;
			case "--platform": Application.platform = Enum.Parse<RuntimePlatform>(args[++i], true); break;
			case "--lang": Application.systemLanguage = Enum.Parse<SystemLanguage>(args[++i], true); break;
			case "--no-server": startServer = false; break;
			default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		string address = Environment.GetEnvironmentVariable("GAME_SERVER");
		if (string.IsNullOrEmpty(address))
			address = "127.0.0.1:9710";
		int colon = address.LastIndexOf(':');
		int port = int.Parse(address.Substring(colon + 1));
		if (startServer && !Listening(address.Substring(0, colon), port))
		{
			Commands.Server = GameServer.Server.Start(port);
			Console.WriteLine("server stand-in started on port " + Commands.Server.Port);
		}

		Scenes.RegisterAll();
		SceneManager.LoadScene(scene);
		Commands.Step(Commands.FramesAfter);
		Console.WriteLine(Commands.Help);

		// stdin is read on its own thread; frames keep running at the real frame rate while no command waits
		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string l;
			while ((l = Console.In.ReadLine()) != null)
				lines.Add(l);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		while (!Commands.Quit && !Host.QuitRequested)
		{
			if (lines.TryTake(out var line))
			{
				try { Commands.Run(line); }
				catch (Exception e) { Console.WriteLine("error: " + e.Message); }
			}
			else if (lines.IsCompleted)
				break;
			else
			{
				Host.Frame();
				Thread.Sleep((int)(Host.FrameStep * 1000));
			}
		}
		if (Commands.Server != null)
			Commands.Server.Stop();
		Console.Out.Flush();
		Environment.Exit(0);
		return 0;
	}

	static bool Listening(string host, int port)
	{
		try
		{
			using (var c = new TcpClient())
				return c.ConnectAsync(host, port).Wait(500) && c.Connected;
		}
		catch (Exception)
		{
			return false;
		}
	}
}
