// The start: plays Unity's part. It registers the scenes and prefabs, loads "loading", runs frames and takes
// commands (see README), one a line, from standard input or from the file given as argument.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string file = null;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--data" && i + 1 < args.Length) {
				EngineHost.DataPath = Path.GetFullPath(args[++i]);
			} else {
				file = args[i];
			}
		}
		Directory.CreateDirectory(EngineHost.DataPath);
		TextReader input = file != null ? new StreamReader(file) : Console.In;
		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() => {
			string line;
			while ((line = input.ReadLine()) != null) {
				lines.Add(line);
			}
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		Scenes.Register();
		Scenes.Start();
		while (!EngineHost.QuitRequested) {
			string line;
			if (lines.TryTake(out line)) {
				if (!Commands.Run(line)) {
					break;
				}
			} else if (lines.IsCompleted) {
				break;
			} else {
				EngineHost.RunFrames(0f);
			}
		}
		EngineHost.ApplicationQuit();
		return 0;
	}
}
