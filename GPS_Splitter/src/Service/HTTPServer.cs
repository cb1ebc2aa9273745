/*
 * start opens the listener and runs serve on a background thread, which answers one request at a
 * time. When stop closes the listener, the pending GetContext throws and serve ends its loop; stop
 * waits up to a second for that. inputDataEvent is raised on the server thread, once per request
 * that carries non-empty data.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace Service
{
	/// <summary>
	/// Takes NMEA lines by HTTP: the "data" value of a request's query
	/// (/?tag=3&amp;data=$GPRMC,...) or of its form-encoded POST body. A request without data
	/// is answered with the file of that path in the server root, else 404.
	/// </summary>
	public class HTTPServer : INewInputChannel
	{
		private HttpListener m_Listener = new HttpListener();
		private string m_ServerRoot;
		private Thread m_ServerThread = null;

		public event inputDataHandler inputDataEvent;

		public HTTPServer(string ip, int port, string serverroot)
		{
			m_Listener.Prefixes.Add("http://" + ip + ":" + port + "/");
			m_ServerRoot = serverroot;
		}

		private void serve()
		{
			try
			{
				while (true)
					answer(m_Listener.GetContext());
			}
			catch (HttpListenerException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			string data = request.QueryString["data"];
			if (data == null && request.HasEntityBody)
			{
				string body = new StreamReader(request.InputStream, Encoding.ASCII).ReadToEnd();
				data = HttpUtility.ParseQueryString(body)["data"];
			}

			byte[] content;
			if (data != null)
			{
				if (data.Length > 0 && inputDataEvent != null)
					inputDataEvent(data);
				content = Encoding.ASCII.GetBytes("OK");
			}
			else
			{
				// The leading slash is trimmed because Path.Combine returns a rooted second path
				// alone; for example, /index.html under serverroot becomes serverroot/index.html.
				string file = Path.Combine(m_ServerRoot, request.Url.AbsolutePath.TrimStart('/'));
				if (File.Exists(file))
					content = File.ReadAllBytes(file);
				else
				{
					response.StatusCode = 404;
					content = Encoding.ASCII.GetBytes("Not Found");
				}
			}
			response.ContentLength64 = content.Length;
			response.OutputStream.Write(content, 0, content.Length);
			response.Close();
		}

		// interface for INewInputChannel
		public long start()
		{
			m_Listener.Start();
			m_ServerThread = new Thread(new ThreadStart(serve));
			m_ServerThread.Name = "HTTPServer";
			m_ServerThread.IsBackground = true;
			m_ServerThread.Start();
			return 0;
		}

		public long stop()
		{
			m_Listener.Close();
			m_ServerThread.Join(1000);
			return 0;
		}
	}
}
