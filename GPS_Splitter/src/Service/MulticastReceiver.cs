/*
 * start makes a UDP socket bound to the port on all local addresses and joins the group through
 * the given adapter. It then starts a background thread that reads datagrams until stop closes the
 * socket. The close makes ReceiveFrom throw, which ends the loop, and stop waits up to a second
 * for that. setTTL has an effect only if it is called before start.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Service
{
	/// <summary>
	/// Joins a multicast group on a local adapter and hands on the line of each datagram.
	/// </summary>
	public class MulticastReceiver : INewInputChannel
	{
		private IPAddress m_Group;
		private int m_Port;
		private IPAddress m_Adapter;
		private int m_TTL = 1;
		private Socket m_Socket = null;
		private Thread m_ReceiveThread = null;

		public event inputDataHandler inputDataEvent;

		public MulticastReceiver(IPAddress group, int port, IPAddress adapter)
		{
			m_Group = group;
			m_Port = port;
			m_Adapter = adapter;
		}

		public void setTTL(int ttl)
		{
			m_TTL = ttl;
		}

		private void receive()
		{
			byte[] buffer = new byte[1024];
			EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
			try
			{
				while (true)
				{
					int size = m_Socket.ReceiveFrom(buffer, ref sender);
					// MulticastSender ends each datagram with "\n"
					string line = Encoding.ASCII.GetString(buffer, 0, size).TrimEnd('\r', '\n');
					// A datagram holding only CR and LF is empty after trimming and is dropped.
					if (line.Length > 0 && inputDataEvent != null)
						inputDataEvent(line);
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		// interface for INewInputChannel
		public long start()
		{
			m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			// ReuseAddress must be set before Bind so that other sockets on this machine can bind
			// the same port and receive the group too.
			m_Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			m_Socket.Bind(new IPEndPoint(IPAddress.Any, m_Port));
			m_Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership,
			                         new MulticastOption(m_Group, m_Adapter));
			m_Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, m_TTL);
			m_ReceiveThread = new Thread(new ThreadStart(receive));
			m_ReceiveThread.Name = "MulticastReceiver";
			m_ReceiveThread.IsBackground = true;
			m_ReceiveThread.Start();
			return 0;
		}

		public long stop()
		{
			m_Socket.Close();
			m_ReceiveThread.Join(1000);
			return 0;
		}
	}
}
