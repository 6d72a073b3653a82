// Stand-in for the game's server: the console start. Usage: GameServer [port] (0 or none picks a free port).
namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var server = new Server();
			if (Environment.GetEnvironmentVariable("GAME_SERVER_LOG") == "1") server.Log = Console.WriteLine;
			server.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
			Console.WriteLine("Game server stand-in listening on " + server.BaseUrl);
			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			stop.Wait();
			server.Stop();
		}
	}
}
