/*
 * Runs a CommLine serial line from a SerialInterfaceSettings object, which the base class reads
 * through CommSettings. Assigning settings through the property, setSettings or the settings
 * constructor calls Setup right away. The default constructor only builds COM1, 9600 baud,
 * no-handshake defaults. open() calls Setup with the current settings before the base Open, so
 * settings replaced without Setup still take effect there. Received lines arrive in OnRxLine,
 * which derived classes override.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using JH.CommBase;

namespace Service
{
	/// <summary>
	/// Description of SerialInterfaceLine.
	/// </summary>
	[Serializable]
	public class SerialInterfaceLine : CommLine,System.Runtime.Serialization.ISerializable
	{
		SerialInterfaceSettings m_Settings =null;
		
		public SerialInterfaceLine()
		{
			// create Default setting assuming connection to RS232
			m_Settings = new SerialInterfaceSettings();
			m_Settings.SetStandard("COM1:", 9600, Handshake.none);
		}
		
		public SerialInterfaceLine(SerialInterfaceSettings settings)
		{
			m_Settings = settings;
			Setup( m_Settings );
		}

		public SerialInterfaceSettings settings
		{
			get{
					return m_Settings;
				}
			set{
					m_Settings = value;
					Setup( m_Settings );
				}
		}

		public SerialInterfaceSettings getSettings()
		{
			return m_Settings;
		}
		
		public void setSettings(SerialInterfaceSettings settings)
		{
			m_Settings = settings;
			Setup( m_Settings );
		}
		
		/// <summary>
		/// The base class pulls its configuration from here, so whatever m_Settings holds is what
		/// the next Setup or Open uses.
		/// </summary>
		override protected CommBase.CommBaseSettings CommSettings() 
		{
		   // Return reference to settings class
			return m_Settings;
		}   

		override protected void OnRxLine(String data)
		{
			Console.WriteLine("Line: "+data);
			
		}
		
		public void dumpSettings() 
		{
			Console.WriteLine("Port:     "+m_Settings.port);
			Console.WriteLine("Baud:     "+m_Settings.baudRate);
		}
		public void open()
		{
			setSettings(m_Settings);

			dumpSettings();

			Open();   
		}
		
		public void close() 
		{
			Close();
		}

		public void showSettingsDialog() 
		{
			SettingsForm settingsForm = new SettingsForm(m_Settings);
			// The settings are replaced only on OK, and Setup is not called here, so the change
			// takes effect at the next open().
			if(settingsForm.ShowDialog()==DialogResult.OK)
			{
				m_Settings = settingsForm.getSettings();
			}
			settingsForm.Dispose();
		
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
			// Only the type is recorded; the settings object is not written.
			info.SetType(typeof(SerialInterfaceLine));
		} 

	}
}
