// The game server stand-in: a plain replacement for the real game server, which can't be had here.
// Command line: GameServer [port] [--latest-version N] [--required-version N] [--hash-key KEY]
//   port               port on 127.0.0.1 (default 8080; 0 picks a free one)
//   --latest-version   system_check_version answers has_new_version "true" below this version code
//   --required-version every action answers err_code common_3 (old version) below this version code
//   --hash-key         check each request's "hash" with this key (not checked when left out)
// Prints the URL, then serves until killed.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8080;
			int latest = 0, required = 0;
			string hashKey = null;
			for(int i = 0; i < args.Length; i++)
			{
				string next = i + 1 < args.Length ? args[i + 1] : null;
				switch(args[i])
				{
				case "--latest-version": latest = int.Parse(next); i++; break;
				case "--required-version": required = int.Parse(next); i++; break;
				case "--hash-key": hashKey = next; i++; break;
				default:
					if(!int.TryParse(args[i], out port))
					{
						Console.Error.WriteLine("usage: GameServer [port] [--latest-version N] [--required-version N] [--hash-key KEY]");
						return 2;
					}
					break;
				}
			}
			GameServerStandIn server = new GameServerStandIn(port, latest, hashKey);
			server.RequiredVersion = required;
			server.Log = Console.WriteLine;
			server.Start();
			Console.WriteLine("Game server stand-in listening on " + server.Url);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
