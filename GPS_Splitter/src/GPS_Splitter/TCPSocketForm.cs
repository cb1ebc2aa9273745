/*
 * Dialog holding an IP address and a port as text. Callers fill it with setIP and setPort before
 * showing it, and read the values back with getIP and getPort after OK. OK and Cancel set
 * DialogResult, so ShowDialog returns which one was pressed. The buttons are protected so that
 * derived dialogs can move them below the rows they add.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GPS_Splitter
{
	/// <summary>
	/// Address and port of a TCP channel.
	/// </summary>
	public class TCPSocketForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox IPAddressTextBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox PortnumberTextBox;
		protected System.Windows.Forms.Button OkButton;
		protected System.Windows.Forms.Button CancelButton;
		private System.Windows.Forms.ToolTip toolTip;
		private System.ComponentModel.IContainer components;

		public TCPSocketForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components such as the tooltip are released only on explicit disposal, not when
			// called from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		//ip
		public void setIP(string ip)
		{
			IPAddressTextBox.Text = ip;
		}
		public string getIP()
		{
			return IPAddressTextBox.Text;
		}

		//port
		public void setPort(int port)
		{
			PortnumberTextBox.Text = Convert.ToString(port);
		}
		/// <summary>
		/// Throws FormatException for text that is not a number.
		/// </summary>
		public int getPort()
		{
			return Convert.ToInt32(PortnumberTextBox.Text);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.IPAddressTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.PortnumberTextBox = new System.Windows.Forms.TextBox();
			this.OkButton = new System.Windows.Forms.Button();
			this.CancelButton = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "IP-Address:";
			// 
			// IPAddressTextBox
			// 
			this.IPAddressTextBox.Location = new System.Drawing.Point(144, 32);
			this.IPAddressTextBox.Name = "IPAddressTextBox";
			this.IPAddressTextBox.Size = new System.Drawing.Size(136, 20);
			this.IPAddressTextBox.TabIndex = 1;
			this.toolTip.SetToolTip(this.IPAddressTextBox, "Please choose an IP address");
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Port:";
			// 
			// PortnumberTextBox
			// 
			this.PortnumberTextBox.Location = new System.Drawing.Point(144, 72);
			this.PortnumberTextBox.Name = "PortnumberTextBox";
			this.PortnumberTextBox.Size = new System.Drawing.Size(56, 20);
			this.PortnumberTextBox.TabIndex = 3;
			this.toolTip.SetToolTip(this.PortnumberTextBox, "Please choose a TCP port");
			// 
			// OkButton
			// 
			this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkButton.Location = new System.Drawing.Point(40, 112);
			this.OkButton.Name = "OkButton";
			this.OkButton.TabIndex = 10;
			this.OkButton.Text = "Ok";
			this.toolTip.SetToolTip(this.OkButton, "Accept Settings");
			// 
			// CancelButton
			// 
			this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButton.Location = new System.Drawing.Point(152, 112);
			this.CancelButton.Name = "CancelButton";
			this.CancelButton.TabIndex = 11;
			this.CancelButton.Text = "Cancel";
			this.toolTip.SetToolTip(this.CancelButton, "Cancel Dialog");
			// 
			// TCPSocketForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(304, 157);
			this.Controls.Add(this.CancelButton);
			this.Controls.Add(this.OkButton);
			this.Controls.Add(this.PortnumberTextBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.IPAddressTextBox);
			this.Controls.Add(this.label1);
			this.Name = "TCPSocketForm";
			this.Text = "TCP Parameter";
			this.ResumeLayout(false);

		}
		#endregion

	}
}
