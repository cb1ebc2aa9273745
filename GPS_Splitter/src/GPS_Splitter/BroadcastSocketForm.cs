/*
 * A dialog for editing broadcast settings as text: target IP address, port, local adapter address
 * and time-to-live. Callers fill the boxes through the set methods, show the form modally, and
 * read the values back through the get methods. The Ok and Cancel buttons set the dialog result.
 * The port and TTL getters parse the box text only when they are called.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GPS_Splitter
{
	/// <summary>
	/// Summary description for BroadcastSocketForm.
	/// </summary>
	public class BroadcastSocketForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox IPAddressTextBox;

		private System.Windows.Forms.Label label2;

		private System.Windows.Forms.TextBox PortnumberTextBox;

		private System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.Button CancelButton;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.TextBox LocalIPTextBox;
 		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox TTLTextBox;
		private System.ComponentModel.IContainer components;

		public BroadcastSocketForm()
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
				IPAddressTextBox.Text    = ip;
		}
		public string getIP()
		{
			return IPAddressTextBox.Text;
		}

		//port
		public void setPort(int port)
		{
				PortnumberTextBox.Text    = Convert.ToString(port);
		}
		public int getPort()
		{
				// Convert.ToInt32 throws FormatException when the box holds text that is not a
				// whole number, so a caller reading after OK gets the exception here rather than
				// at input time.
				return Convert.ToInt32(PortnumberTextBox.Text);
		}

		//adapter
		public void setAdapter(string ip)
		{
				LocalIPTextBox.Text    = ip;
		}
		public string getAdapter()
		{
			return LocalIPTextBox.Text;
		}
		//TimeToLive
		public void setTTL(int ttl)
		{
				// Any integer is shown as is, even though the box's MaxLength of 3 only limits
				// typed input, e.g. to at most 999.
				TTLTextBox.Text   = Convert.ToString(ttl);
		}
		public int getTTL()
		{
				// Parsed the same way as getPort, e.g. "1" becomes 1 and "" throws
				// FormatException.
				return Convert.ToInt32(TTLTextBox.Text);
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
			this.LocalIPTextBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.TTLTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Broadcast IP-Address:";
			// 
			// IPAddressTextBox
			// 
			this.IPAddressTextBox.Location = new System.Drawing.Point(144, 32);
			this.IPAddressTextBox.Name = "IPAddressTextBox";
			this.IPAddressTextBox.Size = new System.Drawing.Size(136, 20);
			this.IPAddressTextBox.TabIndex = 1;
			this.IPAddressTextBox.Text = "localhost";
			this.toolTip.SetToolTip(this.IPAddressTextBox, "Please choose an IP address or the computername");
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Broadcast Port:";
			// 
			// PortnumberTextBox
			// 
			this.PortnumberTextBox.Location = new System.Drawing.Point(144, 72);
			this.PortnumberTextBox.Name = "PortnumberTextBox";
			this.PortnumberTextBox.Size = new System.Drawing.Size(56, 20);
			this.PortnumberTextBox.TabIndex = 3;
			this.PortnumberTextBox.Text = "4711";
			this.toolTip.SetToolTip(this.PortnumberTextBox, "Please choose a TCP port");
			// 
			// OkButton
			// 
			this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkButton.Location = new System.Drawing.Point(40, 192);
			this.OkButton.Name = "OkButton";
			this.OkButton.TabIndex = 4;
			this.OkButton.Text = "Ok";
			this.toolTip.SetToolTip(this.OkButton, "Accept TCP/IP Settings");
			// 
			// CancelButton
			// 
			this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButton.Location = new System.Drawing.Point(152, 192);
			this.CancelButton.Name = "CancelButton";
			this.CancelButton.TabIndex = 5;
			this.CancelButton.Text = "Cancel";
			this.toolTip.SetToolTip(this.CancelButton, "Cancel Dialog");
			// 
			// LocalIPTextBox
			// 
			this.LocalIPTextBox.Location = new System.Drawing.Point(144, 112);
			this.LocalIPTextBox.Name = "LocalIPTextBox";
			this.LocalIPTextBox.Size = new System.Drawing.Size(136, 20);
			this.LocalIPTextBox.TabIndex = 7;
			this.LocalIPTextBox.Text = "localhost";
			this.toolTip.SetToolTip(this.LocalIPTextBox, "Please choose an IP address or the computername");
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 112);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(120, 23);
			this.label3.TabIndex = 6;
			this.label3.Text = "Local IP-Address:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 152);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(88, 23);
			this.label4.TabIndex = 8;
			this.label4.Text = "TimeToLive:";
			// 
			// TTLTextBox
			// 
			this.TTLTextBox.Location = new System.Drawing.Point(144, 152);
			this.TTLTextBox.MaxLength = 3;
			this.TTLTextBox.Name = "TTLTextBox";
			this.TTLTextBox.Size = new System.Drawing.Size(32, 20);
			this.TTLTextBox.TabIndex = 9;
			this.TTLTextBox.Text = "1";
			this.toolTip.SetToolTip(this.TTLTextBox, "Please choose an IP address or the computername");
			// 
			// BroadcastSocketForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(304, 245);
			this.Controls.Add(this.TTLTextBox);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.LocalIPTextBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.CancelButton);
			this.Controls.Add(this.OkButton);
			this.Controls.Add(this.PortnumberTextBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.IPAddressTextBox);
			this.Controls.Add(this.label1);
			this.Name = "BroadcastSocketForm";
			this.Text = "TCP Broadcast Parameter";
			this.ResumeLayout(false);

		}
		#endregion

	}
}
