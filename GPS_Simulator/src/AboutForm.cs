/*
 * A fixed-size dialog showing the program's name; OK is the accept button and returns
 * DialogResult.OK, so Enter or a click closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GPS_Simulator
{
  /// <summary>
  /// Help > About: the program's name.
  /// </summary>
  public class AboutForm : Form
  {
    private Label NameLabel;
    private Button OkButton;

    public AboutForm()
    {
      InitializeComponent();
    }

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      this.NameLabel = new Label();
      this.OkButton = new Button();
      this.SuspendLayout();
      // 
      // NameLabel
      // 
      this.NameLabel.Location = new System.Drawing.Point(16, 24);
      this.NameLabel.Name = "NameLabel";
      this.NameLabel.Size = new System.Drawing.Size(232, 23);
      this.NameLabel.TabIndex = 0;
      this.NameLabel.Text = "GPS-Simulator";
      this.NameLabel.TextAlign = ContentAlignment.MiddleCenter;
      // 
      // OkButton
      // 
      this.OkButton.DialogResult = DialogResult.OK;
      this.OkButton.Location = new System.Drawing.Point(96, 64);
      this.OkButton.Name = "OkButton";
      this.OkButton.TabIndex = 1;
      this.OkButton.Text = "OK";
      // 
      // AboutForm
      // 
      this.AcceptButton = this.OkButton;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(264, 104);
      this.Controls.Add(this.OkButton);
      this.Controls.Add(this.NameLabel);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AboutForm";
      this.Text = "About";
      this.ResumeLayout(false);
    }
    #endregion
  }
}
