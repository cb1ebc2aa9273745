/*
 * Runs a Windows Forms splitter that takes text lines from one selected input (serial port, file,
 * HTTP server, TCP server or multicast receiver) and forwards each line to every running output
 * channel. Each input's data handler logs the line to the monitor box through logLine, which moves
 * onto the UI thread, and then calls splitter_inputDataEvent, which sends the line to each output
 * whose channel object is running. The status button switches the selected input on or off through
 * the matching change...Status method, and a StatusButton Tag of "0" or "1" carries that state
 * between clicks. Output channels are held twice: as rows in OutputDataTable for display and in
 * m_OutputChannels keyed by name, and the add, modify and remove handlers update both. At
 * construction the input and output settings are read from two XML files, and when the form closes
 * they are written back to the same paths.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Service;
using Channel;
using JH.CommBase;

namespace GPS_Splitter
{
    public class SplitterForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// State for the key escape sequence in Form_KeyPress: inEscape is true after a '&lt;' key,
        /// and esc collects the printable characters typed until the next '&lt;' or '&gt;'.
        /// </summary>
        bool inEscape = false;
        string esc;
        /// <summary>
        /// Display strings of the five input types. They are both the InputComboBox items and the
        /// Type column text returned by typeToString, so changing one changes both.
        /// </summary>
        public static string COM = "COM Port";
        public static string FILE = "File";
        public static string HTTP = "Internet (HTTP)";
        public static string TCP = "Network (TCP or UDP Port)";
        public static string MULTICAST = "Network (Broadcast)";
        /// <summary>
        /// Status texts shown on StatusButton, on StatusLabel and in the Status column of the
        /// output table.
        /// </summary>
        public static string ONLINE = "Online";
        public static string OFFLINE = "Offline";

        // Online or Offline status of splitter associated with GPS
        bool m_bOnline = false;
        /// <summary>
        /// When true, initialize reads the saved input and output channels from the default files
        /// before the parameter box is filled.
        /// </summary>
        bool m_bLoadSettings = true;

        /// <summary>
        /// Fixed paths for the saved settings: they are read once in initialize and overwritten in
        /// SplitterForm_Closed.
        /// </summary>
        public static string DEFAULT_INPUTCHANNEL_FILE = "c:/inputchannel.xml";
        public static string DEFAULT_OUTPUTCHANNEL_FILE = "c:/outputchannel.xml";

        // Input channel
        // --------------------------------------------------------

        // Input channel
        InputChannel m_InputChannel = new InputChannel();

        // Com port input
        SerialInterfaceReader m_CommTerm = null;
        /// <summary>
        /// The settings of each input type are kept side by side, so switching the combo box does
        /// not lose them. SettingsButton_Click edits them, saveInputChannel copies them into
        /// m_InputChannel, and loadInputChannel replaces them with the stored ones.
        /// </summary>
        FileParameter m_InputFileParameter;

        // File input
        FileReader m_FileReader = null;

        // Tcp input
        TCPServer m_TCPServer = null;
        TCPParameter m_TCPServerParameter;

        // Multicast input
        MulticastReceiver m_MulticastReceiver = null;
        MulticastParameter m_MulticastReceiverParameter;

        // HTTP input
        HTTPServer m_HTTPServer = null;
        HTTPParameter m_HTTPServerParameter;

        // Output channel input
        // --------------------------------------------------------

        // Datatable output channels
        System.Data.DataTable OutputDataTable = new System.Data.DataTable("OutputDataTable");
        // Hashtable of output channels
        Hashtable m_OutputChannels = new Hashtable(); 

        // Clear textbox
        private System.Windows.Forms.Button buttonClr;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button SettingsButton;
        private System.Windows.Forms.RichTextBox textBoxR;
        private System.Windows.Forms.Button StatusButton;
        private System.Windows.Forms.GroupBox InputGroupBox;
        private System.Windows.Forms.ComboBox InputComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label StatusLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox OutputGroupBox;
        private System.Windows.Forms.DataGrid OutputDataGrid;
        private System.Windows.Forms.Button AddButton;
        private System.Windows.Forms.Button ModifyButton;
        private System.Windows.Forms.Button RemoveButton;
        private System.Windows.Forms.PictureBox StatusPictureBox;
        private System.Windows.Forms.RichTextBox InputRichTextBox;
        /// <summary>
        /// Designer container; it owns the tool tip and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        // Data set
        System.Data.DataSet OutputDataSet = new System.Data.DataSet("OutputDataSet");

        /// <summary>
        /// InitializeComponent has to run first, because initialize fills and binds the controls it
        /// creates.
        /// </summary>
        public SplitterForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            initialize();
        }

        /// <summary>
        /// convert channel type to a string
        /// </summary>
        /// <param name="type">channel type</param>
        /// <returns>s</returns>
        private string typeToString(ChannelType type)
        {
            // Maps a channel type to the same text the combo box shows; a value outside the five
            // cases gives "unknown".
            string s = "unknown";

            switch (type) {
                case ChannelType.COMPort:
                    s = SplitterForm.COM;
                    break;
                case ChannelType.TCP:
                    s = SplitterForm.TCP;
                    break;
                case ChannelType.Multicast:
                    s = SplitterForm.MULTICAST;
                    break;
                case ChannelType.HTTP:
                    s = SplitterForm.HTTP;
                    break;
                case ChannelType.File:
                    s = SplitterForm.FILE;
                    break;
            }

            return s;
        }

        private void initialize()
        {
            //
            // Select PortSettings
            // 
            m_CommTerm = new Service.SerialInterfaceReader ();
            // The serial reader lives for the whole life of the form and its handler is wired once
            // here. The other inputs are created each time they go online.
            m_CommTerm.inputDataEvent +=  new Service.inputDataHandler (serialinterface_inputDataEvent);

            // input data
            InputComboBox.Items.AddRange(new object[] {
                                                         COM,
                                                         FILE,
                                                         HTTP,
                                                         TCP,
                                                         MULTICAST
                                                     });

            // The items above must stay in the numeric order of ChannelType. The selected index is
            // cast to ChannelType when saving and cast back when loading, and every switch on
            // SelectedIndex compares it with the ChannelType values.
            InputComboBox.SelectedIndex = (int)Channel.Channel.getDefaultChannelType();

            // tcp
            m_TCPServerParameter = Channel.Channel.getDefaultTCPParameter();
            // Assigning SelectedIndex above already raised SelectedIndexChanged and filled the
            // parameter box before these defaults were set. The setParameterTextBox call at the
            // end of initialize redraws the box with them.
            m_MulticastReceiverParameter = Channel.Channel.getDefaultMulticastParameter();
            // http
            m_HTTPServerParameter = Channel.Channel.getDefaultHTTPParameter();
            // file
            m_InputFileParameter = Channel.Channel.getDefaultFileParameter();

            //
            // Output channels
            // 
            OutputDataSet.Tables.Add(OutputDataTable);
            // e.g. COM:1/9600(online)
            // add input and output column headers
            // so we can read them later...
            System.Data.DataColumn column;
            // Three string columns, Type, Name and Status. The add, modify, remove and load
            // methods address cells by these names, and Name is also the key into
            // m_OutputChannels.
            column = new System.Data.DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "Type";
            this.OutputDataSet.Tables["OutputDataTable"].Columns.Add(column);

            column = new System.Data.DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "Name";
            this.OutputDataSet.Tables["OutputDataTable"].Columns.Add(column);

            column = new System.Data.DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "Status";
            column.AllowDBNull = true;
            this.OutputDataSet.Tables["OutputDataTable"].Columns.Add(column);

            // The grid is bound to the table through the data set and the member name. The add,
            // modify and remove handlers unbind and rebind it with this same pair around row
            // changes.
            OutputDataGrid.SetDataBinding(OutputDataSet, "OutputDataTable");

            //
            // load settings
            //
            if (m_bLoadSettings) {
                // When a saved file exists, loading the input channel sets the combo box and runs
                // the matching change...Status(false), so the monitor shows an OFFLINE line at
                // startup.
                loadInputChannel(SplitterForm.DEFAULT_INPUTCHANNEL_FILE);
                loadOutputChannels(SplitterForm.DEFAULT_OUTPUTCHANNEL_FILE);
            }

            // update displayed data
            setParameterTextBox();
        }

        /// <summary>
        /// Disposes the serial reader created in initialize together with the designer components.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                m_CommTerm.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        // used to send input to output channels
        public void splitter_inputDataEvent(string data)
        {
            // enumerate all output channels
            IEnumerator enumerator = m_OutputChannels.Values.GetEnumerator();
            // Sends one received line to the output channels in Hashtable enumeration order, which
            // need not match the grid order. A channel whose object is null or not running is
            // skipped, so channels loaded from file or added offline receive nothing until their
            // object runs. This runs on whichever thread raised the input event.
            while (enumerator.MoveNext()) 
            {
                OutputChannel oc = (OutputChannel) enumerator.Current;
                INewOutputChannel outputObj = (Service.INewOutputChannel) oc.m_Channel;
                // Casting a null m_Channel gives null, so this null test also covers channels
                // without an object.
                if (outputObj == null || !outputObj.isRunning()) continue;
                outputObj.send (data);
                Console.WriteLine("Sent: "+data);

            } // end while
        }

        /// <summary>
        /// Each input handler here does the same three steps: a console trace, a monitor line
        /// tagged with the source name, and then forwarding through splitter_inputDataEvent.
        /// </summary>
        private void serialinterface_inputDataEvent(string data)
        {
            Console.Out.WriteLine(">SerialInterfaceReader< received data:" + data);

            // show input line in serial terminal window
            logLine (">SerialInterfaceReader<", data);

            splitter_inputDataEvent(data);
        }

        private void tcpserver_inputDataEvent(string data)
        {
            Console.Out.WriteLine(">TCPServer< received data:" + data);

            // show input line in serial terminal window
            logLine (">TCPServer<", data);

            splitter_inputDataEvent(data);
        }

        private void multicastreceiver_inputDataEvent(string data)
        {
            Console.Out.WriteLine(">MulticastReceiver< received data:" + data);

            // show input line in serial terminal window
            logLine (">MulticastReceiver<", data);

            splitter_inputDataEvent(data);
        }

        private void filereader_inputDataEvent(string data)
        {
            Console.Out.WriteLine(">FileReader< received data:" + data);

            // show input line in serial terminal window
            logLine (">FileReader<", data);

            splitter_inputDataEvent(data);
        }

        private void httpserver_inputDataEvent(string data)
        {
            // 1. Receive request
            // 2. Simulate Push and read data
            //    http://localhost:8000/?tag=3&data=$GPRMC,112534.000,A,5145.7023,N,01218.1579,E,8.35,201.90,301104,0.8,E,A*16
            Console.Out.WriteLine(">HTTPServer< received data:" + data);

            // show input line in serial terminal window
            logLine (">HTTPServer<", data);

            splitter_inputDataEvent(data);
        }

        private delegate void LogDelegate (string source, string line);

        /// <summary>
        /// Writes one monitor line: the time from ToLongTimeString in the current culture and the
        /// source, such as "14:05:32 &gt;TCPServer&lt; received: ", in green, then the data in the
        /// previous color, then a line break.
        /// </summary>
        private void logLine (string source, string line)
        {
            // The inputs call this on their own threads, and textBoxR must be written on the UI
            // thread.
            if (InvokeRequired)
            {
                // BeginInvoke queues the call and returns at once, so the input thread does not
                // wait for the UI. The queued calls run on the UI thread in the order they were
                // posted.
                BeginInvoke (new LogDelegate (logLine), new object[] {source, line});
                return;
            }

            // mark source in green
            Color oldColor = textBoxR.SelectionColor;
            // SelectionColor set before AppendText applies to the text appended after it, which is
            // why the color is switched around each part of the line.
            textBoxR.SelectionColor = Color.Green;

            textBoxR.AppendText(System.DateTime.Now.ToLongTimeString()+" ");
            textBoxR.AppendText(source + " received: ");

            // restore old color
            textBoxR.SelectionColor = oldColor;

            textBoxR.AppendText(line);
            textBoxR.AppendText("\r\n");
        }



        /// <summary>
        /// Designer-generated layout. KeyPreview lets Form_KeyDown and Form_KeyPress see keys
        /// before the focused control. StatusButton starts with Tag "0", which StatusButton_Click
        /// reads as offline. The Closed event runs SplitterForm_Closed, which saves the settings.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SplitterForm));
			this.textBoxR = new System.Windows.Forms.RichTextBox();
			this.buttonClr = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SettingsButton = new System.Windows.Forms.Button();
			this.StatusButton = new System.Windows.Forms.Button();
			this.AddButton = new System.Windows.Forms.Button();
			this.ModifyButton = new System.Windows.Forms.Button();
			this.RemoveButton = new System.Windows.Forms.Button();
			this.InputGroupBox = new System.Windows.Forms.GroupBox();
			this.StatusLabel = new System.Windows.Forms.Label();
			this.StatusPictureBox = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.InputRichTextBox = new System.Windows.Forms.RichTextBox();
			this.InputComboBox = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.OutputGroupBox = new System.Windows.Forms.GroupBox();
			this.OutputDataGrid = new System.Windows.Forms.DataGrid();
			this.InputGroupBox.SuspendLayout();
			this.OutputGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.OutputDataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// textBoxR
			// 
			this.textBoxR.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxR.BackColor = System.Drawing.Color.LightGray;
			this.textBoxR.DetectUrls = false;
			this.textBoxR.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxR.HideSelection = false;
			this.textBoxR.Location = new System.Drawing.Point(16, 216);
			this.textBoxR.Name = "textBoxR";
			this.textBoxR.ReadOnly = true;
			this.textBoxR.ShowSelectionMargin = true;
			this.textBoxR.Size = new System.Drawing.Size(472, 112);
			this.textBoxR.TabIndex = 13;
			this.textBoxR.Text = "";
			// 
			// buttonClr
			// 
			this.buttonClr.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.buttonClr.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonClr.Location = new System.Drawing.Point(392, 184);
			this.buttonClr.Name = "buttonClr";
			this.buttonClr.TabIndex = 14;
			this.buttonClr.TabStop = false;
			this.buttonClr.Text = "Clear";
			this.toolTip.SetToolTip(this.buttonClr, "Press to clear the send and receive text boxes");
			this.buttonClr.Click += new System.EventHandler(this.buttonClr_Click);
			// 
			// SettingsButton
			// 
			this.SettingsButton.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.SettingsButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.SettingsButton.Location = new System.Drawing.Point(104, 64);
			this.SettingsButton.Name = "SettingsButton";
			this.SettingsButton.TabIndex = 13;
			this.SettingsButton.TabStop = false;
			this.SettingsButton.Text = "Settings";
			this.toolTip.SetToolTip(this.SettingsButton, "Press to show the settings dialog");
			this.SettingsButton.Click += new System.EventHandler(this.SettingsButton_Click);
			// 
			// StatusButton
			// 
			this.StatusButton.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.StatusButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.StatusButton.Location = new System.Drawing.Point(16, 64);
			this.StatusButton.Name = "StatusButton";
			this.StatusButton.TabIndex = 14;
			this.StatusButton.TabStop = false;
			this.StatusButton.Tag = "0";
			this.StatusButton.Text = "Offline";
			this.toolTip.SetToolTip(this.StatusButton, "Press to change between Offline and Online");
			this.StatusButton.Click += new System.EventHandler(this.StatusButton_Click);
			// 
			// AddButton
			// 
			this.AddButton.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.AddButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.AddButton.Location = new System.Drawing.Point(376, 32);
			this.AddButton.Name = "AddButton";
			this.AddButton.TabIndex = 15;
			this.AddButton.TabStop = false;
			this.AddButton.Text = "Add";
			this.toolTip.SetToolTip(this.AddButton, "Press to clear the send and receive text boxes");
			this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
			// 
			// ModifyButton
			// 
			this.ModifyButton.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.ModifyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ModifyButton.Location = new System.Drawing.Point(376, 64);
			this.ModifyButton.Name = "ModifyButton";
			this.ModifyButton.TabIndex = 16;
			this.ModifyButton.TabStop = false;
			this.ModifyButton.Text = "Modify";
			this.toolTip.SetToolTip(this.ModifyButton, "Press to clear the send and receive text boxes");
			this.ModifyButton.Click += new System.EventHandler(this.ModifyButton_Click);
			// 
			// RemoveButton
			// 
			this.RemoveButton.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.RemoveButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.RemoveButton.Location = new System.Drawing.Point(376, 96);
			this.RemoveButton.Name = "RemoveButton";
			this.RemoveButton.TabIndex = 17;
			this.RemoveButton.TabStop = false;
			this.RemoveButton.Text = "Remove";
			this.toolTip.SetToolTip(this.RemoveButton, "Press to clear the send and receive text boxes");
			this.RemoveButton.Click += new System.EventHandler(this.RemoveButton_Click);
			// 
			// InputGroupBox
			// 
			this.InputGroupBox.Controls.Add(this.StatusLabel);
			this.InputGroupBox.Controls.Add(this.StatusPictureBox);
			this.InputGroupBox.Controls.Add(this.label1);
			this.InputGroupBox.Controls.Add(this.InputRichTextBox);
			this.InputGroupBox.Controls.Add(this.InputComboBox);
			this.InputGroupBox.Controls.Add(this.StatusButton);
			this.InputGroupBox.Controls.Add(this.SettingsButton);
			this.InputGroupBox.Location = new System.Drawing.Point(16, 16);
			this.InputGroupBox.Name = "InputGroupBox";
			this.InputGroupBox.Size = new System.Drawing.Size(472, 152);
			this.InputGroupBox.TabIndex = 17;
			this.InputGroupBox.TabStop = false;
			this.InputGroupBox.Text = "Input data from GPS";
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
			// InputRichTextBox
			// 
			this.InputRichTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.InputRichTextBox.BackColor = System.Drawing.Color.LightGray;
			this.InputRichTextBox.DetectUrls = false;
			this.InputRichTextBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.InputRichTextBox.HideSelection = false;
			this.InputRichTextBox.Location = new System.Drawing.Point(224, 24);
			this.InputRichTextBox.Name = "InputRichTextBox";
			this.InputRichTextBox.ReadOnly = true;
			this.InputRichTextBox.ShowSelectionMargin = true;
			this.InputRichTextBox.Size = new System.Drawing.Size(232, 104);
			this.InputRichTextBox.TabIndex = 19;
			this.InputRichTextBox.Text = "";
			// 
			// InputComboBox
			// 
			this.InputComboBox.Location = new System.Drawing.Point(16, 32);
			this.InputComboBox.Name = "InputComboBox";
			this.InputComboBox.Size = new System.Drawing.Size(184, 21);
			this.InputComboBox.TabIndex = 15;
			this.InputComboBox.SelectedIndexChanged += new System.EventHandler(this.InputComboBox_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 184);
			this.label2.Name = "label2";
			this.label2.TabIndex = 18;
			this.label2.Text = "Monitor";
			// 
			// OutputGroupBox
			// 
			this.OutputGroupBox.Controls.Add(this.RemoveButton);
			this.OutputGroupBox.Controls.Add(this.ModifyButton);
			this.OutputGroupBox.Controls.Add(this.AddButton);
			this.OutputGroupBox.Controls.Add(this.OutputDataGrid);
			this.OutputGroupBox.Location = new System.Drawing.Point(16, 344);
			this.OutputGroupBox.Name = "OutputGroupBox";
			this.OutputGroupBox.Size = new System.Drawing.Size(472, 168);
			this.OutputGroupBox.TabIndex = 19;
			this.OutputGroupBox.TabStop = false;
			this.OutputGroupBox.Text = "Output Channel";
			// 
			// OutputDataGrid
			// 
			this.OutputDataGrid.CaptionVisible = false;
			this.OutputDataGrid.DataMember = "";
			this.OutputDataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.OutputDataGrid.Location = new System.Drawing.Point(16, 24);
			this.OutputDataGrid.Name = "OutputDataGrid";
			this.OutputDataGrid.PreferredColumnWidth = 95;
			this.OutputDataGrid.ReadOnly = true;
			this.OutputDataGrid.Size = new System.Drawing.Size(344, 136);
			this.OutputDataGrid.TabIndex = 0;
			// 
			// SplitterForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(512, 533);
			this.Controls.Add(this.OutputGroupBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.InputGroupBox);
			this.Controls.Add(this.buttonClr);
			this.Controls.Add(this.textBoxR);
			this.KeyPreview = true;
			this.MinimumSize = new System.Drawing.Size(434, 180);
			this.Name = "SplitterForm";
			this.Text = "GPS-Splitter: Offline";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form_KeyDown);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Form_KeyPress);
			this.Load += new System.EventHandler(this.BaseTermForm_Load);
			this.Closed += new System.EventHandler(this.SplitterForm_Closed);
			this.InputGroupBox.ResumeLayout(false);
			this.OutputGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.OutputDataGrid)).EndInit();
			this.ResumeLayout(false);

		}
        
        /// <summary>
        /// Save an object out to the disk as XML
        /// </summary>
        public void saveAsXML(Stream s, Object obj) {
            // Serializes obj with an XmlSerializer built for its runtime type. Any failure,
            // including one in the serializer constructor, is only written to the console, so the
            // caller cannot tell whether the stream holds a complete document.
            try {
                XmlSerializer ser = new XmlSerializer (obj.GetType ());
                ser.Serialize (s, obj);
            } catch (Exception e) {
                Console.WriteLine (e.Message);
                Console.WriteLine (e.InnerException);
            }
        }

        /// <summary>
        /// Save an object out to the disk as XML
        /// </summary>
        [XmlInclude(typeof(OutputChannel))]
        public void saveAsXML(TextWriter s, Object obj) {
            // Same as the Stream overload but writes to a TextWriter. saveInputChannel and
            // saveOutputChannels use this overload with a StreamWriter.
            try {
                XmlSerializer ser = new XmlSerializer (obj.GetType ());
                ser.Serialize (s, obj);
            } catch (Exception e) {
                Console.WriteLine (e.Message);
                Console.WriteLine (e.InnerException);
            }
        }
        
        
        /// <summary>
        /// Load an object of type t from stream s
        /// </summary>
        public static Object loadFromXML(Stream s, Type t) {
            // The serializer is built outside the try, so a type it cannot handle throws to the
            // caller. Failures while reading return null instead.
            XmlSerializer deser = new XmlSerializer (t);
            try {
                XmlReaderSettings settings = new XmlReaderSettings ();
                // With DTD processing prohibited and no resolver, reading a document that contains
                // a DTD fails, which returns null below, and no external resource is fetched.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                return deser.Deserialize (XmlReader.Create (s, settings));
            } catch {
                // Callers get the same null for malformed XML, a wrong root element or a type
                // mismatch. loadInputChannel tests for it and keeps its defaults.
                return null;
            }
        }

        private void Form_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            byte n;

	        // Narrows the key to a byte. Enter (13) outside an escape is left unhandled, and so
	        // are control characters and anything above '~'. Every other key is marked handled at
	        // the end.
	        n = (byte) e.KeyChar;
        	if ((n == 13) && !(inEscape)) {
		        return;
            }
	        if ((n < ' ') || (n > '~')) {
		        return;
            }
        	// Escape state machine: '<' opens a sequence and clears esc. Inside a sequence,
        	// another '<' closes it, '>' closes it and zeroes n, and any other printable character
        	// is appended. For example, typing <GP> leaves esc as "GP" and inEscape false.
        	if (inEscape) {
                if (n == '<') {
                    inEscape = false;
                } else if (n == '>') {
                    n = 0;
                    inEscape = false;
                } else {
                    esc = esc + ((char)n).ToString();
                }
	        } else if (n == '<') {
		        inEscape = true;
                esc = "";
	        }

            e.Handled = true;
        }

        /// <summary>
        /// Writes the exception in red between marker lines, with the inner exception's message on
        /// its own line when there is one. It writes to textBoxR directly without switching
        /// threads, so it must be called on the UI thread. changeCOMStatus calls it from its catch.
        /// </summary>
        public void ShowException (CommPortException e)
        {
            // mark error in red
            Color oldColor = textBoxR.SelectionColor;
            // The color is set again before each append so that every piece is red, and it is
            // restored afterwards so later text keeps the old color.
            textBoxR.SelectionColor = Color.Red;

            textBoxR.AppendText ("\r\n>>>> EXCEPTION\r\n");
            textBoxR.SelectionColor = Color.Red;
            textBoxR.AppendText (e.Message);
            if (e.InnerException != null) 
            {
                textBoxR.AppendText ("\r\n");
                textBoxR.SelectionColor = Color.Red;
                textBoxR.AppendText (e.InnerException.Message);
            }

            textBoxR.SelectionColor = Color.Red;
            textBoxR.AppendText ("\r\n>>>> END EXCEPTION\r\n");

            // restore old color
            textBoxR.SelectionColor = oldColor;
        }

        /// <summary>
        /// ShowChar, ShowMsg and SetIndics share one pattern: they pack the text and a mode code
        /// into a two-item array and run InvokeFunction directly on the UI thread, or through
        /// BeginInvoke from another thread. ShowChar uses mode 1, which adds a line break, when nl
        /// is true and mode 2 otherwise.
        /// </summary>
        public void ShowChar (string s, bool nl)
        {
            object[] parameters = new object[2];
            int n = nl ? 1 : 2;

            parameters[0] = s;
            parameters[1] = n;

            if (InvokeRequired)
            {
                BeginInvoke (new InvokeDelegate (InvokeFunction), parameters);
            } 
            else 
            {
                InvokeFunction (s, n);
            }
        }

        /// <summary>
        /// Mode 3 shows the message in green on its own line. The change...Status methods use it
        /// for the ONLINE, OFFLINE and error lines.
        /// </summary>
        public void ShowMsg (string s)
        {
            object[] parameters = new object[2];
            int n = 3;

            parameters[0] = s;
            parameters[1] = n;

            if (InvokeRequired)
            {
                BeginInvoke (new InvokeDelegate (InvokeFunction), parameters);
            }  
            else 
            {
                InvokeFunction (s, n);
            }
        }

        public void SetIndics (bool CTS, bool DSR, bool RLSD, bool Rng)
        {
            object[] parameters = new object[2];
            int n = 4;
            string s;

            // The four flags become a four-character string in CTS, DSR, RLSD, ring order. For
            // example, true, false, true, false gives "1010". Mode 4 makes InvokeFunction do
            // nothing with it.
            s = (CTS ? "1" : "0") + (DSR ? "1" : "0") + (RLSD ? "1" : "0") + (Rng ? "1" : "0");
            parameters[0] = s;
            parameters[1] = n;

            if (InvokeRequired)
            {
                BeginInvoke (new InvokeDelegate (InvokeFunction), parameters);
            }
            else 
            {
                InvokeFunction (s, n);
            }
        }

        private delegate void InvokeDelegate (string s, int t);

        /// <summary>
        /// Runs on the UI thread. The mode t picks the output: 1 appends s and a line break, 2
        /// appends s alone, 3 appends s in green between line breaks, and 4 or any other value
        /// writes nothing.
        /// </summary>
        private void InvokeFunction (string s, int t)
        {
            switch (t) {
                case 1:
                    textBoxR.AppendText (s);
                    textBoxR.AppendText ("\r\n");
                    break;
                case 2:
                    textBoxR.AppendText (s);
                    break;
                case 3:
                    // mark message in green
                    Color oldColor = textBoxR.SelectionColor;
                    textBoxR.SelectionColor = Color.Green;

                    textBoxR.AppendText ("\r\n" + s + "\r\n");

                    // restore old color
                    textBoxR.SelectionColor = oldColor;
                    break;
                case 4:
                    break;
            }
        }

        /// <summary>
        /// Backspace is swallowed and Delete clears the whole monitor. Because of KeyPreview, this
        /// runs whichever control has focus.
        /// </summary>
        private void Form_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Back) e.Handled = true;
            if (e.KeyCode == System.Windows.Forms.Keys.Delete) {
                textBoxR.Text = "";
                e.Handled = true;
            }
        }

        private void checkBox_CheckedChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// OnClose and OnOpen set the offline or online look: the settings button, the monitor
        /// background, and the status display through setOfflineStatus or setOnlineStatus.
        /// </summary>
        public void OnClose()
        {
            SettingsButton.Enabled = true;
            textBoxR.BackColor = Color.LightGray;
            setOfflineStatus();
        }

        public void OnOpen()
        {
            SettingsButton.Enabled = false;
            textBoxR.BackColor = Color.White;
            setOnlineStatus();
        }

        /// <summary>
        /// Resets all status indicators together: m_bOnline, StatusButton's Tag of "0" (which the
        /// next click reads as offline), the button and label text, the status image from the
        /// embedded resource, and the window title.
        /// </summary>
        private void setOfflineStatus()
        {
            m_bOnline = false;
            StatusButton.Tag = "0";
            StatusButton.Text = SplitterForm.OFFLINE;
            StatusLabel.Text = StatusButton.Text;

            // read resource
            System.Reflection.Assembly myAssembly =
              System.Reflection.Assembly.GetExecutingAssembly();
            // The resource name must match the embedded file's namespace-qualified name;
            // GetManifestResourceStream returns null for a name it cannot find.
            Stream myStream =
              myAssembly.GetManifestResourceStream("GPS_Splitter.user_offline.gif");
            StatusPictureBox.Image = Image.FromStream(myStream);

            this.Text = "GPS-Splitter: Offline";
        }

        /// <summary>
        /// Mirror of setOfflineStatus with Tag "1", so the next StatusButton click asks to go
        /// offline.
        /// </summary>
        private void setOnlineStatus()
        {
            m_bOnline = true;
            StatusButton.Tag = "1";
            StatusButton.Text = SplitterForm.ONLINE;
            StatusLabel.Text = StatusButton.Text;

            // read resource
            System.Reflection.Assembly myAssembly =
                          System.Reflection.Assembly.GetExecutingAssembly();
            Stream myStream =
                          myAssembly.GetManifestResourceStream("GPS_Splitter.user_online.gif");
            // For example, with the TCP input selected the title becomes "GPS-Splitter Online:
            // Network (TCP or UDP Port)".
            StatusPictureBox.Image = Image.FromStream(myStream);

            // The COM input shows its port, the others the input type.
            this.Text = "GPS-Splitter Online: " +
                (InputComboBox.SelectedIndex == (int) ChannelType.COMPort ? m_CommTerm.settings.port : InputComboBox.Text);
        }

        private void buttonStatus_Click(object sender, System.EventArgs e)
        {
            textBoxR.Focus();
        }

        /// <summary>
        /// Clears the monitor and any half-typed escape sequence, and sets a white background
        /// whatever the online state is.
        /// </summary>
        private void buttonClr_Click(object sender, System.EventArgs e)
        {
            textBoxR.Text = "";
            inEscape = false;
            esc = "";
            textBoxR.BackColor = Color.White;
            textBoxR.Focus();
        }

        private void BaseTermForm_Load(object sender, System.EventArgs e)
        {
            textBoxR.Focus();
        }

        /// <summary>
        /// Opens the settings editor of the selected input type, prefilled from its parameter
        /// field. The field is updated only when the dialog returns OK, so Cancel keeps the old
        /// values, and the TCP, multicast and HTTP dialogs are disposed after use. The serial case
        /// uses the reader's own dialog, which keeps its settings inside m_CommTerm.
        /// </summary>
        private void SettingsButton_Click(object sender, System.EventArgs e)
        {
            switch (InputComboBox.SelectedIndex) {
                case (int) ChannelType.COMPort:
                    m_CommTerm.showSettingsDialog ();
                    textBoxR.Focus();
                    break;
                case (int) ChannelType.TCP:
                    TCPSocketForm tcpsocketform = new TCPSocketForm ();
                    tcpsocketform.setIP (m_TCPServerParameter.ip);
                    tcpsocketform.setPort (m_TCPServerParameter.port);
                    if (tcpsocketform.ShowDialog() == DialogResult.OK) {
                        m_TCPServerParameter.ip = tcpsocketform.getIP();
                        m_TCPServerParameter.port = tcpsocketform.getPort();
                    }
                    tcpsocketform.Dispose();
                    break;
                case (int) ChannelType.Multicast:
                    BroadcastSocketForm broadcastform = new BroadcastSocketForm ();
                    broadcastform.setIP (m_MulticastReceiverParameter.ip);
                    broadcastform.setPort (m_MulticastReceiverParameter.port);
                    broadcastform.setAdapter (m_MulticastReceiverParameter.adapter);
                    broadcastform.setTTL (m_MulticastReceiverParameter.TTL);
                    if (broadcastform.ShowDialog() == DialogResult.OK) {
                        m_MulticastReceiverParameter.ip = broadcastform.getIP();
                        m_MulticastReceiverParameter.port = broadcastform.getPort();
                        m_MulticastReceiverParameter.adapter = broadcastform.getAdapter();
                        m_MulticastReceiverParameter.TTL = broadcastform.getTTL();
                    }
                    broadcastform.Dispose();
                    break;
                case (int) ChannelType.HTTP:
                    HTTPServerForm httpserverform = new HTTPServerForm ();
                    httpserverform.setIP (m_HTTPServerParameter.ip);
                    httpserverform.setPort (m_HTTPServerParameter.port);                    
                    httpserverform.setPostParameter (m_HTTPServerParameter.postparameter);                    
                    httpserverform.setURL (m_HTTPServerParameter.url);                    
                    httpserverform.setServerRoot (m_HTTPServerParameter.serverroot);                    
                    if (httpserverform.ShowDialog() == DialogResult.OK) {
                        m_HTTPServerParameter.ip = httpserverform.getIP();
                        m_HTTPServerParameter.port = httpserverform.getPort();
                        m_HTTPServerParameter.postparameter = httpserverform.getPostParameter();
                        m_HTTPServerParameter.url = httpserverform.getURL();
                        m_HTTPServerParameter.serverroot = httpserverform.getServerRoot();
                    }
                    httpserverform.Dispose();
                    break;
                case (int) ChannelType.File:
                    // file dialog
                    // select a file to read from
                    OpenFileDialog of = new OpenFileDialog ();
                    // The filter accepts any file name. The chosen path is only stored here; it is
                    // opened when the file input goes online.
                    of.Filter = "NMEA Files|*.*";
                    of.Title = "Select a NMEA-File";
                    if (of.ShowDialog() == DialogResult.OK) {
                        m_InputFileParameter.filename = of.FileName;
                    }
                    break;
            }

            // refresh parameter status
            setParameterTextBox ();
        }

        /// <summary>
        /// Starts or stops the serial reader. Going online does not set the online state directly:
        /// it waits two seconds and then asks m_CommTerm.Online, so a port that failed to open
        /// leaves the form offline with a PORT UNAVAILABLE line. A CommPortException from either
        /// path is shown in red instead of a status message.
        /// </summary>
        public void changeCOMStatus (bool bOnline)
        {
            try 
            {
                if (!bOnline) 
                {
                    // stop COM reader service
                    if (m_CommTerm != null) {
                        m_CommTerm.stop();
                    }

                    // in this case the port isn't opened!
                    // this is no error we just return!
                    setOfflineStatus();
                    ShowMsg(">>>> OFFLINE");

                } 
                else 
                {
                    // start COM reader service
                    // after reception of a NMEA Message
                    // 1) look for matching Output Channel objects (  $GPRMC)
                    // 2) send input to output
                    m_CommTerm.start();
                    Console.WriteLine ("SerialInterfaceReader startet");
                    
                    // wait 2 seconds for the reader to be started
                    // otherwise the check for m_CommTerm.Online below
                    // might fail
                    Thread.Sleep (2000);
                
                    // we are open for business
                    if (m_CommTerm.Online) {
                        setOnlineStatus();
                        ShowMsg(">>>> ONLINE");
                    } 
                    else 
                    {
                        ShowMsg(">>>> PORT UNAVAILABLE");
                    }
                }
            } 
            catch (CommPortException ce) 
            {
                ShowException (ce);
            }

            // Focus returns to the monitor on every path, including after an exception.
            textBoxR.Focus();
        }

        /// <summary>
        /// Starts a network input. A start that fails, such as on a port already in use, is shown
        /// in the monitor and returns false. SocketException and HttpListenerException are both
        /// Win32Exceptions.
        /// </summary>
        private bool startInput (INewInputChannel input)
        {
            // Only Win32Exception is caught; any other exception from start passes through to the
            // change...Status method that called this.
            try {
                input.start();
                return true;
            } catch (Win32Exception we) {
                ShowMsg (">>>> " + we.Message);
                return false;
            }
        }

        /// <summary>
        /// change online/offline status of TCP-Server
        /// </summary>
        /// <param name="bOnline">true if splitter should be up and running,
        ///                       false if it should be stopped</param>
        public void changeTCPStatus(bool bOnline)
        {
            // Going offline stops the server if one was created, and always resets the display
            // even when nothing was running. Going online builds a new TCPServer for the current
            // address and port, replacing the reference to any earlier one.
            if (!bOnline) 
            {
                // stop receiver service
                if (m_TCPServer != null) {
                    m_TCPServer.stop();
                }

                // in this case the port isn't opened!
                // this is no error we just return!
                setOfflineStatus();
                ShowMsg(">>>> OFFLINE");
            } 
            else 
            {
                // show all available local ip-addresses
                TCPServer.dumpAddresses ();

                // start receiver service
                // after reception of a NMEA Message
                // 1) look for matching Output Channel objects (  $GPRMC)
                // 2) send input to output
                System.Net.IPAddress addr;
                // An address that cannot be read is shown in the monitor, and the input stays
                // offline.
                try {
                    addr = System.Net.IPAddress.Parse (m_TCPServerParameter.ip);
                } catch (FormatException fe) {
                    ShowMsg (">>>> " + fe.Message);
                    // Returning here skips setOnlineStatus, so m_bOnline stays false and
                    // StatusButton_Click leaves the input controls enabled for a correction.
                    return;
                }
                // The server is built anew each time the input goes online, so edits made in the
                // settings dialog while offline take effect here. The handler is attached before
                // start, so the server has a subscriber from its first input.
                m_TCPServer = new TCPServer(addr,m_TCPServerParameter.port);
                m_TCPServer.inputDataEvent += new inputDataHandler(tcpserver_inputDataEvent);
                // A port that is already in use is shown as well.
                if (!startInput (m_TCPServer))
                    return;
                Console.WriteLine ("TCP/IP Server startet");
                
                setOnlineStatus();
                ShowMsg(">>>> ONLINE");
            }

            textBoxR.Focus();
        }

        /// <summary>
        /// change online/offline status of Broadcast-Socket
        /// </summary>
        /// <param name="bOnline">true if splitter should be up and running,
        ///                       false if it should be stopped</param>
        public void changeMulticastStatus(bool bOnline)
        {
            // Same flow as changeTCPStatus, with the group address, port and local adapter address
            // passed to the receiver, and the TTL set before it starts.
            if (!bOnline) 
            {
                // stop receiver service
                if (m_MulticastReceiver != null) {
                    m_MulticastReceiver.stop();
                }

                // in this case the port isn't opened!
                // this is no error we just return!
                setOfflineStatus();
                ShowMsg(">>>> OFFLINE");
            } 
            else 
            {
                // start receiver service
                // after reception of a NMEA Message
                // 1) look for matching Output Channel objects (  $GPRMC)
                // 2) send input to output
                System.Net.IPAddress addr, iface;
                // The adapter setting must also be a literal IP address. Either one that cannot be
                // read is shown as for TCP.
                try {
                    addr = System.Net.IPAddress.Parse (m_MulticastReceiverParameter.ip);
                    // An adapter given as a name rather than a numeric address throws
                    // FormatException here, which is reported in the monitor.
                    iface = System.Net.IPAddress.Parse (m_MulticastReceiverParameter.adapter);
                } catch (FormatException fe) {
                    ShowMsg (">>>> " + fe.Message);
                    return;
                }
                m_MulticastReceiver = new MulticastReceiver (addr,m_MulticastReceiverParameter.port, iface);
                m_MulticastReceiver.setTTL (m_MulticastReceiverParameter.TTL);
                m_MulticastReceiver.inputDataEvent += new inputDataHandler(multicastreceiver_inputDataEvent);
                if (!startInput (m_MulticastReceiver))
                    return;
                Console.WriteLine ("MulticastReceiver startet");
                
                setOnlineStatus();
                ShowMsg(">>>> ONLINE");
            }

            textBoxR.Focus();
        }

        /// <summary>
        /// change online/offline status of HTTP-Server
        /// </summary>
        /// <param name="bOnline">true if splitter should be up and running,
        ///                       false if it should be stopped</param>
        public void changeHTTPStatus(bool bOnline)
        {
            // Same flow as changeTCPStatus, except that the address stays a string and goes
            // straight to HTTPServer with the port and server root, so it is not checked in this
            // method.
            if (!bOnline) 
            {
                // stop receiver service
                if (m_HTTPServer != null) {
                    m_HTTPServer.stop();
                }

                // in this case the port isn't opened!
                // this is no error we just return!
                setOfflineStatus();
                ShowMsg(">>>> OFFLINE");
            } 
            else 
            {
                m_HTTPServer = new HTTPServer(m_HTTPServerParameter.ip,m_HTTPServerParameter.port, m_HTTPServerParameter.serverroot);
                m_HTTPServer.inputDataEvent += new inputDataHandler(httpserver_inputDataEvent);
                if (!startInput (m_HTTPServer))
                    return;
                Console.WriteLine ("HTTPServer startet");
                
                setOnlineStatus();
                ShowMsg(">>>> ONLINE");
            }

            textBoxR.Focus();
        }

        /// <summary>
        /// change online/offline status of File-Input
        /// </summary>
        /// <param name="bOnline">true if splitter should be up and running,
        ///                       false if it should be stopped</param>
        public void changeFileStatus(bool bOnline)
        {
            // Each time the input goes online, a new FileReader reads the file chosen in the
            // settings. start is called directly rather than through startInput, so an exception
            // from it is not caught in this method.
            if (!bOnline) 
            {
                // stop receiver service
                if (m_FileReader != null) {
                    m_FileReader.stop();
                }

                // in this case the port isn't opened!
                // this is no error we just return!
                setOfflineStatus();
                ShowMsg(">>>> OFFLINE");
            } 
            else 
            {
                // start receiver service
                // after reception of a NMEA Message
                // 1) look for matching Output Channel objects (  $GPRMC)
                // 2) send input to output
                m_FileReader = 
                    new FileReader(m_InputFileParameter.filename);
                m_FileReader.inputDataEvent += new inputDataHandler(filereader_inputDataEvent);
                m_FileReader.start();
                Console.WriteLine ("Filereader startet");
                
                setOnlineStatus();
                ShowMsg(">>>> ONLINE");
            }

            textBoxR.Focus();
        }

        /// <summary>
        /// Tag "1" means online, so the click asks for the opposite state; Tag "0", for example,
        /// gives bOnline true and a start attempt. The switch dispatches on the combo box index,
        /// which equals the ChannelType value.
        /// </summary>
        private void StatusButton_Click(object sender, System.EventArgs e)
        {
            bool bOnline = !(StatusButton.Tag.ToString() == "1");

            switch (InputComboBox.SelectedIndex) {
                case (int) ChannelType.COMPort:
                    changeCOMStatus (bOnline);
                    break;
                case (int) ChannelType.TCP:
                    changeTCPStatus (bOnline);
                    break;
                case (int) ChannelType.Multicast:
                    changeMulticastStatus (bOnline);
                    break;
                case (int) ChannelType.HTTP:
                    changeHTTPStatus (bOnline);
                    break;
                case (int) ChannelType.File:
                    changeFileStatus (bOnline);
                    break;
            }

            // once it is switched on
            // it is disabled for changes
            // changes are only possible and
            // have an effect after a switched off/on
            InputComboBox.Enabled = true;
            // after setting online/offline there might be a need to update the
            // input box, too
            SettingsButton.Enabled = true;
            // m_bOnline reflects the result, not the request: after a failed start it is still
            // false, so the combo box and the settings button stay usable.
            if (m_bOnline) {
                InputComboBox.Enabled = false;
                SettingsButton.Enabled = false;
            }
        }

        /// <summary>
        /// Lists the parameters of the input type chosen in the combo box from the live fields, so
        /// it must run again after any of them change. SettingsButton_Click and the combo box event
        /// call it for that.
        /// </summary>
        private void setParameterTextBox ()
        {
            // clear box
            InputRichTextBox.Clear ();
            
            // show input parameters
            switch (InputComboBox.SelectedIndex) {
                case (int) ChannelType.COMPort:
                    InputRichTextBox.AppendText ("Port: "+m_CommTerm.settings.port+"\n");
                    InputRichTextBox.AppendText ("Baud: "+m_CommTerm.settings.baudRate+"\n");
                    break;
                case (int) ChannelType.TCP:
                    InputRichTextBox.AppendText ("TCP-Address: "+m_TCPServerParameter.ip+"\n");
                    InputRichTextBox.AppendText ("TCP-Port: "+m_TCPServerParameter.port+"\n");
                    break;
                case (int) ChannelType.Multicast:
                    InputRichTextBox.AppendText ("Address: "+m_MulticastReceiverParameter.ip+"\n");
                    InputRichTextBox.AppendText ("Port: "+m_MulticastReceiverParameter.port+"\n");
                    InputRichTextBox.AppendText ("Adapter: "+m_MulticastReceiverParameter.adapter+"\n");
                    InputRichTextBox.AppendText ("Time-To-Live: "+m_MulticastReceiverParameter.TTL+"\n");
                    break;
                case (int) ChannelType.HTTP:
                    InputRichTextBox.AppendText ("Address: "+m_HTTPServerParameter.ip+"\n");
                    InputRichTextBox.AppendText ("Port: "+m_HTTPServerParameter.port+"\n");
                    InputRichTextBox.AppendText ("POST-Parameter: "+m_HTTPServerParameter.postparameter+"\n");
                    InputRichTextBox.AppendText ("URL: "+m_HTTPServerParameter.url+"\n");
                    InputRichTextBox.AppendText ("Serverroot: "+m_HTTPServerParameter.serverroot+"\n");
                    break;
                case (int) ChannelType.File:
                    InputRichTextBox.AppendText ("Filename: "+m_InputFileParameter.filename);
                    break;
            }
        }

        /// <summary>
        /// Also fires when initialize or loadInputChannel assign SelectedIndex; initialize redraws
        /// the box once more after loading.
        /// </summary>
        private void InputComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            setParameterTextBox ();
        }

        /// <summary>
        /// The channel name is the key shared by the grid row and m_OutputChannels, so a name
        /// already present is refused with an error box and nothing is added. Otherwise the row is
        /// added first and then the hashtable entry.
        /// </summary>
        private void AddButton_Click(object sender, System.EventArgs e)
        {
            OutputChannelForm ocf = new OutputChannelForm ();
            if (ocf.ShowDialog () == DialogResult.OK) {
                OutputChannel oc = ocf.getOutputChannel();
                if (m_OutputChannels.ContainsKey (oc.m_Name)) {
                    String sMessageBoxText = "Duplicate object: The specified resource is not available";
                    String sCaption = "Error";
                    MessageBoxButtons btnMessageBox1 = MessageBoxButtons.OK;
                    DialogResult dlgMessBoxResult = MessageBox.Show(this, 
                        sMessageBoxText, sCaption, btnMessageBox1, 
                        MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    if (dlgMessBoxResult == DialogResult.OK) {
                        return;
                    }
                } else {
                    // add to datatable
                    System.Data.DataRow newRow = OutputDataTable.NewRow();
                    // The Status cell shows the m_bOnline flag of the channel returned by the
                    // dialog.
                    newRow["Type"] = typeToString (oc.m_ChannelType);
                    newRow["Name"] = oc.m_Name;
                    newRow["Status"] = oc.m_bOnline ? SplitterForm.ONLINE:SplitterForm.OFFLINE;
                    // Mono's DataGrid loses its current row when rows change while it is bound.
                    OutputDataGrid.SetDataBinding(null, "");
                    this.OutputDataSet.Tables["OutputDataTable"].Rows.Add(newRow);
                    OutputDataGrid.SetDataBinding(OutputDataSet, "OutputDataTable");

                    // add to hastable
                    m_OutputChannels.Add (oc.m_Name, oc);
                }
            }
        }

        /// <summary>
        /// Removes the grid's current row after confirmation, using the grid's row index directly
        /// as the table row index. The channel is stopped first if it has an object, then dropped
        /// from the hashtable, and finally its row is deleted.
        /// </summary>
        private void RemoveButton_Click(object sender, System.EventArgs e)
        {
            // With no row there is nothing to remove.
            if (OutputDataSet.Tables["OutputDataTable"].Rows.Count == 0)
                return;
            String sMessageBoxText = "Do you really want to delete the output channel?";
            String sCaption = "Question";
            MessageBoxButtons btnMessageBox1 = MessageBoxButtons.OKCancel;
            DialogResult dlgMessBoxResult = MessageBox.Show(this, 
                sMessageBoxText, sCaption, btnMessageBox1, 
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (dlgMessBoxResult == DialogResult.OK) {

                // For example, with rows A, B and C and B selected, currow is 1: B's channel is
                // stopped and removed, and after AcceptChanges C becomes row 1.
                int currow = OutputDataGrid.CurrentRowIndex;

                // get current dataset row
                System.Data.DataRow cr = OutputDataSet.Tables["OutputDataTable"].Rows[currow];

                // try to stop reading thread
                OutputChannel oc = (OutputChannel)m_OutputChannels[cr["Name"]];
                // A name missing from the hashtable gives null here, and the stop is skipped.
                if (oc != null && oc.m_Channel != null) {
                    ((INewOutputChannel) oc.m_Channel).stop();
                }

                // remove from hashtable
                m_OutputChannels.Remove (cr["Name"]);
                // remove from table
                OutputDataGrid.SetDataBinding(null, "");
                OutputDataSet.Tables["OutputDataTable"].Rows[currow].Delete ();
                OutputDataSet.Tables["OutputDataTable"].AcceptChanges();
                OutputDataGrid.SetDataBinding(OutputDataSet, "OutputDataTable");
            }
        }

        /// <summary>
        /// Replaces the current channel with the edited one. The old entry and row are removed and
        /// the new row is appended, so the edited channel moves to the end: rows A, B, C with A
        /// modified become B, C, A. Keeping the same name passes the duplicate check, because the
        /// check applies only when the name changed.
        /// </summary>
        private void ModifyButton_Click(object sender, System.EventArgs e)
        {
            // modify only current row, if there is one
            if (OutputDataSet.Tables["OutputDataTable"].Rows.Count == 0)
                return;
            int currow = OutputDataGrid.CurrentRowIndex;

            // get current dataset row
            System.Data.DataRow cr = OutputDataSet.Tables["OutputDataTable"].Rows[currow];

            // get the HashTable version of it
            OutputChannel oc = (OutputChannel) m_OutputChannels[cr["Name"]];

            // open OutputChannelForm and initialize it with the current output channel
            OutputChannelForm ocf = new OutputChannelForm ();
            ocf.setChannel (oc);
            if (ocf.ShowDialog () == DialogResult.OK) {
                // A new name that another channel already has is refused, as in AddButton_Click,
                // before the old row is touched.
                oc = ocf.getOutputChannel();
                if (oc.m_Name != cr["Name"].ToString() && m_OutputChannels.ContainsKey (oc.m_Name)) {
                    MessageBox.Show(this, "Duplicate object: The specified resource is not available",
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // replace current row with new values

                // remove from hashtable
                m_OutputChannels.Remove (cr["Name"]);

                // remove from datagrid
                OutputDataGrid.SetDataBinding(null, "");
                OutputDataSet.Tables["OutputDataTable"].Rows[currow].Delete ();
                OutputDataSet.Tables["OutputDataTable"].AcceptChanges();

                // add to datatable
                System.Data.DataRow newRow = OutputDataTable.NewRow();
                newRow["Type"] = typeToString (oc.m_ChannelType);
                newRow["Name"] = oc.m_Name;
                newRow["Status"] = oc.m_bOnline ? SplitterForm.ONLINE:SplitterForm.OFFLINE;
                this.OutputDataSet.Tables["OutputDataTable"].Rows.Add(newRow);
                OutputDataGrid.SetDataBinding(OutputDataSet, "OutputDataTable");

                // add to hastable
                m_OutputChannels.Add (oc.m_Name, oc);
            }
        }

        /// <summary>
        /// Closed fires after the form has closed. Both settings files are written on every close,
        /// replacing their earlier contents.
        /// </summary>
        private void SplitterForm_Closed(object sender, System.EventArgs e)
        {
            // save settings
            saveInputChannel (SplitterForm.DEFAULT_INPUTCHANNEL_FILE);
            saveOutputChannels (SplitterForm.DEFAULT_OUTPUTCHANNEL_FILE);
        }

        /// <summary>
        /// Restores the saved input: the stored channel type selects the combo box entry and the
        /// four parameter records replace the current fields. A missing file changes nothing. Any
        /// exception is printed to the console, and whatever was applied before it stays in place.
        /// </summary>
        private void loadInputChannel (string filename)
        {
            try {

                // read out current input channel
                FileInfo inputChannel = new FileInfo(filename);
                if (inputChannel.Exists) 
                {
                    Stream s = inputChannel.OpenRead ();
                    InputChannel loaded = (InputChannel)loadFromXML (s, typeof(InputChannel));
                    // Closed before the null check, so the file is released whether or not parsing
                    // worked.
                    s.Close ();
                    // An unreadable file keeps the defaults, so closing still writes the settings.
                    if (loaded == null)
                        return;
                    m_InputChannel = loaded;

                    // once read always off
                    m_InputChannel.m_bOnline = false;

                    // set GUI
                    InputComboBox.SelectedIndex = (int) m_InputChannel.m_ChannelType;

                    // These fields are assigned after the combo box index, so the redraw raised by
                    // SelectedIndexChanged above still shows the old values until initialize
                    // redraws the box.
                    m_InputFileParameter = m_InputChannel.m_FileParameter;
                    m_HTTPServerParameter = m_InputChannel.m_HTTPParameter;
                    m_MulticastReceiverParameter = m_InputChannel.m_MulticastParameter;
                    m_TCPServerParameter = m_InputChannel.m_TCPParameter;
                    m_bOnline = m_InputChannel.m_bOnline;

                    // m_bOnline is always false here, so each branch runs the offline path of its
                    // change...Status method, which calls the stop path, resets the status display
                    // and logs OFFLINE.
                    switch (m_InputChannel.m_ChannelType) {
                        case ChannelType.COMPort:
                            changeCOMStatus (m_bOnline);
                            break;
                        case ChannelType.File:
                            changeFileStatus (m_bOnline);
                            break;
                        case ChannelType.HTTP:
                            changeHTTPStatus (m_bOnline);
                            break;
                        case ChannelType.Multicast:
                            changeMulticastStatus (m_bOnline);
                            break;
                        case ChannelType.TCP:
                            changeTCPStatus (m_bOnline);
                            break;
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine (ex.Message);
                Console.WriteLine (ex.InnerException);
            }
        }

        /// <summary>
        /// Copies the combo box choice and the four parameter fields back into m_InputChannel and
        /// writes it as XML, overwriting the file. The online flag is stored too, but
        /// loadInputChannel always clears it. Failures, such as a path that cannot be written, only
        /// reach the console.
        /// </summary>
        private void saveInputChannel (string filename)
        {
            try 
            {                                
                // write out current InputChannel
                m_InputChannel.m_ChannelType = (Channel.ChannelType)InputComboBox.SelectedIndex;
                m_InputChannel.m_FileParameter = m_InputFileParameter;
                m_InputChannel.m_HTTPParameter = m_HTTPServerParameter;
                m_InputChannel.m_MulticastParameter = m_MulticastReceiverParameter;
                m_InputChannel.m_TCPParameter = m_TCPServerParameter;
                m_InputChannel.m_bOnline = m_bOnline;
                
                TextWriter tw = new StreamWriter(filename);
                
                saveAsXML (tw, m_InputChannel);
                tw.Close ();
                
            } catch (Exception ex) {
                Console.WriteLine (ex.Message);
                Console.WriteLine (ex.InnerException);
            }
        }

        /// <summary>
        /// Rebuilds the output table and the hashtable from the saved array, with each channel
        /// forced offline. A null from loadFromXML makes channels.Length throw, and the catch
        /// prints it, leaving the table empty. A name that repeats an earlier one makes
        /// Hashtable.Add throw after its row was added; the catch ends the loop, so later channels
        /// are not loaded.
        /// </summary>
        private void loadOutputChannels (string filename)
        {
            try {
                // read out current output channel
                FileInfo outputChannel = new FileInfo(filename);
                if (outputChannel.Exists) 
                {
                    Stream s = outputChannel.OpenRead();
                    
                    // load array from xml
                    OutputChannel[] channels = (OutputChannel[])loadFromXML(s, typeof(OutputChannel[]));
                    // Closed at once, so a file that cannot be read is not left open.
                    s.Close();

                    for (int i=0;i<channels.Length;i++) {
                        // disable thread start
                        channels[i].m_bOnline = false;

                        // add to gui
                        System.Data.DataRow newRow = OutputDataTable.NewRow();
                        newRow["Type"] = typeToString (channels[i].m_ChannelType);
                        newRow["Name"] = channels[i].m_Name;
                        newRow["Status"] = channels[i].m_bOnline ? SplitterForm.ONLINE:SplitterForm.OFFLINE;
                        this.OutputDataSet.Tables["OutputDataTable"].Rows.Add(newRow);
                        
                        // add to hastable
                        m_OutputChannels.Add (channels[i].m_Name, channels[i]);
                        
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine (ex.Message);
                Console.WriteLine (ex.InnerException);
            }
        }

        /// <summary>
        /// Writes the hashtable's channels as one XML array in hashtable enumeration order, the
        /// same array type that loadOutputChannels reads back. An empty hashtable writes an empty
        /// array.
        /// </summary>
        private void saveOutputChannels (string filename)
        {
            try {
                TextWriter tw = new StreamWriter(filename);
                
                // write channel array in xml current output channel
                // convert to array
                OutputChannel[] channels = new OutputChannel[m_OutputChannels.Count];
                m_OutputChannels.Values.CopyTo (channels, 0);
                
                saveAsXML(tw, channels);
                tw.Close ();
            } catch (Exception ex) {
                Console.WriteLine (ex.Message);
                Console.WriteLine (ex.InnerException);
            }
        }

    }
}
