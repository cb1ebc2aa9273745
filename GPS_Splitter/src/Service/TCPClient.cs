/*
 * Sends text lines to a TCP server over a stream socket that is connected during construction.
 * Each constructor builds an endpoint, using TCPServer's default address or port for any part it
 * is not given, and Init connects to it. A failed connect leaves m_ClientSocket null, and start()
 * reports that as -1. send() adds a trailing newline and writes ASCII bytes. stop() closes and
 * clears the socket, so a stopped client must be recreated to connect again.
 */
using System;
using System.Net.Sockets;
using System.Net;

namespace Service
{
	/// <summary>
	/// Description of TCPClient.
	/// </summary>
	[Serializable]
	public class TCPClient : INewOutputChannel, System.Runtime.Serialization.ISerializable
	{
		private Socket m_ClientSocket = null;
        private byte[] m_Buffer = new byte[1024];
		private bool m_bRunning = false;
		
    	public TCPClient()
   		{
        	Init(TCPServer.DEFAULT_IP_END_POINT);
    	}
		public TCPClient(IPAddress IP)
    	{
        	Init(new IPEndPoint(IP, TCPServer.DEFAULT_PORT));
    	}
		public TCPClient(int port)
   		{
        	Init(new IPEndPoint(TCPServer.DEFAULT_SERVER, port));
    	}
    	public TCPClient(IPAddress IP, int port)
    	{
        	Init(new IPEndPoint(IP, port));
   		}
   		public TCPClient(String hostname, int port)
   		{
        	// Dns.Resolve can return several addresses; only the first one is used.
        	IPHostEntry hostInfo = Dns.Resolve(hostname);
        	IPAddress    IP       = hostInfo.AddressList[0];
        	Init(new IPEndPoint(IP, port));
   		}
    	public TCPClient(IPEndPoint ipNport)
   		{
        	Init(ipNport);
    	}
    	private void Init(IPEndPoint ipNport)
   		{
        	try
        	{
            	m_ClientSocket = new Socket(
                	                    AddressFamily.InterNetwork,
                    	                SocketType.Stream,
                        	            ProtocolType.Tcp);
            	m_ClientSocket.Connect(ipNport);
        	}
        	catch(Exception)
        	{
        	    // close() shuts down and clears the socket that failed to connect, leaving the
        	    // null that start() checks.
        	    close();
        	}
    	}
    	/// <summary>
    	/// Asks for exactly as many bytes as are already buffered (Available) and stores them from
    	/// index 0, so the array must be at least that long.
    	/// </summary>
    	public int receive(ref byte[] bytes)
    	{
    	    return m_ClientSocket.Receive(
    	        bytes, 0, m_ClientSocket.Available,SocketFlags.None);
    	}
    	public void close()
    	{
			if (m_ClientSocket != null) 
			{
			 // close our socket connection; a connection the peer has already reset cannot be
			 // shut down, but is still closed, and only once
			 try
			 {
			  m_ClientSocket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
			 }
			 catch (SocketException)
			 {
			 }
			 m_ClientSocket.Close();
			 // Clearing the field makes a second close() do nothing.
			 m_ClientSocket = null;
			}
		}
		// interface for NewOutputChannel
		public long start()
		{
    	    if (m_ClientSocket == null)
    	        return -1;
			m_bRunning = true;		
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
			// The message must be non-empty, since indexing the last character of "" throws; "abc"
			// becomes "abc\n".
			if(message[message.Length-1] != '\n')
			{
				message += "\n";
			}
			byte[] temp = System.Text.Encoding.ASCII.GetBytes(message);
    		// Returns the number of bytes handed to the socket; ASCII encoding turns any non-ASCII
    		// character into '?'.
    		return m_ClientSocket.Send(temp,0,temp.Length,SocketFlags.None);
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
			// Only the type is recorded; the socket and flags are not written.
			info.SetType(typeof(TCPClient));
		} 

	}
}
