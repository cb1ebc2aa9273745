/*
 * Launches the shared form, first storing the bare name of an existing file given as the sole
 * argument in a static field.
 */
using System;
using System.Windows.Forms;
using System.IO;

public class Splitter {

  public static GPS_Splitter.SplitterForm frm = new GPS_Splitter.SplitterForm();
  public static string settingsFileName = "";

  [STAThread]
  static int Main(string[] args) {
    if (args.Length == 1) {
      FileInfo file = new FileInfo(args[0]);
      if (file.Exists) {
        // Name drops the directory part of the path.
        settingsFileName = file.Name;
        if (settingsFileName == null) {
          MessageBox.Show("Bad settings file", "GPS-Splitter", MessageBoxButtons.OK);
          return 0;
        } 
      }
    }
    Application.Run(frm);
    return 0;
  }
}
