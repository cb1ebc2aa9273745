/*
 * start reads the file on a background thread and raises inputDataEvent on that thread for each
 * non-empty line. stop only sets a flag, which is checked before each line, so reading ends after
 * the current line has been handled.
 */
using System;
using System.IO;
using System.Threading;

namespace Service
{
	/// <summary>
	/// Reads a file of NMEA lines and hands on each line that isn't empty.
	/// </summary>
	public class FileReader : INewInputChannel
	{
		private string m_Filename;
		private bool m_bStop = false;
		private Thread m_ReadThread = null;

		public FileReader(string filename)
		{
			m_Filename = filename;
		}

		public event inputDataHandler inputDataEvent;

		private void readFile()
		{
			try
			{
				StreamReader sr = File.OpenText(m_Filename);
				string line;
				while (!m_bStop && (line = sr.ReadLine()) != null)
				{
					if (line.Length > 0 && inputDataEvent != null)
						inputDataEvent(line);
				}
				sr.Close();
			}
			catch (IOException e)
			{
				// A missing file or a read error ends the thread with a console message and raises
				// no further events.
				Console.WriteLine(e.Message);
			}
		}

		// interface for INewInputChannel
		public long start()
		{
			m_bStop = false;
			m_ReadThread = new Thread(new ThreadStart(readFile));
			m_ReadThread.Name = "FileReader";
			m_ReadThread.IsBackground = true;
			m_ReadThread.Start();
			return 0;
		}

		public long stop()
		{
			m_bStop = true;
			return 0;
		}
	}
}
