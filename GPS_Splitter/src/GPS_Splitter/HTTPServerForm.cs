using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GPS_Splitter
{
	/// <summary>
	/// The HTTP parameters and the folder an HTTP input serves files from.
	/// </summary>
	public class HTTPServerForm : HTTPClientForm
	{
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox ServerRootTextBox;

		public HTTPServerForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		//server root
		public void setServerRoot(string serverroot)
		{
			ServerRootTextBox.Text = serverroot;
		}
		public string getServerRoot()
		{
			return ServerRootTextBox.Text;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label5 = new System.Windows.Forms.Label();
			this.ServerRootTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 192);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(120, 23);
			this.label5.TabIndex = 8;
			this.label5.Text = "Serverroot:";
			// 
			// ServerRootTextBox
			// 
			this.ServerRootTextBox.Location = new System.Drawing.Point(144, 192);
			this.ServerRootTextBox.Name = "ServerRootTextBox";
			this.ServerRootTextBox.Size = new System.Drawing.Size(136, 20);
			this.ServerRootTextBox.TabIndex = 9;
			// 
			// OkButton
			// 
			this.OkButton.Location = new System.Drawing.Point(40, 232);
			// 
			// CancelButton
			// 
			this.CancelButton.Location = new System.Drawing.Point(152, 232);
			// 
			// HTTPServerForm
			// 
			this.ClientSize = new System.Drawing.Size(304, 277);
			this.Controls.Add(this.ServerRootTextBox);
			this.Controls.Add(this.label5);
			this.Name = "HTTPServerForm";
			this.Text = "HTTP Server Parameter";
			this.ResumeLayout(false);

		}
		#endregion

	}
}
