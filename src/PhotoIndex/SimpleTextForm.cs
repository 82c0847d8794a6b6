/*
 * Asks for one line of text in a small dialog centred on its parent. The caller sets the caption
 * and presets or reads the text directly through the public GroupBox and String controls. The
 * caller then checks DialogResult, which is OK after the OK button or Enter and Cancel after the
 * Cancel button or Escape.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PhotoIndex
{
	/// <summary>
	/// Dialog that asks for a single line of text.
	/// </summary>
	public class SimpleTextForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Public so the caller can set the caption, which is blank by default.
		/// </summary>
		public System.Windows.Forms.GroupBox GroupBox;
		private System.Windows.Forms.Button OK_Button;
		private System.Windows.Forms.Button Cancel_Button;
		public System.Windows.Forms.TextBox String;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SimpleTextForm()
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
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SimpleTextForm));
			this.GroupBox = new System.Windows.Forms.GroupBox();
			this.String = new System.Windows.Forms.TextBox();
			this.OK_Button = new System.Windows.Forms.Button();
			this.Cancel_Button = new System.Windows.Forms.Button();
			this.GroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// GroupBox
			// 
			this.GroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.String});
			this.GroupBox.Location = new System.Drawing.Point(6, 8);
			this.GroupBox.Name = "GroupBox";
			this.GroupBox.Size = new System.Drawing.Size(280, 56);
			this.GroupBox.TabIndex = 0;
			this.GroupBox.TabStop = false;
			// 
			// String
			// 
			this.String.Location = new System.Drawing.Point(8, 24);
			this.String.Name = "String";
			this.String.Size = new System.Drawing.Size(264, 20);
			this.String.TabIndex = 0;
			this.String.Text = "";
			// 
			// OK_Button
			// 
			this.OK_Button.Location = new System.Drawing.Point(69, 72);
			this.OK_Button.Name = "OK_Button";
			this.OK_Button.TabIndex = 1;
			this.OK_Button.Text = "OK";
			this.OK_Button.Click += new System.EventHandler(this.OK_Button_Click);
			// 
			// Cancel_Button
			// 
			this.Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel_Button.Location = new System.Drawing.Point(149, 72);
			this.Cancel_Button.Name = "Cancel_Button";
			this.Cancel_Button.TabIndex = 2;
			this.Cancel_Button.Text = "Cancel";
			this.Cancel_Button.Click += new System.EventHandler(this.Cancel_Button_Click);
			// 
			// SimpleTextForm
			// 
			this.AcceptButton = this.OK_Button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.Cancel_Button;
			this.ClientSize = new System.Drawing.Size(292, 101);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.Cancel_Button,
																		  this.OK_Button,
																		  this.GroupBox});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SimpleTextForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.GroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}


		#endregion

		private void OK_Button_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void Cancel_Button_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
