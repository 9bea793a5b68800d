// Test stand-in for a mail server: a minimal SMTP listener on 127.0.0.1:25 (the port Mono's
// System.Web.Mail uses) that takes a given number of connections and keeps each message's DATA.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Certes.Diagnostics.Tests
{
	sealed class SmtpListener : IDisposable
	{
		/// <summary>
		/// Loopback port 25; Start throws if another socket already holds it.
		/// </summary>
		readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 25);
		readonly Thread thread;
		/// <summary>
		/// Filled by the serving thread under a lock on the list; read it only after Dispose has
		/// joined that thread.
		/// </summary>
		public readonly List<string> Messages = new List<string>();

		public SmtpListener(int connections)
		{
			listener.Start();
			// A background thread, so a client that never connects cannot keep the process alive.
			thread = new Thread(() => Serve(connections)) { IsBackground = true };
			thread.Start();
		}

		void Serve(int connections)
		{
			try
			{
				// Exactly the given number of clients are served, one after another, and then the
				// thread ends.
				for (int i = 0; i < connections; i++)
					using (TcpClient client = listener.AcceptTcpClient())
					{
						var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
						var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
						writer.WriteLine("220 ready");
						for (string line; (line = reader.ReadLine()) != null; )
						{
							// Commands are matched by prefix, ignoring case; anything other than
							// QUIT and DATA gets 250.
							string command = line.ToUpperInvariant();
							if (command.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
							if (!command.StartsWith("DATA")) { writer.WriteLine("250 ok"); continue; }
							writer.WriteLine("354 go on");
							var data = new StringBuilder();
							// Collects the message lines up to a lone dot, each ended by \n.
							while ((line = reader.ReadLine()) != null && line != ".")
								data.Append(line).Append('\n');
							lock (Messages) Messages.Add(data.ToString());
							writer.WriteLine("250 queued");
						}
					}
			}
			catch (Exception) { } // stopped by Dispose
		}

		public void Dispose()
		{
			// Stopping the listener makes a waiting AcceptTcpClient throw, which Serve catches
			// before its thread ends.
			listener.Stop();
			// Waits up to five seconds; a client that stays connected can keep the thread running
			// past that.
			thread.Join(5000);
		}
	}
}
