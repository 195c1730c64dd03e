/*
 * Holds the host, port, TCP client and stream of one connection; Connect opens a new TcpClient to
 * host and port, and Dispose disposes only the stream.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace HTTP
{
	public class HttpConnection : IDisposable
	{
		public string host;
		public int port;
		public TcpClient client;
		public Stream stream;
		public HttpConnection ()
		{
		}

		public void Connect ()
		{
			this.client = new TcpClient ();
			this.client.Connect (this.host, this.port);
		}

		public void Dispose ()
		{
			this.stream.Dispose ();
		}
	}
}
