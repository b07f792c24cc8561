using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// A test against the game's server stand-in, started on a free port of 127.0.0.1 that the engine's host setting names.
	public abstract class ServerTest : GameTest, IDisposable
	{
		protected readonly GameServer.Server Server = new GameServer.Server();

		protected ServerTest()
		{
			int port = FreePort();
			Server.Start(port);
		}

		// A free port of 127.0.0.1, which the engine's host setting then names.
		public static int FreePort()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", port.ToString());
			return port;
		}

		// Runs the loop in real time until the condition holds (answers take real time), at most 10 s.
		protected static void RunUntilAnswered(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!condition() && DateTime.Now < end)
			{
				Host.Step(1f / 60f);
				Thread.Sleep(1);
			}
			Assert.True(condition());
		}

		public new void Dispose()
		{
			Server.Stop();
			base.Dispose();
		}
	}
}
