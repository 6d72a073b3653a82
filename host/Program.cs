// The start: plays the engine's part. Registers the scenes, loads MainScene, runs the frame loop and reads device commands from standard input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Program
	{
		public static void Main()
		{
			EngineLoop.Reset();
			Scenes.Register();
			SceneManager.LoadScene("MainScene");
			Commands.Advance(1f);
			Console.WriteLine("ready: screen | click PATH | type PATH TEXT | touch X Y | drag X1 Y1 X2 Y2 | slide PATH VALUE | key NAME[+NAME] [SECONDS] | pad [NAME] | call PATH COMPONENT.METHOD [ARGS] | wait SECONDS | quit");
			string line;
			while ((line = Console.ReadLine()) != null && Commands.Run(line, Console.Out)) { }
		}
	}
}
