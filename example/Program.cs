// Starts the planet scene and reads commands, one a line (see README.md); after each it prints the
// texts on screen that changed, as `name: text`.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string state = args.Length > 1 && args[0] == "--state" ? args[1] : Environment.GetEnvironmentVariable("PLANET_STATE") ?? "planet-state";
		Host host = new Host(Path.GetFullPath(state));
		foreach (string line in host.Run("wait 0.1")) Console.WriteLine(line);
		string command;
		while (!PlayerLoop.quitRequested && (command = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + command);
			try
			{
				foreach (string line in host.Run(command)) Console.WriteLine(line);
			}
			catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
		}
		if (!PlayerLoop.quitRequested) PlayerLoop.Quit();
		return 0;
	}
}
