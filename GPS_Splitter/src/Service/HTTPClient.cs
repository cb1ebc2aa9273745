using System;
using System.Net;

namespace Service
{
	/// <summary>
	/// POSTs each line form-encoded, as postparameter=line, to a URL.
	/// </summary>
	public class HTTPClient : INewOutputChannel
	{
		private string m_URL;
		private string m_PostParameter;
		private bool m_bRunning = false;

		public HTTPClient(string url, string postparameter)
		{
			m_URL = url;
			m_PostParameter = postparameter;
		}

		// interface for NewOutputChannel
		public long start()
		{
			m_bRunning = true;
			return 0;
		}

		public long stop()
		{
			m_bRunning = false;
			return 0;
		}

		/// <summary>
		/// Returns the length of the answer, or 0 when the request failed; errors only reach
		/// the console, as in MulticastSender.
		/// </summary>
		public int send(string message)
		{
			try
			{
				WebClient client = new WebClient();
				client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
				return client.UploadString(m_URL, m_PostParameter + "=" + Uri.EscapeDataString(message)).Length;
			}
			catch (WebException e)
			{
				Console.WriteLine("\n" + e.ToString());
				return 0;
			}
		}

		public bool isRunning()
		{
			return m_bRunning;
		}
	}
}
