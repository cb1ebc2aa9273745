using System;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Service
{
	/// <summary>
	/// Description of SerialInterfaceReader.
	/// </summary>
	[Serializable]
	public class SerialInterfaceReader : SerialInterfaceLine,INewInputChannel,System.Runtime.Serialization.ISerializable
	{
		private inputDataHandler m_inputDataHandler;
		private Thread m_ReceiveThread = null;

		//INewInputChannel

		public event inputDataHandler inputDataEvent
		{
			// Synchronized accessors lock on the instance, so handlers added or removed from
			// different threads do not overwrite each other.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			   add {m_inputDataHandler = (inputDataHandler)Delegate.Combine(m_inputDataHandler, value);}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			   remove {m_inputDataHandler = (inputDataHandler)Delegate.Remove(m_inputDataHandler, value);}
		}
		
		private static int iEventCounter=0;
		public void fireInputDataChanged(string data)
		
		{
			iEventCounter++;
			// Handlers run synchronously inside OnRxLine, on the thread that delivered the line.
			if (m_inputDataHandler != null) m_inputDataHandler(data);
			
		}

		//constructor
		public SerialInterfaceReader():base()
		{
		}
		
		public SerialInterfaceReader(SerialInterfaceSettings settings):base(settings)
		{
		}
		
		override protected void OnRxLine(String data)
		{
			// forward the received line
			Console.WriteLine("Line: "+data);
			fireInputDataChanged(data);
		}
		/// <summary>
		/// open() runs on its own named thread so start() returns at once; an exception from open()
		/// is raised on that thread, not to the caller.
		/// </summary>
		private void startReading()
        {
			m_ReceiveThread = new Thread( new ThreadStart( this.open ) );
            // Thread Name 
			m_ReceiveThread.Name = "SerialInterfaceReader";			
            // start the thread
			m_ReceiveThread.Start();
		
		} 
		
		// interface for INewInputChannel
		public long start()
		{
			startReading();
			return 0;
		}
		/// <summary>
		/// The port is closed first; the thread is aborted only if one was started and is still
		/// alive afterwards.
		/// </summary>
		public long stop()
		{
			close();
			if (m_ReceiveThread != null && m_ReceiveThread.IsAlive)
    			 m_ReceiveThread.Abort();
		m_ReceiveThread = null;
			return 0;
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
			info.SetType(typeof(SerialInterfaceReader));
		} 
	}
}
