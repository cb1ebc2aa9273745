/*
 * Extends the CommLine line settings with display and line-splitting options, all as public
 * fields: hex display, breaking on a chosen ASCII character (NULL by default), and a
 * characters-per-line count. LoadFromXML reads a stored instance through the base loader, passing
 * this type so that the result can be cast back.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using JH.CommBase;

namespace Service
{
	/// <summary>
	/// Common serial port settings
	/// </summary>
	
	[Serializable()] 
	
	public class SerialInterfaceSettings : CommLine.CommLineSettings,System.Runtime.Serialization.ISerializable
	{
        public bool showAsHex = false;
        public bool breakLineOnChar = false;
		public CommBase.ASCII lineBreakChar = CommBase.ASCII.NULL;
		public int charsInLine = 0;
			
		//constructor
		public SerialInterfaceSettings():base()
		{
		}
		// static functions
		static public SerialInterfaceSettings LoadFromXML(Stream s)
		{
			// The cast throws InvalidCastException if the base loader returns an object of another
			// type.
			return (SerialInterfaceSettings)CommBase.CommBaseSettings.LoadFromXML(s, typeof(SerialInterfaceSettings));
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
			info.SetType(typeof(SerialInterfaceSettings));
		} 


	} 
}
