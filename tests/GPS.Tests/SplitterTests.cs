/*
 * Drives the splitter's main window and output dialog through controls found by name, and
 * exercises its channel classes (TCPServer, TCPSocketListener, HTTPServer, multicast sender and
 * receiver) directly. The constructor makes a fresh temp folder the current directory for each
 * test. Dispose takes a form that is still online offline, disposes it and restores the old
 * directory. start keeps the form in m_Form so that Dispose and the helpers can reach it, and
 * dialogs are answered by PtyPair.OnDialog timers set before the click that opens them. Several
 * tests use fixed local ports, which depends on xUnit running tests one at a time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Channel;
using GPS_Splitter;
using Service;
using Xunit;

public class SplitterTests : IDisposable
{
  /// <summary>
  /// Read when the test object is created, before the constructor changes the current directory, so
  /// Dispose can return to it.
  /// </summary>
  private string m_OldDir = Environment.CurrentDirectory;
  private SplitterForm m_Form;

  /// <summary>
  /// Each test runs in a folder of its own, where "c:/..." holds the splitter's settings.
  /// </summary>
  public SplitterTests()
  {
    string dir = Path.Combine(Path.GetTempPath(), "splitter" + Guid.NewGuid().ToString("N"));
    Directory.CreateDirectory(Path.Combine(dir, "c:"));
    Environment.CurrentDirectory = dir;
  }

  public void Dispose()
  {
    // StatusButton's Tag is "1" while online and "0" after a failed start, so a form left online
    // is switched off before it is disposed.
    if (m_Form != null && !m_Form.IsDisposed && find(m_Form, "StatusButton").Tag.ToString() == "1")
      click(m_Form, "StatusButton");
    if (m_Form != null)
      m_Form.Dispose();
    Environment.CurrentDirectory = m_OldDir;
  }

  private static Control find(Control form, string name)
  {
    return form.Controls.Find(name, true)[0];
  }

  private SplitterForm start()
  {
    m_Form = new SplitterForm();
    m_Form.Show();
    return m_Form;
  }

  private string monitor()
  {
    return find(m_Form, "textBoxR").Text;
  }

  private void click(Control form, string button)
  {
    ((Button)find(form, button)).PerformClick();
  }

  private System.Data.DataTable grid()
  {
    // The grid is bound to a DataSet whose OutputDataTable holds one row per output, with Name and
    // Status columns that the tests filter with Select.
    return ((System.Data.DataSet)((DataGrid)find(m_Form, "OutputDataGrid")).DataSource).Tables["OutputDataTable"];
  }

  private static void save(string file, object settings)
  {
    StreamWriter w = new StreamWriter(file);
    // Serialized with the object's runtime type, in the XML form the splitter reads when it
    // starts.
    new System.Xml.Serialization.XmlSerializer(settings.GetType()).Serialize(w, settings);
    w.Close();
  }

  /// <summary>
  /// Clicks a row of the output grid.
  /// </summary>
  private void select(int row)
  {
    DataGrid outputs = (DataGrid)find(m_Form, "OutputDataGrid");
    Rectangle cell = outputs.GetCellBounds(row, 0);
    // OnMouseDown is protected, so it is invoked by reflection at a point 2 pixels inside the
    // row's first cell. This lets the grid's own hit test pick the row, as a click would.
    typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(outputs, new object[] { new MouseEventArgs(MouseButtons.Left, 1, cell.X + 2, cell.Y + 2, 0) });
  }

  /// <summary>
  /// Add, set the output up in the dialog, press Online there if asked, then OK.
  /// </summary>
  private void addOutput(ChannelType type, Action<OutputChannelForm> setup, bool online)
  {
    PtyPair.OnDialog(f =>
    {
      OutputChannelForm ocf = (OutputChannelForm)f;
      ((ComboBox)find(ocf, "OutputComboBox")).SelectedIndex = (int)type;
      setup(ocf);
      if (online)
        click(ocf, "StatusButton");
      ocf.DialogResult = DialogResult.OK;
    });
    // AddButton blocks in the dialog until the timer above sets DialogResult.
    click(m_Form, "AddButton");
  }

  [Fact]
  public void StartShowsOfflineComInputAndEachTypesParametersAndDialogs()
  {
    start();
    Assert.Equal("GPS-Splitter: Offline", m_Form.Text);
    ComboBox input = (ComboBox)find(m_Form, "InputComboBox");
    Control parameters = find(m_Form, "InputRichTextBox");
    Assert.Equal("COM Port", input.Text);
    Assert.Contains("Port: COM1:", parameters.Text);
    // Each choice rewrites the parameter box with that type's default parameters.
    input.SelectedIndex = 4;
    Assert.Contains("Address: 239.1.2.3", parameters.Text);
    Assert.Contains("Adapter: 127.0.0.1", parameters.Text);
    input.SelectedIndex = 2;
    Assert.Contains("URL: http://localhost:8000/", parameters.Text);
    input.SelectedIndex = 1;
    Assert.Contains("Filename: ", parameters.Text);

    input.SelectedIndex = 3;
    PtyPair.OnDialog(f => { ((TCPSocketForm)f).setPort(31002); f.DialogResult = DialogResult.OK; });
    click(m_Form, "SettingsButton");
    Assert.Contains("TCP-Port: 31002", parameters.Text);
    // Cancel leaves the port that the earlier OK set, 31002.
    PtyPair.OnDialog(f => { ((TCPSocketForm)f).setPort(31003); f.DialogResult = DialogResult.Cancel; });
    click(m_Form, "SettingsButton");
    Assert.Contains("TCP-Port: 31002", parameters.Text);
  }

  [Fact]
  public void ComInputShowsEachLineOnceAfterOfflineAndOnlineAgain()
  {
    using (PtyPair pty = new PtyPair())
    {
      start();
      // m_CommTerm is private; its port is pointed at the pty before going online.
      SerialInterfaceReader reader = (SerialInterfaceReader)typeof(SplitterForm).GetField("m_CommTerm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_Form);
      reader.settings.port = pty.A;
      click(m_Form, "StatusButton");
      Assert.Equal("GPS-Splitter Online: " + pty.A, m_Form.Text);
      pty.Write("$GPRMC,1\r\n");
      Assert.True(PtyPair.Until(() => monitor().Contains(">SerialInterfaceReader< received: $GPRMC,1"), 3000));

      click(m_Form, "StatusButton");
      // Offline and then online again: a line written once must appear once in the monitor, and
      // the 300 ms wait gives a second copy time to show.
      click(m_Form, "StatusButton");
      pty.Write("$GPRMC,2\r\n");
      Assert.True(PtyPair.Until(() => monitor().Contains("$GPRMC,2"), 3000));
      PtyPair.Until(() => false, 300);
      Assert.Equal(monitor().IndexOf("$GPRMC,2"), monitor().LastIndexOf("$GPRMC,2"));
      click(m_Form, "StatusButton");

      reader.settings.port = "/nonexistent/tty";
      // A missing port gives a message, and the input choice is left enabled.
      click(m_Form, "StatusButton");
      Assert.Contains(">>>> PORT UNAVAILABLE", monitor());
      Assert.True(find(m_Form, "InputComboBox").Enabled);
    }
  }

  [Fact]
  public void NetworkInputsShowLinesAndFreeTheirPortsWhenOffline()
  {
    start();
    ComboBox input = (ComboBox)find(m_Form, "InputComboBox");
    // The second round starts on the same default ports again, which only works if going offline
    // released them.
    for (int round = 0; round < 2; round++)
    {
      input.SelectedIndex = (int)ChannelType.TCP;
      click(m_Form, "StatusButton");
      TcpClient client = new TcpClient("127.0.0.1", TCPServer.DEFAULT_PORT);
      // The line is followed by an empty line; the monitor must show the text ended by "\r\n".
      byte[] line = Encoding.ASCII.GetBytes("$GPRMC,tcp" + round + "\r\n\r\n");
      client.GetStream().Write(line, 0, line.Length);
      Assert.True(PtyPair.Until(() => monitor().Contains(">TCPServer< received: $GPRMC,tcp" + round + "\r\n"), 3000));
      client.Close();
      click(m_Form, "StatusButton");

      input.SelectedIndex = (int)ChannelType.Multicast;
      click(m_Form, "StatusButton");
      // Sends to the group and adapter shown as the multicast defaults, on port 4711.
      MulticastSender sender = new MulticastSender("239.1.2.3", 4711, "127.0.0.1");
      sender.start();
      sender.send("$GPRMC,mc" + round);
      Assert.True(PtyPair.Until(() => monitor().Contains(">MulticastReceiver< received: $GPRMC,mc" + round + "\r\n"), 3000));
      sender.stop();
      click(m_Form, "StatusButton");

      input.SelectedIndex = (int)ChannelType.HTTP;
      click(m_Form, "StatusButton");
      // the monitor is written on the server's thread: the requests must not block this one
      int r = round;
      new System.Threading.Thread(() =>
      {
        WebClient web = new WebClient();
        // DownloadString returns only after the GET is answered, so once the POST shows up, the
        // GET is already in the monitor.
        web.DownloadString("http://localhost:8000/?tag=3&data=$GPRMC,get" + r);
        web.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
        // The body is URL-encoded, and the monitor must show it decoded.
        web.UploadString("http://localhost:8000/", "data=%24GPRMC%2Cpost" + r);
      }).Start();
      Assert.True(PtyPair.Until(() => monitor().Contains(">HTTPServer< received: $GPRMC,post" + round), 3000));
      Assert.Contains(">HTTPServer< received: $GPRMC,get" + round, monitor());
      click(m_Form, "StatusButton");
    }

    // an address that is not a literal IP is shown, and the input stays offline
    input.SelectedIndex = (int)ChannelType.TCP;
    // A host name in place of an IP leaves the input offline, with Tag "0".
    PtyPair.OnDialog(f => { ((TCPSocketForm)f).setIP("localhost"); f.DialogResult = DialogResult.OK; });
    click(m_Form, "SettingsButton");
    click(m_Form, "StatusButton");
    Assert.Equal("0", find(m_Form, "StatusButton").Tag.ToString());
    Assert.True(input.Enabled);
    // and so is a port that another program listens on
    TcpListener busy = new TcpListener(IPAddress.Loopback, 31015);
    busy.Start();
    PtyPair.OnDialog(f => { ((TCPSocketForm)f).setIP("127.0.0.1"); ((TCPSocketForm)f).setPort(31015); f.DialogResult = DialogResult.OK; });
    click(m_Form, "SettingsButton");
    click(m_Form, "StatusButton");
    busy.Stop();
    Assert.Equal("0", find(m_Form, "StatusButton").Tag.ToString());

    // a server stopped and started again listens again
    TCPServer server = new TCPServer(IPAddress.Loopback, 31013);
    string lines = "";
    server.inputDataEvent += line => lines += line;
    // Start, stop and start on one object must leave it listening.
    server.start();
    server.stop();
    server.start();
    TcpClient again = new TcpClient("127.0.0.1", 31013);
    // 14 is the byte length of "$GPRMC,again\r\n": 12 characters plus CR and LF.
    again.GetStream().Write(Encoding.ASCII.GetBytes("$GPRMC,again\r\n"), 0, 14);
    Assert.True(PtyPair.Until(() => lines.Contains("$GPRMC,again"), 3000));
    again.Close();
    server.stop();
  }

  [Fact]
  public void HttpInputServesTheServerRootWithoutData()
  {
    Directory.CreateDirectory("serverroot");
    File.WriteAllText("serverroot/index.html", "hello");
    HTTPServer server = new HTTPServer("localhost", 8002, "serverroot");
    server.start();
    try
    {
      Assert.Equal("hello", new WebClient().DownloadString("http://localhost:8002/index.html"));
      // A missing file is answered with 404, which WebClient raises as a WebException carrying the
      // response.
      WebException e = Assert.Throws<WebException>(() => new WebClient().DownloadString("http://localhost:8002/missing.html"));
      Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)e.Response).StatusCode);
    }
    finally
    {
      server.stop();
    }
  }

  [Fact]
  public void TcpListenerHandsOnLinesAndIsMarkedForDeletionWhenItsClientHangsUp()
  {
    // Port 0 lets the OS choose a free port, which the client reads back from LocalEndpoint.
    TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    TcpClient client = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
    // This server is never started; it only supplies the inputDataEvent that the socket listener
    // raises.
    TCPServer server = new TCPServer(IPAddress.Loopback, 0);
    string lines = "";
    server.inputDataEvent += line => lines += line + "|";
    TCPSocketListener socketListener = new TCPSocketListener(listener.AcceptSocket(), server);
    socketListener.StartSocketListener();
    // CRLF, LF and an empty line: the event gets "a" and "b", and nothing for the empty line.
    byte[] data = Encoding.ASCII.GetBytes("a\r\n\nb\n");
    client.GetStream().Write(data, 0, data.Length);
    Assert.True(PtyPair.Until(() => lines == "a|b|", 3000));
    Assert.False(socketListener.IsMarkedForDeletion());
    client.Close();
    // Once the client hangs up, the listener must mark itself for deletion within 3 s.
    Assert.True(PtyPair.Until(() => socketListener.IsMarkedForDeletion(), 3000));
    socketListener.StopSocketListener();
    listener.Stop();
  }

  [Fact]
  public void FileInputAndSavedChannelsComeBackAfterRestart()
  {
    // The empty second line must not be passed on.
    File.WriteAllText("log.gps", "$GPRMC,f1\r\n\r\n$GPGGA,f2\r\n");
    InputChannel inputChannel = new InputChannel();
    inputChannel.m_ChannelType = ChannelType.File;
    inputChannel.m_FileParameter = Channel.Channel.getDefaultFileParameter();
    inputChannel.m_FileParameter.filename = "log.gps";
    // Parameters for every type are saved, so switching to TCP after the restart shows the saved
    // port.
    inputChannel.m_TCPParameter = Channel.Channel.getDefaultTCPParameter();
    inputChannel.m_TCPParameter.port = 31005;
    inputChannel.m_HTTPParameter = Channel.Channel.getDefaultHTTPParameter();
    inputChannel.m_MulticastParameter = Channel.Channel.getDefaultMulticastParameter();
    save(SplitterForm.DEFAULT_INPUTCHANNEL_FILE, inputChannel);

    start();
    Assert.Equal("File", find(m_Form, "InputComboBox").Text);
    Assert.Contains("Filename: log.gps", find(m_Form, "InputRichTextBox").Text);
    addOutput(ChannelType.TCP, ocf => ocf.getTCPParameter().port = 31006, false);
    addOutput(ChannelType.COMPort, ocf => ocf.getCOMParameter().port = "/nonexistent/tty", false);
    click(m_Form, "StatusButton");
    Assert.True(PtyPair.Until(() => monitor().Contains(">FileReader< received: $GPGGA,f2"), 3000));
    // Splitting on "received:" gives 3 pieces for 2 received lines, so the empty line was dropped.
    Assert.Equal(3, monitor().Split(new string[] { "received:" }, StringSplitOptions.None).Length);
    click(m_Form, "StatusButton");
    // Closing saves the input channel and the outputs, which the next start reads back.
    m_Form.Close();

    start();
    ((ComboBox)find(m_Form, "InputComboBox")).SelectedIndex = (int)ChannelType.TCP;
    Assert.Contains("TCP-Port: 31005", find(m_Form, "InputRichTextBox").Text);
    Assert.Equal(2, grid().Rows.Count);
    // The order of the two rows is not checked, so both names are joined before looking for the
    // TCP one.
    Assert.Contains("127.0.0.1:31006", grid().Select("Status = 'Offline'")[0]["Name"] + "" + grid().Select("Status = 'Offline'")[1]["Name"]);
    // outputs that came back have no live sender: a line must pass them over
    m_Form.splitter_inputDataEvent("$GPRMC,x");

    // a saved COM input was never started, and stopping it only closes it
    ((ComboBox)find(m_Form, "InputComboBox")).SelectedIndex = (int)ChannelType.COMPort;
    m_Form.Close();
    start();
    Assert.Equal("COM Port", find(m_Form, "InputComboBox").Text);
    Assert.Contains(">>>> OFFLINE", monitor());

    // settings that cannot be read are written anew on close
    m_Form.Close();
    File.WriteAllText(SplitterForm.DEFAULT_INPUTCHANNEL_FILE, "not xml");
    start();
    m_Form.Close();
    // Reading the file back as an InputChannel shows that the replacement is valid XML.
    Stream saved = File.OpenRead(SplitterForm.DEFAULT_INPUTCHANNEL_FILE);
    Assert.NotNull(SplitterForm.loadFromXML(saved, typeof(InputChannel)));
    saved.Close();
  }

  [Fact]
  public void ClearAndDeleteKeyEmptyTheMonitor()
  {
    start();
    // Going online writes to the monitor, so there is text to clear.
    click(m_Form, "StatusButton");
    Assert.NotEqual("", monitor());
    click(m_Form, "buttonClr");
    Assert.Equal("", monitor());
    click(m_Form, "StatusButton");
    // Form_KeyDown is private, so the Delete key is sent straight to it.
    typeof(SplitterForm).GetMethod("Form_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_Form, new object[] { m_Form, new KeyEventArgs(Keys.Delete) });
    Assert.Equal("", monitor());
  }
  [Fact]
  public void OutputsAddedOnlineGetEachLineWithTheirLineEnding()
  {
    using (PtyPair pty = new PtyPair())
    {
      start();
      TcpListener tcp = new TcpListener(IPAddress.Loopback, 31007);
      tcp.Start();
      // Receivers of its own on 4712 and 8003 collect what the multicast and HTTP outputs send.
      MulticastReceiver multicast = new MulticastReceiver(IPAddress.Parse("239.1.2.3"), 4712, IPAddress.Loopback);
      HTTPServer http = new HTTPServer("localhost", 8003, "serverroot");
      string received = "";
      multicast.inputDataEvent += line => received += "mc:" + line + "|";
      http.inputDataEvent += line => received += "http:" + line + "|";
      multicast.start();
      http.start();
      try
      {
        // Each output is set online in its dialog before OK, so all five rows read Online.
        addOutput(ChannelType.COMPort, ocf => ocf.getCOMParameter().port = pty.A, true);
        addOutput(ChannelType.File, ocf => ocf.getFileParameter().filename = "out.gps", true);
        addOutput(ChannelType.TCP, ocf => ocf.getTCPParameter().port = 31007, true);
        addOutput(ChannelType.Multicast, ocf => ocf.getMulticastParameter().port = 4712, true);
        addOutput(ChannelType.HTTP, ocf => ocf.getHTTPParameter().url = "http://localhost:8003/", true);
        Assert.Equal(5, grid().Select("Status = 'Online'").Length);
        // The TCP output connected when it went online, so accepting takes that connection.
        Socket client = tcp.AcceptSocket();

        // the line goes out on another thread, as an input hands it on
        System.Threading.Thread input = new System.Threading.Thread(() => m_Form.splitter_inputDataEvent("$GPRMC,out"));
        input.Start();
        // The thread must have finished, and the multicast, HTTP and COM outputs must all have
        // received something.
        Assert.True(PtyPair.Until(() => !input.IsAlive && received.Contains("mc:") && pty.Received.Length > 0, 5000));
        // COM gets "\r\n", while file and TCP get "\n".
        Assert.Equal("$GPRMC,out\r\n", pty.Received);
        Assert.Equal("$GPRMC,out\n", File.ReadAllText("out.gps"));
        byte[] buffer = new byte[64];
        Assert.Equal("$GPRMC,out\n", Encoding.ASCII.GetString(buffer, 0, client.Receive(buffer)));
        // Multicast and HTTP can arrive in either order; Replace puts them in one order before
        // comparing.
        Assert.Equal("mc:$GPRMC,out|http:$GPRMC,out|", received.Replace("http:$GPRMC,out|mc:$GPRMC,out|", "mc:$GPRMC,out|http:$GPRMC,out|"));

        client.Close();

        // the TCP output is set offline, and removing it stops it once more
        select(2);
        PtyPair.OnDialog(f => { click(f, "StatusButton"); f.DialogResult = DialogResult.OK; });
        click(m_Form, "ModifyButton");
        Assert.Equal("Offline", grid().Rows[4]["Status"]);
      }
      finally
      {
        // Every row is removed, confirming each dialog, before the receivers close.
        while (grid().Rows.Count > 0)
        {
          select(0);
          PtyPair.OnDialog(f => f.DialogResult = DialogResult.OK);
          click(m_Form, "RemoveButton");
        }
        tcp.Stop();
        multicast.stop();
        http.stop();
      }
    }
  }

  [Fact]
  public void OutputsThatCannotStartStayOfflineAndADuplicateNameIsRefused()
  {
    start();
    string state = null;
    string errors = "";
    PtyPair.OnDialog(f =>
    {
      OutputChannelForm ocf = (OutputChannelForm)f;
      ComboBox type = (ComboBox)find(ocf, "OutputComboBox");
      // an address that is not a literal IP is shown; no server listens on 31014
      type.SelectedIndex = (int)ChannelType.TCP;
      ocf.getTCPParameter().ip = "localhost";
      // A second timer answers the error box that StatusButton opens inside the dialog; errors
      // collects its title.
      PtyPair.OnDialog(box => { errors += box.Text + "|"; box.DialogResult = DialogResult.OK; });
      click(ocf, "StatusButton");
      ocf.getTCPParameter().ip = "127.0.0.1";
      ocf.getTCPParameter().port = 31014;
      click(ocf, "StatusButton");
      // The failed start leaves the dialog's status at Offline.
      state = find(ocf, "StatusButton").Text;
      // the same for a multicast group, and for an adapter this host does not have
      type.SelectedIndex = (int)ChannelType.Multicast;
      ocf.getMulticastParameter().adapter = "localhost";
      PtyPair.OnDialog(box => { errors += box.Text + "|"; box.DialogResult = DialogResult.OK; });
      click(ocf, "StatusButton");
      ocf.getMulticastParameter().adapter = "10.255.255.1";
      click(ocf, "StatusButton");
      state += find(ocf, "StatusButton").Text;
      // Cancel adds no row.
      f.DialogResult = DialogResult.Cancel;
    });
    click(m_Form, "AddButton");
    Assert.Equal("Error creating OutputChannel|Error creating OutputChannel|", errors);
    Assert.Equal("OfflineOffline", state);

    addOutput(ChannelType.COMPort, ocf =>
    {
      ocf.getCOMParameter().port = "/nonexistent/tty";
      click(ocf, "StatusButton");
      state = find(ocf, "StatusButton").Text;
    }, false);
    Assert.Equal("Offline", state);
    // The output is added anyway, as an offline row.
    Assert.Equal("Offline", grid().Rows[0]["Status"]);

    string message = null;
    // The same port gives the same name, so this second COM output is refused with an "Error" box
    // and the grid keeps one row.
    addOutput(ChannelType.COMPort, ocf =>
    {
      ocf.getCOMParameter().port = "/nonexistent/tty";
      PtyPair.OnDialog(f => { message = f.Text; f.DialogResult = DialogResult.OK; });
    }, false);
    Assert.Equal("Error", message);
    Assert.Equal(1, grid().Rows.Count);
  }

  [Fact]
  public void ModifyMovesTheRowToTheEndAndRemoveAsksFirst()
  {
    start();
    // with no row, Remove and Modify do nothing
    System.Windows.Forms.Timer pending = PtyPair.OnDialog(f => f.DialogResult = DialogResult.OK);
    click(m_Form, "RemoveButton");
    pending.Stop();
    click(m_Form, "ModifyButton");
    addOutput(ChannelType.TCP, ocf => ocf.getTCPParameter().port = 31008, false);
    addOutput(ChannelType.TCP, ocf => ocf.getTCPParameter().port = 31009, false);
    DataGrid outputs = (DataGrid)find(m_Form, "OutputDataGrid");

    // a grid shown empty, then filled: the second row can be chosen
    select(1);
    PtyPair.OnDialog(f =>
    {
      Assert.Contains("TCP-Port: 31009", find(f, "OutputRichTextBox").Text);
      ((OutputChannelForm)f).getTCPParameter().port = 31010;
      f.DialogResult = DialogResult.OK;
    });
    click(m_Form, "ModifyButton");
    // Modify moves the edited row to the end; here it was already last, so 31008 stays first.
    Assert.Equal("127.0.0.1:31008", grid().Rows[0]["Name"]);
    Assert.Equal("127.0.0.1:31010", grid().Rows[1]["Name"]);

    // a new name that another channel has is refused, and both rows stay
    string message = null;
    select(1);
    PtyPair.OnDialog(f =>
    {
      ((OutputChannelForm)f).getTCPParameter().port = 31008;
      // The error box opens after OK, so its timer is armed inside the dialog's answer.
      PtyPair.OnDialog(box => { message = box.Text; box.DialogResult = DialogResult.OK; });
      f.DialogResult = DialogResult.OK;
    });
    click(m_Form, "ModifyButton");
    Assert.Equal("Error", message);
    Assert.Equal(2, grid().Rows.Count);
    Assert.Equal("127.0.0.1:31010", grid().Rows[1]["Name"]);

    select(1);
    // Cancel keeps both rows and leaves the selection on row 1.
    PtyPair.OnDialog(f => f.DialogResult = DialogResult.Cancel);
    click(m_Form, "RemoveButton");
    Assert.Equal(2, grid().Rows.Count);
    Assert.Equal(1, outputs.CurrentRowIndex);
    PtyPair.OnDialog(f => f.DialogResult = DialogResult.OK);
    click(m_Form, "RemoveButton");
    Assert.Equal(1, grid().Rows.Count);
    Assert.Equal("127.0.0.1:31008", grid().Rows[0]["Name"]);

    addOutput(ChannelType.TCP, ocf => ocf.getTCPParameter().port = 31011, false);
    // After the removal and a new add, row 1 can still be selected.
    select(1);
    Assert.Equal(1, outputs.CurrentRowIndex);
  }
}
