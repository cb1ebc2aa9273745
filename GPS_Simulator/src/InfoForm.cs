using System.Windows.Forms;

/// <summary>
/// Info window of the GPS-Simulator (nothing opens it yet).
/// </summary>
public class InfoForm : Form
{
}
