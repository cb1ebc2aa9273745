using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Service
{
	/// <summary>
	/// Serves one client of a TCPServer: hands each line it sends to the server.
	/// </summary>
	public class TCPSocketListener
	{
		/// <summary>
		/// Folder for files received over TCP; TCPServer makes sure it exists.
		/// </summary>
		public static string DEFAULT_FILE_STORE_LOC = "c:/tcpserver/";

		private Socket m_clientSocket = null;
		private TCPServer m_server = null;
		private bool m_stopClient = false;
		private bool m_markedForDeletion = false;
		private Thread m_clientListenerThread = null;
		private StringBuilder m_Line = new StringBuilder();

		public TCPSocketListener(Socket clientSocket, TCPServer server)
		{
			m_clientSocket = clientSocket;
			m_server = server;
		}

		public void StartSocketListener()
		{
			m_clientListenerThread = new Thread(new ThreadStart(SocketListenerThreadStart));
			m_clientListenerThread.Name = "TCPSocketListener";
			m_clientListenerThread.IsBackground = true;
			m_clientListenerThread.Start();
		}

		/// <summary>
		/// Reads until the client hangs up, then marks this listener for deletion. A line ends
		/// at LF, a CR is dropped and an empty line is not handed on.
		/// </summary>
		private void SocketListenerThreadStart()
		{
			byte[] buffer = new byte[1024];
			int size;
			try
			{
				while (!m_stopClient && (size = m_clientSocket.Receive(buffer)) > 0)
				{
					foreach (char c in Encoding.ASCII.GetChars(buffer, 0, size))
					{
						if (c == '\n')
						{
							if (m_Line.Length > 0)
								m_server.fireInputDataChanged(m_Line.ToString());
							m_Line.Length = 0;
						}
						else if (c != '\r')
							m_Line.Append(c);
					}
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			m_markedForDeletion = true;
		}

		public void StopSocketListener()
		{
			m_stopClient = true;
			m_clientSocket.Close();
			m_clientListenerThread.Join(1000);
		}

		public bool IsMarkedForDeletion()
		{
			return m_markedForDeletion;
		}
	}
}
