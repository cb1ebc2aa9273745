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
    form.Dispose();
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
      typeof(TermForm).GetField("m_Filename", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(BaseTerm.frm, log);
      string first = File.ReadAllLines(log)[0];

      online.PerformClick();
      Assert.True(PtyPair.Until(() => pty.Received.Contains("\n"), 3000));
      Assert.Equal(first + "\n", pty.Received);
      Assert.Contains(first, text.Text);
      Assert.True(find(BaseTerm.frm, "SaveButton").Enabled);

      pty.Write("$ECHO\r\n");
      Assert.True(PtyPair.Until(() => text.Text.Contains("$ECHO"), 3000));

      online.PerformClick();
      Assert.False(BaseTerm.term.Online);
      Assert.Equal("Offline", online.Text);
      Assert.False(find(BaseTerm.frm, "SaveButton").Enabled);
      PtyPair.Until(() => false, 1500);
      int sent = pty.Received.Length;
      PtyPair.Until(() => false, 1500);
      Assert.Equal(sent, pty.Received.Length);

      online.PerformClick();
      Assert.True(PtyPair.Until(() => pty.Received.Length > sent, 3000));
      online.PerformClick();
      // the sending thread ends within a second of Offline
      PtyPair.Until(() => false, 1500);

      ((Button)find(BaseTerm.frm, "buttonClr")).PerformClick();
      Assert.Equal("", text.Text);
      BaseTerm.frm.Dispose();
    }
  }
}
