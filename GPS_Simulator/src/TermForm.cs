/*
 * Replays a GPS log file over a serial link through BaseTerm.term and echoes each sent line in a
 * read-only rich text box. Going online through buttonO opens the port and calls start, which
 * launches a background thread that reads the file line by line, logs each line, waits one second
 * and transmits it as printable ASCII followed by a line feed. The UI thread and the sending
 * thread share the m_bStopSending and m_bPauseSending flags, and the thread checks them after each
 * line. Display helpers marshal to the UI thread with BeginInvoke and are dispatched by
 * InvokeFunction using a numeric type code.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

using JH.CommBase;

/// <summary>
/// GPS-Simulator (GPSForm=main form)
/// </summary>
public class TermForm : Form
{    
	/*delegate declaration*/
#region Delegates
	private delegate void InvokeDelegate(string s, int t);
#endregion

	/// <summary>
	/// In this code, inEscape, esc and mark are only reset, by buttonClr_Click.
	/// </summary>
	private bool			inEscape = false;
	/// <summary>
	/// Collects the strings passed to ShowChar and is emptied when a "&lt;LF&gt;" token arrives.
	/// </summary>
	private string Alarmline = "";
	private string			esc;
	private string			mark;
	private InfoForm		info;

	/// <summary>
	/// The default replay file is resolved relative to the executable's folder, so the data folder
	/// sits one level above it.
	/// </summary>
	private string m_Filename = System.IO.Path.Combine(Application.StartupPath, "../data/GPSData.gps");
	/// <summary>
	/// Set by the UI thread and read by the sending thread after each line; when it is true, the
	/// read loop in sendFile ends.
	/// </summary>
	private bool m_bStopSending = false;
	/// <summary>
	/// While this is true, the sending thread sleeps in one-second steps after a line instead of
	/// reading the next one.
	/// </summary>
	private bool m_bPauseSending = false;
	private Button buttonO;
	private Button buttonSet;
	private Button buttonClr;
	private ToolTip toolTip;
	private Label label2;
	private RichTextBox OutputTextBox;
	private MainMenu mainMenu1;
	private MenuItem menuItem1;
	private MenuItem menuItem5;
	private MenuItem menuItem20;
	private MenuItem AboutMenuItem;
	private MenuItem ExitMenuItem;
	private Button SaveButton;
	private MenuItem SaveMenuItem;
	private System.ComponentModel.IContainer components;
  
    #region Konstruktor
    public TermForm()
    {
      InitializeComponent();
    }
  #endregion

  /// <summary>
  /// String zeichenweise verschicken
  /// </summary>
  /// <param name="line">String</param>
  private void sendLine(string line)
	{
		// Each character is cast to a byte, and anything outside 32..126 is skipped, so tabs, CR
		// and LF in the file never reach the port.
		foreach (char d in line.ToCharArray())
		{
			byte b = (byte)d;
			if (b < 32 || b > 126)
				continue;
			BaseTerm.term.SendChar(b);
		}
		// The terminator is always a single LF control, whatever line endings the file used.
		BaseTerm.term.SendCtrl("LF");
	}

	private delegate void LogDelegate(string line);

	private void logLine(string line)
	{
		// The sending thread calls this, and OutputTextBox must be written on the UI thread.
		if (InvokeRequired)
		{
			// BeginInvoke queues the call and returns at once, so the sending thread does not wait
			// for the text box.
			BeginInvoke(new LogDelegate(logLine), new object[] { line });
			return;
		}
		Color color = OutputTextBox.SelectionColor;
		OutputTextBox.SelectionColor = Color.Green;
		OutputTextBox.AppendText("Send " + DateTime.Now.ToLongTimeString());
		OutputTextBox.SelectionColor = color;
		OutputTextBox.AppendText(line);
		OutputTextBox.AppendText("\r\n");
	}
	
	private void startThread()
	{
		// Runs on the worker thread: sendFile blocks until the file ends or stop is set, and then
		// both flags are cleared so a later start begins afresh.
		sendFile(m_Filename);
		this.Refresh();
		m_bStopSending = false;
		m_bPauseSending = false;
	}

	private void sendFile(string filename)
	{
		// A missing file is reported only on the console, so the form shows nothing and the thread
		// ends at once.
		if(!System.IO.File.Exists(filename)) 
		{
			System.Console.WriteLine("{0} does not exist.", filename);
			return;
		}

		System.IO.StreamReader sr = System.IO.File.OpenText(filename);
		string input;
		while ((input = sr.ReadLine()) != null)
		{
			// The line is logged before the one-second delay, so the display runs about a second
			// ahead of the port.
			logLine(input); //LogFile-Anzeige

			/* Senden der Nachricht */
			System.Threading.Thread.Sleep(1000);
			sendLine(input);
			while (m_bPauseSending) System.Threading.Thread.Sleep(1000);
			if (m_bStopSending == true)
			{
				break;
			}
		}

		System.Console.WriteLine ("The end of the stream has been reached.");
		sr.Close();
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{ 
		if(disposing)
		{
			// The sending thread is stopped and the port closed before the form's components are
			// disposed.
			m_bStopSending = true;
			BaseTerm.term.Close();
			
			if(components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}
    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
		{ 
		  this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TermForm));
      this.buttonO = new Button();
      this.buttonSet = new Button();
      this.OutputTextBox = new RichTextBox();
      this.buttonClr = new Button();
      this.toolTip = new ToolTip(this.components);
      this.SaveButton = new Button();
      this.label2 = new Label();
      this.mainMenu1 = new MainMenu();
      this.menuItem1 = new MenuItem();
      this.SaveMenuItem = new MenuItem();
      this.menuItem20 = new MenuItem();
      this.ExitMenuItem = new MenuItem();
      this.menuItem5 = new MenuItem();
      this.AboutMenuItem = new MenuItem();
      this.SuspendLayout();
      // 
      // buttonO
      // 
      this.buttonO.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left)
        | AnchorStyles.Right);
      this.buttonO.FlatStyle = FlatStyle.Standard;
      this.buttonO.Location = new System.Drawing.Point(120, 416);
      this.buttonO.Name = "buttonO";
      this.buttonO.TabIndex = 3;
      this.buttonO.TabStop = false;
      this.buttonO.Tag = "0";
      this.buttonO.Text = "Offline";
      this.toolTip.SetToolTip(this.buttonO, "Press to change between Offline and Online");
      this.buttonO.Click += new EventHandler(this.buttonO_Click);
      // 
      // buttonSet
      // 
      this.buttonSet.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left)
        | AnchorStyles.Right);
      this.buttonSet.FlatStyle = FlatStyle.Standard;
      this.buttonSet.Location = new System.Drawing.Point(32, 416);
      this.buttonSet.Name = "buttonSet";
      this.buttonSet.TabIndex = 12;
      this.buttonSet.TabStop = false;
      this.buttonSet.Text = "Settings";
      this.toolTip.SetToolTip(this.buttonSet, "Press to show the settings dialog");
      this.buttonSet.Click += new EventHandler(this.buttonSet_Click);
      // 
      // OutputTextBox
      // 
      this.OutputTextBox.Anchor = ((((AnchorStyles.Top | AnchorStyles.Bottom) 
          | AnchorStyles.Left) 
          | AnchorStyles.Right));
      this.OutputTextBox.BackColor = Color.LightGray;
      this.OutputTextBox.DetectUrls = false;
      this.OutputTextBox.Font = new System.Drawing.Font("Courier New", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.OutputTextBox.HideSelection = false;
      this.OutputTextBox.Location = new System.Drawing.Point(16, 64);
      this.OutputTextBox.Name = "OutputTextBox";
      this.OutputTextBox.ReadOnly = true;
      this.OutputTextBox.ShowSelectionMargin = true;
      this.OutputTextBox.Size = new System.Drawing.Size(624, 320);
      this.OutputTextBox.TabIndex = 13;
      this.OutputTextBox.Text = "";
      // 
      // buttonClr
      // 
      this.buttonClr.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left)
        | AnchorStyles.Right);
      this.buttonClr.FlatStyle = FlatStyle.Standard;
      this.buttonClr.Location = new System.Drawing.Point(552, 416);
      this.buttonClr.Name = "buttonClr";
      this.buttonClr.TabIndex = 14;
      this.buttonClr.TabStop = false;
      this.buttonClr.Text = "Clear";
      this.toolTip.SetToolTip(this.buttonClr, "Press to clear the send and receive text boxes");
      this.buttonClr.Click += new EventHandler(this.buttonClr_Click);
      // 
      // SaveButton
      // 
      this.SaveButton.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left)
        | AnchorStyles.Right);
      this.SaveButton.Enabled = false;
      this.SaveButton.FlatStyle = FlatStyle.Standard;
      this.SaveButton.Location = new System.Drawing.Point(464, 416);
      this.SaveButton.Name = "SaveButton";
      this.SaveButton.TabIndex = 17;
      this.SaveButton.TabStop = false;
      this.SaveButton.Text = "Save";
      this.toolTip.SetToolTip(this.SaveButton, "Save transmitted data to file");
      this.SaveButton.Click += new EventHandler(this.SaveButton_Click);
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(16, 32);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(100, 16);
      this.label2.TabIndex = 23;
      this.label2.Text = "Input:";
      // 
      // mainMenu1
      // 
      this.mainMenu1.MenuItems.AddRange(
        new MenuItem[] { this.menuItem1,
                         this.menuItem5});
      // 
      // menuItem1
      // 
      this.menuItem1.Index = 0;
      this.menuItem1.MenuItems.AddRange(
        new MenuItem[] { this.SaveMenuItem,
                         this.menuItem20,
                         this.ExitMenuItem});
      this.menuItem1.Text = "File";
      // 
      // SaveMenuItem
      // 
      this.SaveMenuItem.Index = 0;
      this.SaveMenuItem.Enabled = false;
      this.SaveMenuItem.Text = "Save";
      this.SaveMenuItem.Click += new EventHandler(this.SaveMenuItem_Click);
      // 
      // menuItem20
      // 
      this.menuItem20.Index = 1;
      this.menuItem20.Text = "-";
      // 
      // ExitMenuItem
      // 
      this.ExitMenuItem.Index = 2;
      this.ExitMenuItem.Text = "Exit";
      this.ExitMenuItem.Click += new EventHandler(this.ExitMenuItem_Click);
      // 
      // menuItem5
      // 
      this.menuItem5.Index = 1;
      this.menuItem5.MenuItems.AddRange(
        new MenuItem[] { this.AboutMenuItem});
      this.menuItem5.Text = "Help";
      // 
      // AboutMenuItem
      // 
      this.AboutMenuItem.Index = 0;
      this.AboutMenuItem.Text = "About";
      this.AboutMenuItem.Click += new EventHandler(this.AboutMenuItem_Click);
      // 
      // TermForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(656, 473);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.SaveButton);
      this.Controls.Add(this.buttonClr);
      this.Controls.Add(this.OutputTextBox);
      this.Controls.Add(this.buttonSet);
      this.Controls.Add(this.buttonO);
      this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
      this.KeyPreview = true;
      this.Menu = this.mainMenu1;
      this.MinimumSize = new System.Drawing.Size(434, 180);
      this.Name = "TermForm";
      this.Text = "GPS-Log: Offline";
      this.Load += new EventHandler(this.BaseTermForm_Load);
      this.ResumeLayout(false);
    }

    #endregion

    private void buttonO_Click(object sender, System.EventArgs e)
	{
		// Tag is "1" when online and "0" when offline. Going offline closes the info form, sets
		// the stop flag and closes the port.
		if (buttonO.Tag.ToString() == "1")
		{
			if (info != null)
				info.Close();
			info = null;
			m_bStopSending = true;
			BaseTerm.term.Close();
			buttonO.Tag = "0";
			buttonO.Text = "Offline";
			SaveButton.Enabled = false;
			SaveMenuItem.Enabled = false;
		}
		else
		{
			try
			{
				// If Open returns false, the form stays offline and a message is printed. A
				// CommPortException is shown in red instead.
				if (BaseTerm.term.Open() == true)
				{
					buttonO.Tag = "1";
					buttonO.Text = "Online";
					SaveButton.Enabled = true;
					SaveMenuItem.Enabled = true;
					start();
				}
				else
					ShowMsg(">>>> PORT UNAVAILABLE");
			}
			catch (CommPortException ex)
			{
				ShowException(ex);
			}
		}
	}

    #region Anzeige-MethodeN
      /// <summary>
    /// Zeigt eine Exception (Fehler) in der OutputTextBox an
    /// </summary>
    /// <param name="e">CommPortException</param>
    public void ShowException(CommPortException e)
    {
      // The caller's selection color is saved and restored at the end, so text appended later
      // keeps its earlier color.
      Color color = OutputTextBox.SelectionColor;
      OutputTextBox.SelectionColor = Color.Red;
      OutputTextBox.AppendText("\r\n>>>> EXCEPTION\r\n");
      OutputTextBox.SelectionColor = Color.Red;
      OutputTextBox.AppendText(e.Message);
      if (e.InnerException != null)
      {
        OutputTextBox.AppendText("\r\n");
        OutputTextBox.SelectionColor = Color.Red;
        OutputTextBox.AppendText(e.InnerException.Message);
      }
      OutputTextBox.SelectionColor = Color.Red;
      OutputTextBox.AppendText("\r\n>>>> END EXCEPTION\r\n");
      OutputTextBox.SelectionColor = color;
    }

    public void ShowChar(string s, bool nl)
    {
      object [] data = new object[2];
      // When nl is true, type 1 is used (text plus CRLF). Otherwise type 2 is used, where "<CR>"
      // and "<LF>" tokens become real control characters.
      int DataType = (nl) ? 1 : 2;
      data[0] = s;
      data[1] = DataType;
    
      if (InvokeRequired)
      {
        BeginInvoke(new InvokeDelegate(InvokeFunction), data);
      }
      else
        InvokeFunction(s,DataType);

			// Alarmline is updated on the calling thread, after the display call has been queued
			// or run.
			Alarmline += s;
			if (s == "<LF>")
			{
				Console.WriteLine(s);
				Alarmline = "";

			}

    }

    public void ShowMsg(string s)
    {
      object [] data = new object[2];
      int DataType = 3;
      data[0] = s;
      data[1] = DataType;
    
      if (InvokeRequired)
        BeginInvoke(new InvokeDelegate(InvokeFunction), data);
      else
        InvokeFunction(s,DataType);
    }

    public void SetIndics(bool CTS, bool DSR, bool RLSD, bool Rng)
    {
      object [] data = new object[2];
      // The flags are packed in the order CTS, DSR, RLSD, Rng. For example, true, false, true,
      // false gives "1010". InvokeFunction does nothing with type 4.
      string s = ((CTS ? "1" : "0") + (DSR ? "1" : "0") +
        (RLSD ? "1" : "0") + (Rng ? "1" : "0"));
      int DataType = 4;
      data[0] = s;
      data[1] = DataType;
    
      if (InvokeRequired)
        BeginInvoke(new InvokeDelegate(InvokeFunction), data);
      else
        InvokeFunction(s,DataType);
    }
	#endregion

    private void InvokeFunction(string s, int t)
    {
      // The codes are: 1 for a line, 2 for raw characters, 3 for a green message framed by blank
      // lines, and 4 for no output. Any other code is ignored.
      switch (t)
      {
        case 1:
          OutputTextBox.AppendText(s);
          OutputTextBox.AppendText("\r\n");
          break;
        case 2:
          if (s == "<CR>")
            s = "\r";
          if (s == "<LF>")
            s = "\n";
          OutputTextBox.AppendText(s);
          break;
        case 3:
          Color color = OutputTextBox.SelectionColor;
          OutputTextBox.SelectionColor = Color.Green;
          OutputTextBox.AppendText("\r\n" + s + "\r\n");
          OutputTextBox.SelectionColor = color;
          break;
        case 4:
          break;
      }
    }

    private void save()
    {
      SaveFileDialog sfd = new SaveFileDialog();

      sfd.InitialDirectory = System.IO.Path.Combine(Application.StartupPath, "../data");
      sfd.Filter = "GPS logfiles (*.gps)|*.gps|All files (*.*)|*.*";
      // FilterIndex is 1-based, so 2 preselects "All files".
      sfd.FilterIndex = 2;
      sfd.RestoreDirectory = true;

      if (sfd.ShowDialog() == DialogResult.OK)
      {
        if (sfd.FileName.Length > 0)
          OutputTextBox.SaveFile(sfd.FileName,RichTextBoxStreamType.RichText);
      }
    }

    private void settings()
    {
      BaseTerm.term.Settings();
    }

  	private void start()
  	{
      this.Refresh();
  		// While a send is paused, no new thread is started. Clearing the pause flag below lets the
  		// waiting thread continue instead.
  		if (m_bPauseSending == false)
  		{ 
  		  Thread thread = new Thread(new ThreadStart(startThread));
  		  thread.Start();
  		}
  		m_bPauseSending = false;
  		m_bStopSending = false;
  	}

    private void checkBox_CheckedChanged(object sender, System.EventArgs e)
    {
      // The sender is cast to CheckBox, so this handler only works for checkbox events.
      BaseTerm.term.OPClick((CheckBox)sender);
    }

    #region OnEvents

    public void OnClose()
    {
      OutputTextBox.BackColor = Color.LightGray;
      buttonSet.Enabled = true;
      buttonO.Tag = "0";
      buttonO.Text = "Offline";

      // The title shows the settings file name in brackets when one is set.
      if (BaseTerm.settingsFileName == "")
        this.Text = "GPS-Simuation: Offline";
      else
        this.Text = "GPS-Simuation: Offline [" + BaseTerm.settingsFileName + "]";
    }

    public void OnOpen()
    {
      buttonO.Tag = "1";
      buttonO.Text = "Online";
      // The settings button stays disabled while the port is online and is re-enabled by OnClose.
      buttonSet.Enabled = false;
      OutputTextBox.BackColor = Color.White;

      this.Text = "GPS-Simuation Online: " + BaseTerm.settings.port;
      this.Refresh();
    }

    #endregion

    private void buttonStatus_Click(object sender, System.EventArgs e)
    {
      // A new InfoForm is created if none exists or the earlier one was disposed; it is then shown
      // modeless.
      if (info == null)
        info = new InfoForm();
                            
      if (info.IsDisposed)
        info = new InfoForm();
                            
      info.Show();
    }

    private void buttonSet_Click(object sender, System.EventArgs e)
    {
      settings();
    }

    private void buttonClr_Click(object sender, System.EventArgs e)
    {
      OutputTextBox.Text = "";
      inEscape = false;
      esc = "";
      mark = "";
    }

    private void BaseTermForm_Load(object sender, System.EventArgs e)
    {
    }

    private void SaveButton_Click(object sender, System.EventArgs e)
    {
      save();
    }

	private void AboutMenuItem_Click(object sender, System.EventArgs e)
	{
		GPS_Simulator.AboutForm about = new GPS_Simulator.AboutForm();
		about.ShowDialog();
	}

	private void SaveMenuItem_Click(object sender, System.EventArgs e)
	{
		save();
	}

	private void ExitMenuItem_Click(object sender, System.EventArgs e)
	{
		Application.Exit();
	}

	private void SettingsMenuItem_Click(object sender, System.EventArgs e)
	{
		settings();
	}
}
