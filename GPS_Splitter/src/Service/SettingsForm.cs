/*
 * Dialog that shows the port and baud rate of a SerialInterfaceSettings object. getSettings writes
 * the edits back into that same object, so every holder of the reference sees them. OK and Cancel
 * set DialogResult, so the caller checks ShowDialog's result before calling getSettings.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Service
{
	/// <summary>
	/// COM port settings dialog: port name and baud rate.
	/// </summary>
	public class SettingsForm : System.Windows.Forms.Form
	{
		private SerialInterfaceSettings m_Settings;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox PortTextBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox BaudComboBox;
		private System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.Button CancelButton;

		public SettingsForm(SerialInterfaceSettings settings)
		{
			InitializeComponent();
			m_Settings = settings;
			PortTextBox.Text = settings.port;
			BaudComboBox.Text = Convert.ToString(settings.baudRate);
		}

		/// <summary>
		/// Takes the values shown into the settings; called only after OK, so Cancel leaves
		/// them as they were.
		/// </summary>
		public SerialInterfaceSettings getSettings()
		{
			m_Settings.port = PortTextBox.Text;
			// The combo box is editable, so typed text is accepted as well; text that is not a
			// number throws FormatException here.
			m_Settings.baudRate = Convert.ToInt32(BaudComboBox.Text);
			return m_Settings;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.PortTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.BaudComboBox = new System.Windows.Forms.ComboBox();
			this.OkButton = new System.Windows.Forms.Button();
			this.CancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Port:";
			// 
			// PortTextBox
			// 
			this.PortTextBox.Location = new System.Drawing.Point(104, 32);
			this.PortTextBox.Name = "PortTextBox";
			this.PortTextBox.Size = new System.Drawing.Size(176, 20);
			this.PortTextBox.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Baud rate:";
			// 
			// BaudComboBox
			// 
			this.BaudComboBox.Items.AddRange(new object[] {
															  "1200",
															  "2400",
															  "4800",
															  "9600",
															  "19200",
															  "38400",
															  "57600",
															  "115200"});
			this.BaudComboBox.Location = new System.Drawing.Point(104, 72);
			this.BaudComboBox.Name = "BaudComboBox";
			this.BaudComboBox.Size = new System.Drawing.Size(96, 21);
			this.BaudComboBox.TabIndex = 3;
			// 
			// OkButton
			// 
			this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkButton.Location = new System.Drawing.Point(40, 112);
			this.OkButton.Name = "OkButton";
			this.OkButton.TabIndex = 4;
			this.OkButton.Text = "Ok";
			// 
			// CancelButton
			// 
			this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButton.Location = new System.Drawing.Point(152, 112);
			this.CancelButton.Name = "CancelButton";
			this.CancelButton.TabIndex = 5;
			this.CancelButton.Text = "Cancel";
			// 
			// SettingsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(304, 157);
			this.Controls.Add(this.CancelButton);
			this.Controls.Add(this.OkButton);
			this.Controls.Add(this.BaudComboBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.PortTextBox);
			this.Controls.Add(this.label1);
			this.Name = "SettingsForm";
			this.Text = "COM Port Settings";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
