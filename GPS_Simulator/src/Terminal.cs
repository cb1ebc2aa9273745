using System;
using System.Windows.Forms;
using JH.CommBase;
using Service;

/// <summary>
/// The simulator's serial port: sends what TermForm gives it and shows what comes back.
/// </summary>
public class Terminal : CommBase
{
  protected override CommBaseSettings CommSettings()
  {
    return BaseTerm.settings;
  }

  /// <summary>
  /// The sending thread may still be between two lines when the port is closed; what it sends
  /// then is dropped.
  /// </summary>
  public void SendChar(byte c)
  {
    if (Online)
      Send(c);
  }

  /// <summary>
  /// Sends the ASCII control code of that name, as "LF" or "CR".
  /// </summary>
  public void SendCtrl(string s)
  {
    SendChar((byte)(ASCII)Enum.Parse(typeof(ASCII), s));
  }

  public void Settings()
  {
    SettingsForm form = new SettingsForm(BaseTerm.settings);
    if (form.ShowDialog() == DialogResult.OK)
      BaseTerm.settings = form.getSettings();
  }

  /// <summary>
  /// A check box that opens the port while it is checked.
  /// </summary>
  public void OPClick(CheckBox box)
  {
    if (box.Checked)
      Open();
    else
      Close();
  }

  protected override void OnOpen()
  {
    BaseTerm.frm.OnOpen();
  }

  protected override void OnClose()
  {
    BaseTerm.frm.OnClose();
  }

  protected override void OnRxChar(byte c)
  {
    // printable characters as themselves, control codes by name: "<CR>", "<LF>" ...
    if (c < 32 || c == 127)
      BaseTerm.frm.ShowChar("<" + ((ASCII)c).ToString() + ">", false);
    else
      BaseTerm.frm.ShowChar(((char)c).ToString(), false);
  }
}
