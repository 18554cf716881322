using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program's scene on a fresh data folder, as the program does on launch.
/// </summary>
public static class Boot
{
	public static string NewDataFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Fresh(bool dev = false, int seed = 1)
	{
		string dir = NewDataFolder();
		Program.Boot(dir, dev, seed);
		return dir;
	}

	public static void Again(string dir, bool dev = false, int seed = 1)
	{
		Program.Boot(dir, dev, seed);
	}
}
