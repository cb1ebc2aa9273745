/*
 * Extends the TCP address dialog with a POST parameter and a URL row. The base constructor builds
 * the IP, port, OK and Cancel controls first, so this class's InitializeComponent can move the
 * inherited buttons below the new rows and enlarge the client area to fit.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GPS_Splitter
{
	/// <summary>
	/// Address, port, POST parameter and URL of an HTTP channel.
	/// </summary>
	public class HTTPClientForm : TCPSocketForm
	{
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox PostParameterTextBox;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox URLTextBox;

		public HTTPClientForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		//post parameter
		public void setPostParameter(string postparameter)
		{
			PostParameterTextBox.Text = postparameter;
		}
		/// <summary>
		/// Returns the text as typed, with no check or encoding done here.
		/// </summary>
		public string getPostParameter()
		{
			return PostParameterTextBox.Text;
		}

		//url
		public void setURL(string url)
		{
			URLTextBox.Text = url;
		}
		public string getURL()
		{
			return URLTextBox.Text;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label3 = new System.Windows.Forms.Label();
			this.PostParameterTextBox = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.URLTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 112);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(120, 23);
			this.label3.TabIndex = 4;
			this.label3.Text = "POST-Parameter:";
			// 
			// PostParameterTextBox
			// 
			this.PostParameterTextBox.Location = new System.Drawing.Point(144, 112);
			this.PostParameterTextBox.Name = "PostParameterTextBox";
			this.PostParameterTextBox.Size = new System.Drawing.Size(136, 20);
			this.PostParameterTextBox.TabIndex = 5;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 152);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(120, 23);
			this.label4.TabIndex = 6;
			this.label4.Text = "URL:";
			// 
			// URLTextBox
			// 
			this.URLTextBox.Location = new System.Drawing.Point(144, 152);
			this.URLTextBox.Name = "URLTextBox";
			this.URLTextBox.Size = new System.Drawing.Size(136, 20);
			this.URLTextBox.TabIndex = 7;
			// 
			// OkButton
			// 
			this.OkButton.Location = new System.Drawing.Point(40, 192);
			// 
			// CancelButton
			// 
			this.CancelButton.Location = new System.Drawing.Point(152, 192);
			// 
			// HTTPClientForm
			// 
			this.ClientSize = new System.Drawing.Size(304, 237);
			this.Controls.Add(this.URLTextBox);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.PostParameterTextBox);
			this.Controls.Add(this.label3);
			this.Name = "HTTPClientForm";
			this.Text = "HTTP Parameter";
			this.ResumeLayout(false);

		}
		#endregion

	}
}
