/*
 * A list of chosen values under a heading, with an editable drop-down of known values above it.
 * Add puts the picked or typed value into the list, unless it is empty or already there, and
 * Remove takes out the selected entry; each such change raises DataChanged with the new list.
 * Setting ArrayData from code replaces the list and raises nothing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ALI
{
	/// <summary>
	/// Input of a list of strings, assisted by a list of known options.
	/// </summary>
	public class AssistedListInput : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label HeadingLabel;
		private System.Windows.Forms.ComboBox InputCombo;
		private System.Windows.Forms.Button Add_Button;
		private System.Windows.Forms.ListBox DataList;
		private System.Windows.Forms.Button Remove_Button;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AssistedListInput()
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.HeadingLabel = new System.Windows.Forms.Label();
			this.InputCombo = new System.Windows.Forms.ComboBox();
			this.Add_Button = new System.Windows.Forms.Button();
			this.DataList = new System.Windows.Forms.ListBox();
			this.Remove_Button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// HeadingLabel
			// 
			this.HeadingLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.HeadingLabel.Location = new System.Drawing.Point(16, 0);
			this.HeadingLabel.Name = "HeadingLabel";
			this.HeadingLabel.Size = new System.Drawing.Size(128, 16);
			this.HeadingLabel.TabIndex = 0;
			this.HeadingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// InputCombo
			// 
			this.InputCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.InputCombo.Location = new System.Drawing.Point(16, 20);
			this.InputCombo.Name = "InputCombo";
			this.InputCombo.Size = new System.Drawing.Size(80, 21);
			this.InputCombo.Sorted = true;
			this.InputCombo.TabIndex = 1;
			// 
			// Add_Button
			// 
			this.Add_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.Add_Button.Location = new System.Drawing.Point(100, 19);
			this.Add_Button.Name = "Add_Button";
			this.Add_Button.Size = new System.Drawing.Size(44, 23);
			this.Add_Button.TabIndex = 2;
			this.Add_Button.Text = "&Add";
			this.Add_Button.Click += new System.EventHandler(this.Add_Button_Click);
			// 
			// DataList
			// 
			this.DataList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.DataList.IntegralHeight = false;
			this.DataList.Location = new System.Drawing.Point(16, 48);
			this.DataList.Name = "DataList";
			this.DataList.Size = new System.Drawing.Size(128, 140);
			this.DataList.TabIndex = 3;
			// 
			// Remove_Button
			// 
			this.Remove_Button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.Remove_Button.Location = new System.Drawing.Point(16, 194);
			this.Remove_Button.Name = "Remove_Button";
			this.Remove_Button.Size = new System.Drawing.Size(128, 23);
			this.Remove_Button.TabIndex = 4;
			this.Remove_Button.Text = "&Remove";
			this.Remove_Button.Click += new System.EventHandler(this.Remove_Button_Click);
			// 
			// AssistedListInput
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.Remove_Button,
																		  this.DataList,
																		  this.Add_Button,
																		  this.InputCombo,
																		  this.HeadingLabel});
			this.Name = "AssistedListInput";
			this.Size = new System.Drawing.Size(160, 224);
			this.ResumeLayout(false);

		}
		#endregion

		#region Events

		public delegate void AssistedListInputChangedEventHandler(object sender, AssistedListInputEventArgs e);

		public class AssistedListInputEventArgs : EventArgs
		{
			public string[] State;

			public AssistedListInputEventArgs(string[] ParamState)
			{
				State = ParamState;
			}
		}

		/// <summary>
		/// Raised after the user adds or removes a value, with the new list.
		/// </summary>
		public event AssistedListInputChangedEventHandler DataChanged;

		#endregion

		#region Properties

		public string HeadingText
		{
			get
			{
				return HeadingLabel.Text;
			}
			set
			{
				HeadingLabel.Text = value;
			}
		}

		public string[] ArrayData
		{
			get
			{
				string[] Data = new string[DataList.Items.Count];
				DataList.Items.CopyTo(Data, 0);
				return Data;
			}
			set
			{
				DataList.Items.Clear();
				DataList.Items.AddRange(value);
			}
		}

		public string[] ArrayOptions
		{
			get
			{
				string[] Options = new string[InputCombo.Items.Count];
				InputCombo.Items.CopyTo(Options, 0);
				return Options;
			}
			set
			{
				InputCombo.Items.Clear();
				InputCombo.Items.AddRange(value);
			}
		}

		#endregion

		private void Add_Button_Click(object sender, System.EventArgs e)
		{
			string Value = InputCombo.Text;
			if ((Value.Length == 0) || DataList.Items.Contains(Value))
				return;

			DataList.Items.Add(Value);
			InputCombo.Text = "";
			if (DataChanged != null)
				DataChanged(this, new AssistedListInputEventArgs(ArrayData));
		}

		private void Remove_Button_Click(object sender, System.EventArgs e)
		{
			if (DataList.SelectedIndex == -1)
				return;

			DataList.Items.RemoveAt(DataList.SelectedIndex);
			if (DataChanged != null)
				DataChanged(this, new AssistedListInputEventArgs(ArrayData));
		}
	}
}
