/*
 * Drives the simulator's terminal window and its static BaseTerm state: the menus and About box,
 * settings read from XML and changed in the Settings dialog, and going online against a missing
 * port and against a PtyPair. settings, frm and term are static and shared between tests, so each
 * test that uses them first sets a new SerialInterfaceSettings. Dialogs are answered by
 * PtyPair.OnDialog timers armed before the click that opens them, because that click blocks until
 * the dialog closes.
 */
extern alias sim;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using BaseTerm = sim::BaseTerm;
using TermForm = sim::TermForm;
using SerialInterfaceSettings = sim::Service.SerialInterfaceSettings;
using SettingsForm = sim::Service.SettingsForm;

public class SimulatorTests
{
  private static Control find(Control form, string name)
  {
    // Searches nested controls too; the [0] index throws when no control has the name.
    return form.Controls.Find(name, true)[0];
  }

  [Fact]
  public void StartShowsOfflineWindowWithFileAndHelpMenus()
  {
    TermForm form = new TermForm();
    Assert.Equal("GPS-Log: Offline", form.Text);
    Assert.Equal("File", form.Menu.MenuItems[0].Text);
    Assert.Equal("Save", form.Menu.MenuItems[0].MenuItems[0].Text);
    Assert.Equal("Exit", form.Menu.MenuItems[0].MenuItems[2].Text);
    Assert.Equal("About", form.Menu.MenuItems[1].MenuItems[0].Text);
    string about = null;
    form.Show();
    PtyPair.OnDialog(f => { about = f.Text + ":" + find(f, "NameLabel").Text; f.DialogResult = DialogResult.OK; });
    form.Menu.MenuItems[1].MenuItems[0].PerformClick();
    Assert.Equal("About:GPS-Simulator", about);
    form.Dispose();
  }

  [Fact]
  public void SettingsFileNamesThePortAndABadFileLoadsNothing()
  {
    string xml = "<SerialInterfaceSettings><port>/dev/ttyX</port><baudRate>4800</baudRate></SerialInterfaceSettings>";
    SerialInterfaceSettings settings = SerialInterfaceSettings.LoadFromXML(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(xml)));
    Assert.Equal("/dev/ttyX", settings.port);
    Assert.Equal(4800, settings.baudRate);
    // Text that is not settings XML gives null rather than an exception.
    Assert.Null(SerialInterfaceSettings.LoadFromXML(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("no settings"))));
  }

  [Fact]
  public void SettingsDialogChangesPortAndBaudOnlyOnOk()
  {
    BaseTerm.settings = new SerialInterfaceSettings();
    PtyPair.OnDialog(f => { find(f, "PortTextBox").Text = "/dev/ttyY"; find(f, "BaudComboBox").Text = "19200"; f.DialogResult = DialogResult.OK; });
    BaseTerm.term.Settings();
    Assert.Equal("/dev/ttyY", BaseTerm.settings.port);
    Assert.Equal(19200, BaseTerm.settings.baudRate);
    // Cancel leaves the settings as the earlier OK left them, so the port stays /dev/ttyY.
    PtyPair.OnDialog(f => { find(f, "PortTextBox").Text = "/dev/ttyZ"; f.DialogResult = DialogResult.Cancel; });
    BaseTerm.term.Settings();
    Assert.Equal("/dev/ttyY", BaseTerm.settings.port);
  }

  [Fact]
  public void PortThatDoesNotExistSaysSoAndStaysOffline()
  {
    BaseTerm.settings = new SerialInterfaceSettings();
    BaseTerm.settings.port = "/nonexistent/tty";
    BaseTerm.frm = new TermForm();
    BaseTerm.frm.Show();
    Button online = (Button)find(BaseTerm.frm, "buttonO");
    // Going online with a path that does not exist writes a message into the output box instead of
    // opening the port.
    online.PerformClick();
    Assert.Contains(">>>> PORT UNAVAILABLE", find(BaseTerm.frm, "OutputTextBox").Text);
    Assert.Equal("Offline", online.Text);
    BaseTerm.frm.Dispose();
  }

  [Fact]
  public void OnlineSendsEachLineShowsWhatComesBackAndOfflineStops()
  {
    using (PtyPair pty = new PtyPair())
    {
      BaseTerm.settings = new SerialInterfaceSettings();
      BaseTerm.settings.port = pty.A;
      BaseTerm.frm = new TermForm();
      BaseTerm.frm.Show();
      Button online = (Button)find(BaseTerm.frm, "buttonO");
      Control text = find(BaseTerm.frm, "OutputTextBox");
      // the test host starts elsewhere than bin/, so the form is pointed at the shipped log
      string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/GPSData.gps");
      // m_Filename is private, so reflection points the form at the log next to the test binaries.
      typeof(TermForm).GetField("m_Filename", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(BaseTerm.frm, log);
      string first = File.ReadAllLines(log)[0];

      online.PerformClick();
      Assert.True(PtyPair.Until(() => pty.Received.Contains("\n"), 3000));
      // Exact equality shows that the first log line arrives alone, ended by "\n".
      Assert.Equal(first + "\n", pty.Received);
      Assert.Contains(first, text.Text);
      Assert.True(find(BaseTerm.frm, "SaveButton").Enabled);

      pty.Write("$ECHO\r\n");
      Assert.True(PtyPair.Until(() => text.Text.Contains("$ECHO"), 3000));

      online.PerformClick();
      Assert.False(BaseTerm.term.Online);
      Assert.Equal("Offline", online.Text);
      Assert.False(find(BaseTerm.frm, "SaveButton").Enabled);
      // Two 1.5 s waits with equal lengths show that nothing is sent after going offline.
      PtyPair.Until(() => false, 1500);
      int sent = pty.Received.Length;
      PtyPair.Until(() => false, 1500);
      Assert.Equal(sent, pty.Received.Length);

      online.PerformClick();
      // Going online a second time resumes sending to the same pty.
      Assert.True(PtyPair.Until(() => pty.Received.Length > sent, 3000));
      online.PerformClick();
      // the sending thread ends within a second of Offline
      PtyPair.Until(() => false, 1500);

      ((Button)find(BaseTerm.frm, "buttonClr")).PerformClick();
      Assert.Equal("", text.Text);

      // closing the window while online stops the sending thread, which must not write to the
      // closed form
      online.PerformClick();
      Assert.True(PtyPair.Until(() => text.Text.Length > 0, 3000));
      // The sending thread's stop message is caught on the console, which is restored before
      // asserting so that a failure does not leave the output redirected.
      StringWriter console = new StringWriter();
      TextWriter stdout = Console.Out;
      Console.SetOut(console);
      BaseTerm.frm.Close();
      Assert.False(BaseTerm.term.Online);
      bool ended = PtyPair.Until(() => console.ToString().Contains("The end of the stream"), 2500);
      Console.SetOut(stdout);
      Assert.True(ended);
    }
  }
}
