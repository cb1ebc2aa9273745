/*
 * Sends text lines as UDP datagrams to a multicast group and port, from a socket bound to a chosen
 * local address. start() creates and configures the socket through JoinMulticastGroup and returns
 * -1 if that failed. send() makes sure the text ends in a newline and passes it to
 * BroadcastMessage as ASCII bytes. stop() clears the running flag and closes the socket. setTTL
 * must come before start(), because the TTL is applied only while the socket is being configured.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Service
{
	/// <summary>
	/// Description of MulticastSender.
	/// </summary>
	[Serializable]
	public class MulticastSender : INewOutputChannel, System.Runtime.Serialization.ISerializable
	{
		private int mcastPort;
		private Socket mcastSocket;
		private MulticastOption mcastOption;
		private IPAddress mcastAddress = null;
		private IPAddress localIPAddr = null;
		/// <summary>
		/// Multicast hop limit, 1 by default; it is read only in JoinMulticastGroup, so a change
		/// takes effect at the next start().
		/// </summary>
		private int m_TTL = 1;
		private bool m_bRunning=false;
		
    	/// <summary>
    	/// IPAddress.Parse throws FormatException on text that is not a literal address, so host
    	/// names are not accepted by this constructor.
    	/// </summary>
    	public MulticastSender(string ip, int port, string localip)
    	{
        	mcastAddress = IPAddress.Parse(ip);
        	mcastPort    = port;
        	localIPAddr  = IPAddress.Parse(localip);
    	}
    	public MulticastSender(IPAddress ip, int port, IPAddress localip)
    	{
        	mcastAddress = ip;   	    
        	mcastPort    = port;  
        	localIPAddr  = localip;    	    
    	}
	
    	private void MulticastOptionProperties()
    	{
        	System.Console.WriteLine("Current multicast group is: " + mcastOption.Group);
        	System.Console.WriteLine("Current multicast local address is: " + mcastOption.LocalAddress);
   	}
	public void setTTL(int ttl)
	{
		m_TTL = ttl;
	}
	
	
    	public void JoinMulticastGroup()
    	{
        try
        {
            mcastSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            IPEndPoint localEndPoint = new IPEndPoint(localIPAddr, 0);
            
            // Port 0 lets the system pick a free local port, and binding to localIPAddr selects
            // the interface that the datagrams leave from.
            mcastSocket.Bind(localEndPoint);
            
            MulticastOption mcastOption = new MulticastOption(mcastAddress, localIPAddr);
            // IPMulticast Options senden
            mcastSocket.SetSocketOption(SocketOptionLevel.IP, 
                                        SocketOptionName.AddMembership,
                                        mcastOption);
	    mcastSocket.SetSocketOption(SocketOptionLevel.IP,
					SocketOptionName.MulticastTimeToLive,
					m_TTL);
        }
        catch (Exception e)
        {
            // On any failure the socket is closed and cleared, and start() uses that cleared
            // socket to return -1.
            close();
            mcastSocket = null;
            System.Console.WriteLine("\n"+e.ToString());
        }
   	}

    	
    	private int BroadcastMessage(string message)
    	{
        	byte[] msg = Encoding.ASCII.GetBytes(message);
		int iResult = 0;
        	try
        	{
            	// IP-EndPoint ist eine Kombination aus Adresse und Port
            	IPEndPoint mcastEndPoint = new IPEndPoint(mcastAddress, mcastPort);
            
            	// SendTo returns the number of bytes sent. If start() failed, mcastSocket is null,
            	// the exception is caught below, and the result stays 0.
            	iResult = mcastSocket.SendTo(msg, mcastEndPoint);
				 
            	System.Console.WriteLine("Multicast data sent.....");
        	}
        	catch (Exception e)
        	{
            	System.Console.WriteLine("\n"+e.ToString());
        	}
			return iResult;
    	}
    	
    	public void close()
    	{
        	// Socket schließen
        	if (mcastSocket != null)
        	{
            	mcastSocket.Close();
        	}
    	}

		// interface for NewOutputChannel
		public long start()
		{
			// start multicast for existing IP
			JoinMulticastGroup();
			if (mcastSocket == null)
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
			// The message must be non-empty, since for "" the index is -1 and an exception is
			// thrown. "abc" becomes "abc\n", while "abc\n" is sent unchanged.
			if(message[message.Length-1] != '\n')
			{
				message += "\n";
			}
			return BroadcastMessage(message );
			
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
			// Only the type is recorded; no field values such as the address, port or TTL are
			// written.
			info.SetType(typeof(MulticastSender));
		} 

	}
}
