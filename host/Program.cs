// The start: a console program doing the engine's host part for the game.
using System;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			HostOptions options;
			try
			{
				options = HostOptions.Parse(args);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
				Console.Error.WriteLine("usage: dotnet run --project host -- [--data DIR] [--debug] [--store googleplay|amazon] [--platform android|webgl] [--language English|French|...]");
				return 2;
			}

			bool quit = false;
			EngineLoop.Notice += what =>
			{
				Console.WriteLine("[Engine] " + what);
				quit |= what == "Quit";
			};
			Server.Backend.StateFile = System.IO.Path.Combine(options.DataDir, "StandInServer.json");
			Scene.Build(options);
			Shell.Settle();

			string line;
			while (!quit && (line = Console.ReadLine()) != null)
			{
				Console.WriteLine("> " + line);
				if (!Shell.Run(line))
				{
					break;
				}
			}
			// The app is closed: its preferences are kept, as the engine does on quit.
			PlayerPrefs.Save();
			Server.StandInServer.Stop();
			return 0;
		}
	}
}
