using System;
using System.IO;

namespace Service
{
	/// <summary>
	/// Appends each line to a file.
	/// </summary>
	public class FileWriter : INewOutputChannel
	{
		private string m_Filename;
		private StreamWriter m_Writer = null;

		public FileWriter(string filename)
		{
			m_Filename = filename;
		}

		// interface for NewOutputChannel
		public long start()
		{
			m_Writer = new StreamWriter(m_Filename, true);
			return 0;
		}

		public long stop()
		{
			if (m_Writer != null)
				m_Writer.Close();
			m_Writer = null;
			return 0;
		}

		/// <summary>
		/// The line is written ending in one newline, as TCPClient and MulticastSender send it.
		/// </summary>
		public int send(string message)
		{
			if (message[message.Length-1] != '\n')
			{
				message += "\n";
			}
			m_Writer.Write(message);
			m_Writer.Flush();
			return message.Length;
		}

		public bool isRunning()
		{
			return m_Writer != null;
		}
	}
}
