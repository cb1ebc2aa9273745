/*
 * Lets the user pick one output channel (COM port, file, HTTP, TCP or multicast), edit its
 * parameters, switch it online or offline, and hand the result back as an OutputChannel. The combo
 * box index is cast straight to Channel.ChannelType, so the code relies on index i matching
 * ChannelType value i. Each type keeps its parameters in its own field; initialize seeds them from
 * Channel defaults, and setChannel can overwrite them from an existing channel. StatusButton_Click
 * calls one change*Status method, which builds or stops the writer and then calls setOnlineStatus
 * or setOfflineStatus. getOutputChannel packs the currently selected type, its object, its
 * parameters and its running state.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Windows.Forms;
using Channel;

namespace GPS_Splitter
{
	/// <summary>
	/// Used as a modal dialog: OkButton and CancelButton only set DialogResult, so the caller reads
	/// the choice afterwards through getOutputChannel or the getters.
	/// </summary>
	public class OutputChannelForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label StatusLabel;
		private System.Windows.Forms.PictureBox StatusPictureBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button StatusButton;
		private System.Windows.Forms.Button SettingsButton;
		private System.Windows.Forms.GroupBox OutputGroupBox;
		private System.Windows.Forms.RichTextBox OutputRichTextBox;
		private System.Windows.Forms.ComboBox OutputComboBox;
		private System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.Button CancelButton;

		// serial interface
		private Service.SerialInterfaceWriter m_CommWriter = null;

		// file writer
		private Service.FileWriter m_FileWriter = null;

		// tcp client
		private Service.TCPClient m_TCPClient = null;

		// udp multicast sender
		private Service.MulticastSender m_MulticastSender = null;

		// http client
		private Service.HTTPClient m_HTTPClient = null;

		// parameter for file output
		Channel.FileParameter m_OutputFileParameter;

		// parameter for tcp server
		Channel.TCPParameter m_TCPClientParameter;

		// parameter for multicast sender
		Channel.MulticastParameter m_MulticastSenderParameter;

		// parameter for http client
		Channel.HTTPParameter m_HTTPClientParameter;

		// boolean variable if this outputchannel is used for reading/waiting for data
		private bool m_bOnline = false;
		private System.ComponentModel.Container components = null;

		public OutputChannelForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must follow InitializeComponent, because it fills the combo box and text box that
			// are created there.
			initialize();
		}

		/// <summary>
		/// Only the serial writer is created up front, so m_CommWriter is never null after
		/// construction. The TCP, multicast, HTTP and file objects stay null until their channel is
		/// started or setChannel supplies them.
		/// </summary>
		private void initialize()
		{
			// initialize comm writer with defaulr parameters
			m_CommWriter = new Service.SerialInterfaceWriter();

			// add channel names to combobox
			OutputComboBox.Items.AddRange(new object [] { SplitterForm.COM,SplitterForm.FILE,SplitterForm.HTTP,SplitterForm.TCP,SplitterForm.MULTICAST });
			// Setting SelectedIndex raises SelectedIndexChanged, which redraws the text box before
			// the parameter fields below are filled. The call after them redraws it again with the
			// loaded values.
			OutputComboBox.SelectedIndex = (int) Channel.Channel.getDefaultChannelType();

			m_TCPClientParameter = Channel.Channel.getDefaultTCPParameter();
			m_MulticastSenderParameter = Channel.Channel.getDefaultMulticastParameter();
			m_HTTPClientParameter = Channel.Channel.getDefaultHTTPParameter();

			m_OutputFileParameter = Channel.Channel.getDefaultFileParameter();
			
			// display channel parameter in textbox
			setParameterTextBox();
		}

		/// <summary>
		/// Loads an existing channel into the form. The parameters are copied into the field for
		/// the channel's type, and the form switches to online only when that channel's object
		/// exists and reports isRunning. The form is never set offline here, so it keeps its
		/// current state otherwise.
		/// </summary>
		public void setChannel(OutputChannel channel)
		{
			// This raises SelectedIndexChanged while the old parameters are still in place; the
			// final setParameterTextBox call shows the loaded ones.
			OutputComboBox.SelectedIndex = (int)channel.m_ChannelType;
			switch (OutputComboBox.SelectedIndex)
			{
				case (int) Channel.ChannelType.COMPort:
					// A null m_Channel passes the cast. A COM channel that was never started can
					// therefore arrive without a writer, and one is then created so that the
					// settings can be applied to it.
					m_CommWriter = (Service.SerialInterfaceWriter) channel.m_Channel;
					if (m_CommWriter == null)
					{
						m_CommWriter = new Service.SerialInterfaceWriter();
					}
					// COM settings live inside the writer itself, not in a separate parameter
					// field. That is why they are applied to the writer even when it is already
					// running.
					m_CommWriter.setSettings((Service.SerialInterfaceSettings) channel.m_Parameter);
					if (m_CommWriter.isRunning())
					{
						setOnlineStatus();
					}
				break;

				case (int) Channel.ChannelType.TCP:
					m_TCPClientParameter = (Channel.TCPParameter) channel.m_Parameter;
					m_TCPClient = (Service.TCPClient) channel.m_Channel;
					if (m_TCPClient != null && m_TCPClient.isRunning())
					{
						setOnlineStatus();
					}
				break;

				case (int) Channel.ChannelType.Multicast:
					m_MulticastSenderParameter = (Channel.MulticastParameter) channel.m_Parameter;
					m_MulticastSender = (Service.MulticastSender) channel.m_Channel;
					if (m_MulticastSender != null && m_MulticastSender.isRunning())
					{
						setOnlineStatus();
					}
				break;

				case (int) Channel.ChannelType.HTTP:
					m_HTTPClientParameter = (Channel.HTTPParameter) channel.m_Parameter;
					m_HTTPClient = (Service.HTTPClient) channel.m_Channel;
					if (m_HTTPClient != null && m_HTTPClient.isRunning())
					{
						setOnlineStatus();
					}
				break;

				case (int) Channel.ChannelType.File:
					m_OutputFileParameter = (Channel.FileParameter) channel.m_Parameter;
					m_FileWriter = (Service.FileWriter) channel.m_Channel;
					if (m_FileWriter != null && m_FileWriter.isRunning())
					{
						setOnlineStatus();
					}
				break;
			}
			// display channel parameter in textbox
			setParameterTextBox();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OutputChannelForm));
			this.OutputGroupBox = new System.Windows.Forms.GroupBox();
			this.StatusLabel = new System.Windows.Forms.Label();
			this.StatusPictureBox = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.OutputRichTextBox = new System.Windows.Forms.RichTextBox();
			this.OutputComboBox = new System.Windows.Forms.ComboBox();
			this.StatusButton = new System.Windows.Forms.Button();
			this.SettingsButton = new System.Windows.Forms.Button();
			this.OkButton = new System.Windows.Forms.Button();
			this.CancelButton = new System.Windows.Forms.Button();
			this.OutputGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// OutputGroupBox
			// 
			this.OutputGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.StatusLabel,
																						 this.StatusPictureBox,
																						 this.label1,
																						 this.OutputRichTextBox,
																						 this.OutputComboBox,
																						 this.StatusButton,
																						 this.SettingsButton});
			this.OutputGroupBox.Location = new System.Drawing.Point(24, 24);
			this.OutputGroupBox.Name = "OutputGroupBox";
			this.OutputGroupBox.Size = new System.Drawing.Size(472, 152);
			this.OutputGroupBox.TabIndex = 18;
			this.OutputGroupBox.TabStop = false;
			this.OutputGroupBox.Text = "Outputchannel data";
			// 
			// StatusLabel
			// 
			this.StatusLabel.Location = new System.Drawing.Point(96, 104);
			this.StatusLabel.Name = "StatusLabel";
			this.StatusLabel.Size = new System.Drawing.Size(40, 23);
			this.StatusLabel.TabIndex = 22;
			this.StatusLabel.Text = "Offline";
			// 
			// StatusPictureBox
			// 
			this.StatusPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("StatusPictureBox.Image")));
			this.StatusPictureBox.Location = new System.Drawing.Point(64, 104);
			this.StatusPictureBox.Name = "StatusPictureBox";
			this.StatusPictureBox.Size = new System.Drawing.Size(16, 24);
			this.StatusPictureBox.TabIndex = 21;
			this.StatusPictureBox.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 104);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 23);
			this.label1.TabIndex = 20;
			this.label1.Text = "Status:";
			// 
			// OutputRichTextBox
			// 
			this.OutputRichTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.OutputRichTextBox.BackColor = System.Drawing.Color.LightGray;
			this.OutputRichTextBox.DetectUrls = false;
			this.OutputRichTextBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.OutputRichTextBox.HideSelection = false;
			this.OutputRichTextBox.Location = new System.Drawing.Point(224, 24);
			this.OutputRichTextBox.Name = "OutputRichTextBox";
			this.OutputRichTextBox.ReadOnly = true;
			this.OutputRichTextBox.ShowSelectionMargin = true;
			this.OutputRichTextBox.Size = new System.Drawing.Size(232, 104);
			this.OutputRichTextBox.TabIndex = 19;
			this.OutputRichTextBox.Text = "";
			// 
			// OutputComboBox
			// 
			this.OutputComboBox.Location = new System.Drawing.Point(16, 32);
			this.OutputComboBox.Name = "OutputComboBox";
			this.OutputComboBox.Size = new System.Drawing.Size(184, 21);
			this.OutputComboBox.TabIndex = 15;
			this.OutputComboBox.SelectedIndexChanged += new System.EventHandler(this.OutputComboBox_SelectedIndexChanged);
			// 
			// StatusButton
			// 
			this.StatusButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.StatusButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.StatusButton.Location = new System.Drawing.Point(16, 64);
			this.StatusButton.Name = "StatusButton";
			this.StatusButton.TabIndex = 14;
			this.StatusButton.TabStop = false;
			this.StatusButton.Tag = "0";
			this.StatusButton.Text = "Offline";
			this.StatusButton.Click += new System.EventHandler(this.StatusButton_Click);
			// 
			// SettingsButton
			// 
			this.SettingsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.SettingsButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.SettingsButton.Location = new System.Drawing.Point(104, 64);
			this.SettingsButton.Name = "SettingsButton";
			this.SettingsButton.TabIndex = 13;
			this.SettingsButton.TabStop = false;
			this.SettingsButton.Text = "Settings";
			this.SettingsButton.Click += new System.EventHandler(this.SettingsButton_Click);
			// 
			// OkButton
			// 
			this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.OkButton.Location = new System.Drawing.Point(40, 200);
			this.OkButton.Name = "OkButton";
			this.OkButton.TabIndex = 23;
			this.OkButton.TabStop = false;
			this.OkButton.Tag = "0";
			this.OkButton.Text = "Ok";
			// 
			// CancelButton
			// 
			this.CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.CancelButton.Location = new System.Drawing.Point(136, 200);
			this.CancelButton.Name = "CancelButton";
			this.CancelButton.TabIndex = 24;
			this.CancelButton.TabStop = false;
			this.CancelButton.Tag = "0";
			this.CancelButton.Text = "Cancel";
			// 
			// OutputChannelForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(528, 254);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.CancelButton,
																		  this.OutputGroupBox,
																		  this.OkButton});
			this.Name = "OutputChannelForm";
			this.Text = "Please choose an OutputChannel";
			this.OutputGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Rewrites the read-only text box for the selected type from the current parameter fields.
		/// For an index outside the known types, such as -1 when nothing is selected, the box is
		/// left empty.
		/// </summary>
		private void setParameterTextBox()
		{
			OutputRichTextBox.Clear();
			switch (OutputComboBox.SelectedIndex)
			{
				case (int) Channel.ChannelType.COMPort:
					 // set text for comm port settings
					OutputRichTextBox.AppendText("Port: " + m_CommWriter.settings.port + "\n" );
					// The serial values are read back from the writer's settings, so they show
					// whatever its own settings dialog last stored.
					OutputRichTextBox.AppendText("Baud: " + m_CommWriter.settings.baudRate + "\n" );
				break;

				case (int) Channel.ChannelType.TCP:
					OutputRichTextBox.AppendText("TCP-Address: " + m_TCPClientParameter.ip + "\n" );
					OutputRichTextBox.AppendText("TCP-Port: " + m_TCPClientParameter.port + "\n" );
				break;

				case (int) Channel.ChannelType.Multicast:
					OutputRichTextBox.AppendText("Address: " + m_MulticastSenderParameter.ip + "\n" );
					OutputRichTextBox.AppendText("Port: " + m_MulticastSenderParameter.port + "\n" );
					OutputRichTextBox.AppendText("Adapter: " + m_MulticastSenderParameter.adapter + "\n" );
					OutputRichTextBox.AppendText("Time-To-Live: " + m_MulticastSenderParameter.TTL + "\n" );
				break;

				case (int) Channel.ChannelType.HTTP:
					OutputRichTextBox.AppendText("Address: " + m_HTTPClientParameter.ip + "\n" );
					OutputRichTextBox.AppendText("Port: " + m_HTTPClientParameter.port + "\n" );
					OutputRichTextBox.AppendText("POST-Parameter: " + m_HTTPClientParameter.postparameter + "\n" );
					OutputRichTextBox.AppendText("URL: " + m_HTTPClientParameter.url + "\n" );
				break;

				case (int) Channel.ChannelType.File:
					// No trailing newline, because the file channel shows only one line.
					OutputRichTextBox.AppendText("Filename: " + m_OutputFileParameter.filename);
				break;

				default:
				return;
			}
		}

		/// <summary>
		/// Edits the parameters of the selected type. The TCP, multicast and HTTP dialogs are
		/// seeded with the current values, and their results are copied back only on OK. This
		/// button is disabled while the channel is online, so a running writer never sees these
		/// changes.
		/// </summary>
		private void SettingsButton_Click(object sender, System.EventArgs e)
		{
			switch (OutputComboBox.SelectedIndex)
			{
				case (int) Channel.ChannelType.COMPort:
					// The serial writer shows and stores its own settings, so this form has
					// nothing to copy back.
					m_CommWriter.showSettingsDialog();
				break;

				case (int) Channel.ChannelType.TCP:
				{
					TCPSocketForm form = new TCPSocketForm();
					form.setIP(m_TCPClientParameter.ip);
					form.setPort(m_TCPClientParameter.port);
					if (form.ShowDialog() == DialogResult.OK)
					{
						m_TCPClientParameter.ip = form.getIP();
						m_TCPClientParameter.port = form.getPort();
					}
					// Forms shown with ShowDialog are not disposed when they close, so each dialog
					// is disposed here after its values are read.
					form.Dispose();
				}
				break;

				case (int) Channel.ChannelType.Multicast:
				{
					BroadcastSocketForm form = new BroadcastSocketForm();
					form.setIP(m_MulticastSenderParameter.ip);
					form.setPort(m_MulticastSenderParameter.port);
					form.setAdapter(m_MulticastSenderParameter.adapter);
					form.setTTL(m_MulticastSenderParameter.TTL);
					if (form.ShowDialog() == DialogResult.OK)
					{
						m_MulticastSenderParameter.ip = form.getIP();
						m_MulticastSenderParameter.port = form.getPort();
						m_MulticastSenderParameter.adapter = form.getAdapter();
						m_MulticastSenderParameter.TTL = form.getTTL();
					}
					form.Dispose();
				}
				break;

				case (int) Channel.ChannelType.HTTP:
				{
					HTTPClientForm form = new HTTPClientForm();
					form.setIP(m_HTTPClientParameter.ip);
					form.setPort(m_HTTPClientParameter.port);
					form.setPostParameter(m_HTTPClientParameter.postparameter);
					form.setURL(m_HTTPClientParameter.url);
					if (form.ShowDialog() == DialogResult.OK)
					{
						m_HTTPClientParameter.ip = form.getIP();
						m_HTTPClientParameter.port = form.getPort();
						m_HTTPClientParameter.postparameter = form.getPostParameter();
						m_HTTPClientParameter.url = form.getURL();
					}
					form.Dispose();
				}
				break;

				case (int) Channel.ChannelType.File:
				{
					OpenFileDialog openFileDialog1 = new OpenFileDialog();
					// The output file may not exist yet, so a new name can be typed. The filter
					// accepts every file name.
					openFileDialog1.CheckFileExists = false;
					openFileDialog1.ReadOnlyChecked = true;
					openFileDialog1.Filter = "NMEA Files|*.*";
					openFileDialog1.Title = "Select a NMEA-Output file";
				
					if (openFileDialog1.ShowDialog() == DialogResult.OK)
					{
						m_OutputFileParameter.filename = openFileDialog1.FileName;
					}
				}
				break;
			}
			// Runs after OK and after cancel alike, so the box always matches the stored
			// parameters.
			setParameterTextBox();
		}

		private void OutputComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			setParameterTextBox();
		}

		/// <summary>
		/// Returns the raw combo index, which is -1 when nothing is selected.
		/// </summary>
		public int getType()
		{
			return OutputComboBox.SelectedIndex;
		}

		/// <summary>
		/// Builds a new OutputChannel on each call. m_bOnline is true only when the type's object
		/// exists and reports isRunning. m_Name is the port for COM and the file name for files.
		/// For TCP, multicast and HTTP it is ip, a colon and port; for example, port 4000 gives a
		/// name ending in ":4000".
		/// </summary>
		public OutputChannel getOutputChannel()
		{
			OutputChannel oc = new OutputChannel();
			oc.m_bOnline = false;
			oc.m_ChannelType = (Channel.ChannelType) getType();
			switch (oc.m_ChannelType)
			{
				case Channel.ChannelType.COMPort:
					// Never null here, since initialize and setChannel always leave a serial
					// writer, so the null check below always passes for COM.
					oc.m_Channel = getCOMObject();
					oc.m_Name = m_CommWriter.settings.port;
					if (oc.m_Channel != null)
					{
						oc.m_bOnline = m_CommWriter.isRunning();
					}
					oc.m_Parameter = m_CommWriter.getSettings();
				break;

				case Channel.ChannelType.TCP:
					oc.m_Channel = getTCPClient();
					oc.m_Name = m_TCPClientParameter.ip + ":" + m_TCPClientParameter.port;
					if (oc.m_Channel != null)
					{
						oc.m_bOnline = getTCPClient().isRunning();
					}
					oc.m_Parameter = getTCPParameter();
				break;

				case Channel.ChannelType.Multicast:
					oc.m_Channel = getMulticastSender();
					oc.m_Name = m_MulticastSenderParameter.ip + ":" + m_MulticastSenderParameter.port;
					if (oc.m_Channel != null)
					{
						oc.m_bOnline = getMulticastSender().isRunning();
					}
					oc.m_Parameter = getMulticastParameter();
				break;

				case Channel.ChannelType.HTTP:
					oc.m_Channel = getHTTPClient();
					// The HTTP name uses ip and port, while changeHTTPStatus builds the client
					// from url and postparameter only.
					oc.m_Name = m_HTTPClientParameter.ip + ":" + m_HTTPClientParameter.port;
					if (oc.m_Channel != null)
					{
						oc.m_bOnline = getHTTPClient().isRunning();
					}
					oc.m_Parameter = getHTTPParameter();
				break;

				case Channel.ChannelType.File:
					oc.m_Channel = getFileWriter();
					oc.m_Name = m_OutputFileParameter.filename;
					oc.m_bOnline = false;
					if (oc.m_Channel != null)
					{
						oc.m_bOnline = getFileWriter().isRunning();
					} 
					oc.m_Parameter = getFileParameter();
				break;
			}
			return oc;
		}

		/// <summary>
		/// Reads the settings from the writer itself; there is no separate COM parameter field.
		/// </summary>
		public Service.SerialInterfaceSettings getCOMParameter()
		{
			return m_CommWriter.getSettings();
		}

		public Service.SerialInterfaceWriter getCOMObject()
		{
			return m_CommWriter;
		}

		public Channel.TCPParameter getTCPParameter()
		{
			return m_TCPClientParameter;
		}
		/// <summary>
		/// Null until changeTCPStatus(true) has created a client or setChannel supplied one. The
		/// same holds for the HTTP, multicast and file getters below.
		/// </summary>
		public Service.TCPClient getTCPClient()
		{
			return m_TCPClient;
		}

		public Channel.HTTPParameter getHTTPParameter()
		{
			return m_HTTPClientParameter;
		}
		public Service.HTTPClient getHTTPClient()
		{
			return m_HTTPClient;
		}

		public Channel.MulticastParameter getMulticastParameter()
		{
			return m_MulticastSenderParameter;
		}
		public Service.MulticastSender getMulticastSender()
		{
			return m_MulticastSender;
		}
		public Channel.FileParameter getFileParameter()
		{
			return m_OutputFileParameter;
		}
		public Service.FileWriter getFileWriter()
		{
			return m_FileWriter;
		}

		/// <summary>
		/// Tag "0" is what StatusButton_Click reads as offline. The icon is loaded from an embedded
		/// resource by its manifest name, so renaming the resource or the default namespace breaks
		/// this line. It re-enables type selection and settings.
		/// </summary>
		private void setOfflineStatus()
		{
			m_bOnline = false;
			StatusButton.Tag = "0";
			StatusButton.Text = SplitterForm.OFFLINE;
			StatusLabel.Text = StatusButton.Text;

			System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			Stream myStream = myAssembly.GetManifestResourceStream("GPS_Splitter.user_offline.gif");
			StatusPictureBox.Image = Image.FromStream(myStream);
			this.Text = "OutputChannel: Offline";
			OutputComboBox.Enabled = true;
			SettingsButton.Enabled = true;
		}

		/// <summary>
		/// Tag "1" marks the online state for StatusButton_Click. The combo box and settings button
		/// are locked, so the type and parameters cannot change while a writer runs.
		/// </summary>
		private void setOnlineStatus()
		{
			m_bOnline = true;
			StatusButton.Tag = "1";
			StatusButton.Text = SplitterForm.ONLINE;
			StatusLabel.Text = StatusButton.Text;

			System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			Stream myStream = myAssembly.GetManifestResourceStream("GPS_Splitter.user_online.gif");
			StatusPictureBox.Image = Image.FromStream(myStream);

			this.Text = "OutputChannel Online:";
			OutputComboBox.Enabled = false;
			SettingsButton.Enabled = false;
		}

		/// <summary>
		/// The serial writer is reused rather than recreated, unlike the other types. If start
		/// throws CommPortException, a message is shown and the status is left as it was.
		/// </summary>
		public void changeCOMStatus(bool bOnline)
		{
			if (bOnline == false)
			{
				m_CommWriter.stop();
				setOfflineStatus();
			}
			else
			{
				try
				{
					m_CommWriter.start();
					Console.WriteLine("COMWriter startet");					

					// The status follows isRunning, so a port that does not open leaves the form
					// offline.
					if (m_CommWriter.isRunning())
					{
						setOnlineStatus();
					}
					else
					{
						setOfflineStatus();
					}
				}
				catch (JH.CommBase.CommPortException ee)
				{
					this.showMessageBox(ee.Message);
				}
			}
		}

		public void changeTCPStatus(bool bOnline)
		{
			if (bOnline == false)
			{
				// Reached only from the online state (Tag "1"), which for TCP is set only after a
				// client has been created and started.
				m_TCPClient.stop();
				setOfflineStatus();
			}
			else
			{
				// IPAddress.Parse throws FormatException for an address string it cannot read. The
				// user then sees a message box and the output stays offline. A host name is not
				// resolved here.
				IPAddress address;
				try
				{
					address = IPAddress.Parse(m_TCPClientParameter.ip);
				}
				catch (FormatException ee)
				{
					this.showMessageBox(ee.Message);
					return;
				}
				// A new client is built on each start. It replaces the earlier reference, which
				// was stopped when the channel went offline.
				m_TCPClient = new Service.TCPClient(address,m_TCPClientParameter.port);
				m_TCPClient.start();
				Console.WriteLine("TCP/IP Client startet");					
				// As for COM, the status follows isRunning, so a refused connection stays offline.
				if (m_TCPClient.isRunning())
				{
					setOnlineStatus();
				}
			}
		}

		/// <summary>
		/// The group address and the adapter must both parse before any sender is built. A failure
		/// of either returns before m_MulticastSender is replaced.
		/// </summary>
		public void changeMulticastStatus(bool bOnline)
		{
			if (bOnline == false)
			{
				m_MulticastSender.stop();
				setOfflineStatus();
			}
			else
			{
				IPAddress address, adapter;
				// The adapter is also parsed as an IP address; it selects the local interface used
				// for sending. An address that cannot be read is shown as for TCP.
				try
				{
					address = IPAddress.Parse(m_MulticastSenderParameter.ip);
					adapter = IPAddress.Parse(m_MulticastSenderParameter.adapter);
				}
				catch (FormatException ee)
				{
					this.showMessageBox(ee.Message);
					return;
				}
				m_MulticastSender = new Service.MulticastSender(address, m_MulticastSenderParameter.port, adapter);
				// The TTL from the parameters is applied before start.
				m_MulticastSender.setTTL(m_MulticastSenderParameter.TTL);
				m_MulticastSender.start();
				Console.WriteLine("MulticastSender startet");					
				if (m_MulticastSender.isRunning())
				{
					setOnlineStatus();
				}
			}
		}

		/// <summary>
		/// Unlike TCP and multicast, the form is set online right after start without checking
		/// isRunning. The client gets only the URL and the POST parameter.
		/// </summary>
		public void changeHTTPStatus(bool bOnline)
		{
			if (bOnline == false)
			{
				m_HTTPClient.stop();
				setOfflineStatus();
			}
			else
			{
				m_HTTPClient = new Service.HTTPClient(m_HTTPClientParameter.url,m_HTTPClientParameter.postparameter);
				m_HTTPClient.start();
				Console.WriteLine("HTTPClient startet");					
				setOnlineStatus();
			}
		}

		/// <summary>
		/// Each start opens a new FileWriter on the chosen file name and, as for HTTP, sets the
		/// form online without checking isRunning.
		/// </summary>
		public void changeFileStatus(bool bOnline)
		{
			if (bOnline == false)
			{
				m_FileWriter.stop();
				setOfflineStatus();
			}
			else
			{
				m_FileWriter = new Service.FileWriter(m_OutputFileParameter.filename);
				m_FileWriter.start();
				Console.WriteLine("Filewriter startet");
				setOnlineStatus();
			}

		}

		/// <summary>
		/// Tag "1" means the channel is online, so a click asks for offline; any other Tag asks for
		/// online. The request goes to the change method for the selected type.
		/// </summary>
		private void StatusButton_Click(object sender, System.EventArgs e)
		{
			bool bOnline = true;
			// offline now
			if (StatusButton.Tag.ToString()== "1")
			{
				bOnline = false;
			}

			switch (OutputComboBox.SelectedIndex)
			{
				case (int) Channel.ChannelType.COMPort:
					changeCOMStatus(bOnline);
				break;

				case (int) Channel.ChannelType.TCP:
					changeTCPStatus(bOnline);
				break;

				case (int) Channel.ChannelType.Multicast:
					changeMulticastStatus(bOnline);
				break;

				case (int) Channel.ChannelType.HTTP:
					changeHTTPStatus(bOnline);
					break;

				case (int) Channel.ChannelType.File:
					changeFileStatus(bOnline);
				break;
			
				default:
					break;
			}
			// fix status
			OutputComboBox.Enabled = true;
			SettingsButton.Enabled = true;
			if (m_bOnline)
			{
				OutputComboBox.Enabled = false;
				SettingsButton.Enabled = false;
			}
		}

		/// <summary>
		/// Shown with this form as owner, so the error box stays on top of the dialog. It is used
		/// for address parse errors and COM port exceptions.
		/// </summary>
		private void showMessageBox(string message)
		{
			string caption = "Error creating OutputChannel"; 
			MessageBoxButtons button = MessageBoxButtons.OK; 
			MessageBox.Show(this,message, caption, button, MessageBoxIcon.Error);
		}
	}
}
