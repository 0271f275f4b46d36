// Stands in for the game's content server (gamedata.example, genbuild.gamedata.example): serves a folder over HTTP/1.1 on 127.0.0.1 port 80.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Serves the files under the folder named on the command line to HTTP GET requests on loopback
/// port 80, with one thread per connection, one request per connection, and an open-ended byte
/// range started from its offset.
/// </summary>
static class ContentServer
{
	static string root;

	// args[0]: the folder served; GET /10/VERSION.txt reads <folder>/10/VERSION.txt.
	static void Main(string[] args)
	{
		root = Path.GetFullPath(args[0]);
		TcpListener listener = new TcpListener(IPAddress.Loopback, 80);
		listener.Start();
		Console.WriteLine("Content server on 127.0.0.1:80 serving " + root);
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			new Thread(() => Serve(client)).Start();
		}
	}

	static void Serve(TcpClient client)
	{
		try
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				string[] request = reader.ReadLine().Split(' ');
				long from = -1;
				for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
					if (line.StartsWith("Range: bytes=", StringComparison.OrdinalIgnoreCase))
						from = long.Parse(line.Substring(13).TrimEnd('-'));
				string path = Path.Combine(root, Uri.UnescapeDataString(request[1]).TrimStart('/'));
				if (!File.Exists(path))
				{
					Reply(stream, request[1], "404 Not Found", "Content-Length: 0");
					return;
				}
				using (FileStream file = File.OpenRead(path))
				{
					long size = file.Length;
					if (from < 0)
						Reply(stream, request[1], "200 OK", "Content-Length: " + size);
					else
						Reply(stream, request[1], "206 Partial Content", "Content-Range: bytes " + from + "-" + (size - 1) + "/" + size + "\r\nContent-Length: " + (size - from));
					file.Seek(Math.Max(from, 0), SeekOrigin.Begin);
					file.CopyTo(stream);
				}
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("Connection ended: " + e.Message);
		}
	}

	static void Reply(Stream stream, string path, string status, string headers)
	{
		Console.WriteLine("GET " + path + " " + status);
		byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\n" + headers + "\r\nConnection: close\r\n\r\n");
		stream.Write(head, 0, head.Length);
	}
}
