// Stand-in for the game's server: console entry point (loopback only).
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
	static class Program
	{
		static int Main(string[] args)
		{
			string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
			if (!Server.IsLoopback(prefix))
			{
				Console.Error.WriteLine("refused: " + prefix + " (the host must be 127.0.0.1 or localhost)");
				return 2;
			}
			if (!prefix.EndsWith("/")) prefix += "/";
			using (Server server = new Server(prefix))
			{
				try { server.Start(); }
				catch (HttpListenerException e)
				{
					Console.Error.WriteLine("cannot listen on " + prefix + ": " + e.Message);
					return 1;
				}
				Console.WriteLine("listening on " + prefix + " (Ctrl+C stops)");
				server.Log = Console.Out;
				ManualResetEventSlim stop = new ManualResetEventSlim();
				using PosixSignalRegistration terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, e => { e.Cancel = true; stop.Set(); });
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
				stop.Wait();
			}
			return 0;
		}
	}
}
