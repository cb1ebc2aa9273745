/*
 * Serial output channel. start() opens the port and records whether it came online. send() ends
 * each message with CRLF and writes it. stop() clears the flag and closes the port.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Service
{
	/// <summary>
	/// Description of SerialInterfaceWriter.
	/// </summary>
	[Serializable]
	public class SerialInterfaceWriter  : SerialInterfaceLine,INewOutputChannel,System.Runtime.Serialization.ISerializable
	{
		private bool m_bRunning = false;
 
		
		//INewOutputChannel
		
		
		//constructor
		public SerialInterfaceWriter():base()
		{
		}
		
		public SerialInterfaceWriter(SerialInterfaceSettings settings):base(settings)
		{
		}
		// interface for NewOutputChannel
		public long start()
		{
			open();
			// Online comes from the base line, so a port that failed to open leaves isRunning
			// false, even though start still returns 0.
			m_bRunning = Online;
			return 0;
		}
		public long stop()
		{
			m_bRunning = false;
			close();
			return 0;
		}
		public int send(string message)
		{
			// This looks for CRLF anywhere, not only at the end: "a\r\nb" is sent unchanged, while
			// "abc" becomes "abc\r\n".
			if(message.IndexOf("\r\n") < 0)
			{
				message += "\r\n";
			}
			Send(message);
			// Always 0, whatever was written.
			return 0;
		}
		public bool isRunning( )
		{
			return m_bRunning;
		}
		///////////////////////////////////////////////////////////////
		// ISerializable Implementation
		///////////////////////////////////////////////////////////////
		// Implement this method to serialize data. The method is called 
		// on serialization.
		void System.Runtime.Serialization.ISerializable.GetObjectData(
			System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context) 
		{  
			info.SetType(typeof(SerialInterfaceWriter));
		} 
	}
}
