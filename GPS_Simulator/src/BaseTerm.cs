using System;
using System.IO;
using System.Windows.Forms;
using Service;

/// <summary>
/// GPS-Simulator start: the port settings, the terminal and the main form.
/// </summary>
public class BaseTerm
{
  public static Terminal term = new Terminal();
  public static SerialInterfaceSettings settings = new SerialInterfaceSettings();
  public static string settingsFileName = "";
  public static TermForm frm;

  [STAThread]
  static int Main(string[] args)
  {
    // A single argument naming an existing file loads the port settings from it.
    if (args.Length == 1)
    {
      FileInfo file = new FileInfo(args[0]);
      if (file.Exists)
      {
        settingsFileName = file.Name;
        Stream s = file.OpenRead();
        settings = SerialInterfaceSettings.LoadFromXML(s);
        s.Close();
        if (settings == null)
        {
          MessageBox.Show("Bad settings file", "GPS-Simulator", MessageBoxButtons.OK);
          return 0;
        }
      }
    }
    frm = new TermForm();
    Application.Run(frm);
    return 0;
  }
}
