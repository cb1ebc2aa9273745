using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.IO;
using System.Threading;

namespace Service
{
	/// <summary>
	/// Description of TcpServer.
	/// </summary>
	[Serializable]
	public class TCPServer : INewInputChannel, System.Runtime.Serialization.ISerializable
	{
		// local data member	
		public static IPAddress DEFAULT_SERVER = IPAddress.Parse("127.0.0.1");
    	/// <summary>
    	/// Also used by TCPClient for its defaults, so changing them changes both ends.
    	/// </summary>
    	public static int DEFAULT_PORT = 31001;
    	public static IPEndPoint DEFAULT_IP_END_POINT = 
		                        new IPEndPoint(DEFAULT_SERVER, DEFAULT_PORT);
		private inputDataHandler m_inputDataHandler;
    	private TcpListener m_server = null;
	    /// Flag specifying that server should stop working
    	private bool m_stopServer = false;
    	/// Flag specifying that deleted TCPSocketListener should be
    	/// purged from memory  
    	private bool m_stopPurging = false; 
    	// Server thread and purging thread
 	   private Thread m_serverThread=null, m_purgingThread = null;
   		// ArrayList of all listeners
	    private ArrayList m_socketListenersList = null;

	    public TCPServer()
    	{
        	Init(DEFAULT_IP_END_POINT);
    	}
	    public TCPServer(IPAddress serverIP)
    	{
        	Init(new IPEndPoint(serverIP, DEFAULT_PORT));
    	}
	    public TCPServer(int port)
    	{
        	Init(new IPEndPoint(DEFAULT_SERVER, port));
    	}
	    public TCPServer(IPAddress serverIP, int port)
    	{
        	Init(new IPEndPoint(serverIP, port));
    	}
   		/// <summary>
   		/// Only the first resolved address is used. A resolution error throws from here, outside
   		/// the catch in Init.
   		/// </summary>
   		public TCPServer(String hostname, int port)
    	{
        	IPHostEntry hostInfo = Dns.Resolve(hostname);
        	IPAddress    serverIP = hostInfo.AddressList[0];
        	Init(new IPEndPoint(serverIP, port));
    	}
    	public TCPServer(IPEndPoint ipNport)
    	{
        	Init(ipNport);
    	}
    	/// <summary>
    	/// Stops the threads on finalization when stop() was never called after start().
    	/// </summary>
    	~TCPServer()
    	{
	        StopServer();
   		}
   		/// <summary>
   		/// Writes host name, aliases and addresses of localhost to the console.
   		/// </summary>
   		public static void dumpAddresses()
   		{
       		IPHostEntry hostInfo = Dns.Resolve("localhost");
       		// Get the addresses
       		IPAddress[] addresses = hostInfo.AddressList;
       		// Get the alternate names which point to this host
       		String[] aliases = hostInfo.Aliases;
       		// Write the host name (cannonical name of the host)
       		Console.WriteLine("Host name : " + hostInfo.HostName);
       		// Write the aliases
       		Console.WriteLine("\nAliases : ");
       		for(int index=0; index < aliases.Length; index++)
           		Console.WriteLine(aliases[index]);
       		// Write IP addresses for this host
       		Console.WriteLine("\nIP Address list :");
       		for(int index=0; index < addresses.Length; index++)
           		Console.WriteLine(addresses[index]);
   		}	

    	/// <summary>
    	/// Creating the TcpListener does not bind the port; binding happens in StartServer. Any
    	/// failure here, including creating the store directory, leaves m_server null, so start()
    	/// then starts nothing.
    	/// </summary>
    	private void Init(IPEndPoint ipNport)
    	{
        	try
        	{
            	m_server = new TcpListener(ipNport);
            
            	// Ensure that the storing location of the file exists
            	DirectoryInfo storeLoc = new DirectoryInfo(
                                TCPSocketListener.DEFAULT_FILE_STORE_LOC);
            	if (!storeLoc.Exists)
			{
                 	Directory.CreateDirectory(TCPSocketListener.DEFAULT_FILE_STORE_LOC);
    			}
        	}
        	catch(Exception)
        	{
           		m_server = null;
        	}
    	}
    	/// <summary>
    	/// The list must exist before either thread runs, since both of them lock on it.
    	/// </summary>
    	private void StartServer()
    	{
        	if (m_server != null)
        	{
            	// Allocate the ArrayList object 
            	m_socketListenersList = new ArrayList();
            	// A server stopped before runs again
            	m_stopServer = false;
            	m_stopPurging = false;
            	// Start the Server Thread
            	m_server.Start();
            	m_serverThread = new Thread(new ThreadStart(ServerThreadStart));
				m_serverThread.Name = "TCPServer";
				m_serverThread.IsBackground = true;
            	m_serverThread.Start();
            	// Start the Purging thread
            	m_purgingThread = new Thread(new ThreadStart(PurgingThreadStart));
            	m_purgingThread.Priority = ThreadPriority.Lowest;
            	m_purgingThread.Name = "PurgingTCPServer";
            	m_purgingThread.IsBackground = true;
            	m_purgingThread.Start();
        	}
    	}
    	/// <summary>
    	/// Order matters. First set the flag, then call Stop so the blocking AcceptSocket throws
    	/// and the loop sees the flag. Only after both threads have ended are the client listeners
    	/// stopped.
    	/// </summary>
    	private void StopServer()
    	{
        if (m_server != null && m_serverThread != null)
        {
            // Stop Server thread
            m_stopServer = true;
            // This interrupts the blocking call AcceptSocket
			m_server.Stop();
            // Wait till 1 sec for the thread to terminate
            m_serverThread.Join(1000);
            if (m_serverThread.IsAlive)
    			m_serverThread.Abort();
				m_serverThread = null;
            // Stop Purging thread
            m_stopPurging = true;
            // Wait till 1 sec for the thread to terminate
            m_purgingThread.Join(1000);
            if (m_purgingThread.IsAlive)
    			m_purgingThread.Abort();
				m_purgingThread = null;
            // The listener is kept: Stop frees the port, and the next start() listens again.
            StopAllSocketListeners();
        }
    	}
    	/// <summary>
    	/// Needs the list created by StartServer and clears it to null afterwards.
    	/// </summary>
    	private void StopAllSocketListeners()
    	{
        	for(int index=0; index < m_socketListenersList.Count; index++)
           		((TCPSocketListener)(m_socketListenersList[index])).StopSocketListener();
        		m_socketListenersList.Clear();
        		m_socketListenersList = null;
    	}
    
   		private void ServerThreadStart()
    	{
        	Socket clientSocket = null;
        	TCPSocketListener newListener = null;
        	while(!m_stopServer)
        	{
           		try{
                	// Blocks until a client connects. Each connection gets its own
                	// TCPSocketListener, which is given this server.
                	clientSocket = m_server.AcceptSocket();
                	newListener = new TCPSocketListener(clientSocket,this);
                	// The following code segment adds newListener to 
                	// m_socketListenersList synchronizing the access with the 
                	// Purging thread
                	lock(m_socketListenersList)
                	{
                    	m_socketListenersList.Add(newListener);
                	}
                	newListener.StartSocketListener();
				}
            	catch(SocketException)
            	{	// we land here when the TCPserver is closed
					// Any SocketException ends the accept loop for good, not only the one caused
					// by Stop().
					m_stopServer=true;
            	}
        	}
    	}    	
    	/// <summary>
    	/// Every 10 s, stops and removes listeners that report themselves marked for deletion.
    	/// Because of the 10 s sleep, the 1 s join in StopServer usually times out and this thread
    	/// is aborted.
    	/// </summary>
    	private void PurgingThreadStart()
    	{
        	while(!m_stopPurging)
        	{    
            	ArrayList deletedSockets = new ArrayList();
           		lock(m_socketListenersList)
            	{
                	foreach(TCPSocketListener soc in m_socketListenersList)    
                	{
                    	// if marked for deletion
                    	if(soc.IsMarkedForDeletion())
                    	{
                        	deletedSockets.Add(soc);
                        	soc.StopSocketListener();
                    	}
                	}     
                	// Removal happens after the foreach, because changing an ArrayList while
                	// enumerating it throws.
                	for(int i=0; i < deletedSockets.Count; i++)
                    	m_socketListenersList.Remove(deletedSockets[i]);
            	}
            	deletedSockets = null;
            	// put to Sleep for 10 seconds for next purging iteration to occur
            	Thread.Sleep(10000);
        	}
    	}	
		//////////////////////////////////////////////////
		// inputDataEvent handling
		//////////////////////////////////////////////////
		
		public event inputDataHandler inputDataEvent
		{
			// Synchronized accessors lock on the instance, so handlers added or removed from
			// different threads do not overwrite each other.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			   add {m_inputDataHandler = (inputDataHandler)Delegate.Combine(m_inputDataHandler, value);}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			   remove {m_inputDataHandler = (inputDataHandler)Delegate.Remove(m_inputDataHandler, value);}
		}
				
		/// <summary>
		/// Handlers run synchronously on whichever thread calls this.
		/// </summary>
		public void fireInputDataChanged(string newdata)
		
		{
			if (m_inputDataHandler != null) m_inputDataHandler(newdata);
		}
		
		// interface for INewInputChannel
		public long start()
		{
			// Returns 0 even when Init failed and no listener exists.
			StartServer();
			return 0;
		}
		public long stop()
		{
			StopServer();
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
			info.SetType(typeof(TCPServer));
		} 

	}
}
