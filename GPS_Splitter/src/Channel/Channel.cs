using System;
using System.Xml.Serialization;
using Service;

namespace Channel
{
	/// <summary>
	/// Kinds of input and output channel, in the order of the forms' combo boxes.
	/// </summary>
	public enum ChannelType
	{
		COMPort,
		File,
		HTTP,
		TCP,
		Multicast
	}

	public class FileParameter
	{
		public string filename;
	}

	public class TCPParameter
	{
		public string ip;
		public int port;
	}

	public class MulticastParameter
	{
		public string ip;
		public int port;
		public string adapter;
		public int TTL;
	}

	public class HTTPParameter
	{
		public string ip;
		public int port;
		public string postparameter;
		public string url;
		public string serverroot;
	}

	/// <summary>
	/// The input channel as it is saved: its type and the parameters of every type.
	/// </summary>
	public class InputChannel
	{
		public ChannelType m_ChannelType = Channel.getDefaultChannelType();
		public FileParameter m_FileParameter;
		public HTTPParameter m_HTTPParameter;
		public MulticastParameter m_MulticastParameter;
		public TCPParameter m_TCPParameter;
		public bool m_bOnline = false;
	}

	/// <summary>
	/// An output channel: the live sender is not saved, its parameters are.
	/// </summary>
	[XmlInclude(typeof(SerialInterfaceSettings)), XmlInclude(typeof(FileParameter)), XmlInclude(typeof(HTTPParameter)),
	 XmlInclude(typeof(MulticastParameter)), XmlInclude(typeof(TCPParameter))]
	public class OutputChannel
	{
		public string m_Name;
		public ChannelType m_ChannelType;
		[XmlIgnore]
		public INewOutputChannel m_Channel;
		public object m_Parameter;
		public bool m_bOnline = false;
	}

	/// <summary>
	/// Default channel type and parameters.
	/// </summary>
	public class Channel
	{
		public static ChannelType getDefaultChannelType()
		{
			return ChannelType.COMPort;
		}

		public static TCPParameter getDefaultTCPParameter()
		{
			TCPParameter p = new TCPParameter();
			p.ip = "127.0.0.1";
			p.port = TCPServer.DEFAULT_PORT;
			return p;
		}

		public static MulticastParameter getDefaultMulticastParameter()
		{
			MulticastParameter p = new MulticastParameter();
			p.ip = "239.1.2.3";
			p.port = 4711;
			p.adapter = "127.0.0.1";
			p.TTL = 1;
			return p;
		}

		public static HTTPParameter getDefaultHTTPParameter()
		{
			HTTPParameter p = new HTTPParameter();
			p.ip = "localhost";
			p.port = 8000;
			p.postparameter = "data";
			p.url = "http://localhost:8000/";
			p.serverroot = "serverroot";
			return p;
		}

		public static FileParameter getDefaultFileParameter()
		{
			FileParameter p = new FileParameter();
			p.filename = "GPSData.gps";
			return p;
		}
	}
}
