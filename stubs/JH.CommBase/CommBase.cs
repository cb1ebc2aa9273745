// Stand-in for John Hind's serial-port library JH.CommBase (outside code that no registry
// serves): only the members this project calls. A port is opened as a device file (/dev/ttyS0,
// or a pty made by socat), its bytes are read on a background thread and what is sent is
// written to it. The line settings (baud rate ...) stay in the settings object and are not
// applied to the device.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

namespace JH.CommBase
{
	public enum Handshake { none }

	public class CommPortException : ApplicationException
	{
		public CommPortException(string desc) : base(desc) {}
	}

	public abstract class CommBase : IDisposable
	{
		/// <summary>
		/// The ASCII control codes by name.
		/// </summary>
		public enum ASCII : byte
		{
			NULL = 0, SOH, STX, ETX, EOT, ENQ, ACK, BELL, BS, HT, LF, VT, FF, CR, SO, SI,
			DC1, DC2, DC3, DC4, NAK, SYN, ETB, CAN, EM, SUB, ESC, FS, GS, RS, US, SP,
			DEL = 127
		}

		public class CommBaseSettings
		{
			public string port = "COM1:";
			public int baudRate = 9600;
			public Handshake handshake = Handshake.none;

			public void SetStandard(string Port, int Baud, Handshake Hs)
			{
				port = Port;
				baudRate = Baud;
				handshake = Hs;
			}

			/// <summary>
			/// Returns null for a stream that does not hold settings of type t.
			/// </summary>
			public static CommBaseSettings LoadFromXML(Stream s, Type t)
			{
				try
				{
					return (CommBaseSettings)new XmlSerializer(t).Deserialize(s);
				}
				catch
				{
					return null;
				}
			}
		}

		// names of the ports open in this program
		private static ArrayList m_OpenPorts = new ArrayList();

		private string m_PortName = null;
		private FileStream m_Reader = null;
		private FileStream m_Writer = null;
		private Thread m_RxThread = null;

		public bool Online
		{
			get { return m_PortName != null; }
		}

		protected virtual CommBaseSettings CommSettings()
		{
			return new CommBaseSettings();
		}

		/// <summary>
		/// False when the port can't be opened: no such device, or it is open in this program.
		/// </summary>
		public bool Open()
		{
			string port = CommSettings().port;
			lock (m_OpenPorts)
			{
				if (Online || m_OpenPorts.Contains(port))
					return false;
				try
				{
					m_Reader = new FileStream(port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
					m_Writer = new FileStream(port, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
				}
				catch (Exception)
				{
					if (m_Reader != null) m_Reader.Close();
					m_Reader = null;
					return false;
				}
				m_OpenPorts.Add(port);
				m_PortName = port;
			}
			m_RxThread = new Thread(new ThreadStart(ReceiveThread));
			m_RxThread.Name = "CommBaseRx";
			m_RxThread.IsBackground = true;
			m_RxThread.Start();
			OnOpen();
			return true;
		}

		public void Close()
		{
			lock (m_OpenPorts)
			{
				if (!Online)
					return;
				// a read blocked on the device only ends when its thread is aborted
				if (m_RxThread != Thread.CurrentThread)
					m_RxThread.Abort();
				m_Reader.Close();
				m_Writer.Close();
				m_OpenPorts.Remove(m_PortName);
				m_PortName = null;
			}
			OnClose();
		}

		public void Dispose()
		{
			Close();
		}

		protected void Send(byte tosend)
		{
			Send(new byte[] { tosend });
		}

		protected void Send(byte[] tosend)
		{
			if (!Online)
				throw new CommPortException("Offline");
			try
			{
				m_Writer.Write(tosend, 0, tosend.Length);
				m_Writer.Flush();
			}
			catch (IOException e)
			{
				throw new CommPortException(e.Message);
			}
		}

		private void ReceiveThread()
		{
			byte[] buffer = new byte[256];
			try
			{
				int n;
				while ((n = m_Reader.Read(buffer, 0, buffer.Length)) > 0)
				{
					for (int i = 0; i < n; i++)
						OnRxChar(buffer[i]);
				}
			}
			catch (ThreadAbortException)
			{
				Thread.ResetAbort();
			}
			catch (Exception e)
			{
				Console.WriteLine("CommBase receive: " + e.Message);
			}
		}

		protected virtual void OnOpen() {}

		protected virtual void OnClose() {}

		protected virtual void OnRxChar(byte ch) {}
	}

	public abstract class CommLine : CommBase
	{
		public class CommLineSettings : CommBase.CommBaseSettings
		{
		}

		private StringBuilder m_Line = new StringBuilder();

		/// <summary>
		/// A line always ends at LF and a CR is dropped, whatever the settings say.
		/// </summary>
		protected void Setup(CommLineSettings s)
		{
		}

		protected void Send(string toSend)
		{
			Send(Encoding.ASCII.GetBytes(toSend));
		}

		protected override void OnRxChar(byte ch)
		{
			if (ch == (byte)ASCII.CR)
				return;
			if (ch != (byte)ASCII.LF)
			{
				m_Line.Append((char)ch);
				return;
			}
			string line = m_Line.ToString();
			m_Line.Length = 0;
			if (line.Length > 0)
				OnRxLine(line);
		}

		protected virtual void OnRxLine(string s) {}
	}
}
