/*
 * Shows a dialog whose drop-down the caller fills through ReplaceOptions, with an optional caption
 * set through HeadingText. After an OK result the caller reads ReplacementOriginal and
 * ReplacementValue. OK stays disabled until a value is chosen and the replacement text is
 * non-empty. UpdateOKButton recomputes this at construction, on every text change, on each
 * committed selection and when the options are set. The drop-down is a fixed list, so only the
 * supplied options can be chosen.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PhotoIndex
{
	/// <summary>
	/// Dialog that selects a value to replace and the text to replace it with.
	/// </summary>
	public class ReplaceForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox MainGroupBox;
		private System.Windows.Forms.ComboBox ReplaceSelect;
		private System.Windows.Forms.Label ReplaceLabel;
		private System.Windows.Forms.Label WithLabel;
		private System.Windows.Forms.TextBox WithText;
		private System.Windows.Forms.Button OK_Button;
		private System.Windows.Forms.Button Cancel_Button;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ReplaceForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			UpdateOKButton();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ReplaceForm));
			this.MainGroupBox = new System.Windows.Forms.GroupBox();
			this.Cancel_Button = new System.Windows.Forms.Button();
			this.OK_Button = new System.Windows.Forms.Button();
			this.WithText = new System.Windows.Forms.TextBox();
			this.WithLabel = new System.Windows.Forms.Label();
			this.ReplaceLabel = new System.Windows.Forms.Label();
			this.ReplaceSelect = new System.Windows.Forms.ComboBox();
			this.MainGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// MainGroupBox
			// 
			this.MainGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right));
			this.MainGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.Cancel_Button,
																					   this.OK_Button,
																					   this.WithText,
																					   this.WithLabel,
																					   this.ReplaceLabel,
																					   this.ReplaceSelect});
			this.MainGroupBox.Location = new System.Drawing.Point(8, 8);
			this.MainGroupBox.Name = "MainGroupBox";
			this.MainGroupBox.Size = new System.Drawing.Size(240, 128);
			this.MainGroupBox.TabIndex = 0;
			this.MainGroupBox.TabStop = false;
			this.MainGroupBox.Text = "Replace";
			// 
			// Cancel_Button
			// 
			this.Cancel_Button.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel_Button.Location = new System.Drawing.Point(120, 88);
			this.Cancel_Button.Name = "Cancel_Button";
			this.Cancel_Button.TabIndex = 5;
			this.Cancel_Button.Text = "Cancel";
			this.Cancel_Button.Click += new System.EventHandler(this.Cancel_Button_Click);
			// 
			// OK_Button
			// 
			this.OK_Button.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.OK_Button.Location = new System.Drawing.Point(32, 88);
			this.OK_Button.Name = "OK_Button";
			this.OK_Button.TabIndex = 4;
			this.OK_Button.Text = "OK";
			this.OK_Button.Click += new System.EventHandler(this.OK_Button_Click);
			// 
			// WithText
			// 
			this.WithText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right));
			this.WithText.Location = new System.Drawing.Point(80, 56);
			this.WithText.Name = "WithText";
			this.WithText.Size = new System.Drawing.Size(128, 20);
			this.WithText.TabIndex = 3;
			this.WithText.Text = "";
			this.WithText.TextChanged += new System.EventHandler(this.WithText_TextChanged);
			// 
			// WithLabel
			// 
			this.WithLabel.Location = new System.Drawing.Point(16, 56);
			this.WithLabel.Name = "WithLabel";
			this.WithLabel.Size = new System.Drawing.Size(56, 23);
			this.WithLabel.TabIndex = 2;
			this.WithLabel.Text = "With";
			this.WithLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ReplaceLabel
			// 
			this.ReplaceLabel.Location = new System.Drawing.Point(16, 24);
			this.ReplaceLabel.Name = "ReplaceLabel";
			this.ReplaceLabel.Size = new System.Drawing.Size(56, 23);
			this.ReplaceLabel.TabIndex = 1;
			this.ReplaceLabel.Text = "Replace";
			this.ReplaceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ReplaceSelect
			// 
			this.ReplaceSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right));
			this.ReplaceSelect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ReplaceSelect.Location = new System.Drawing.Point(80, 24);
			this.ReplaceSelect.Name = "ReplaceSelect";
			this.ReplaceSelect.Size = new System.Drawing.Size(144, 21);
			this.ReplaceSelect.TabIndex = 0;
			this.ReplaceSelect.SelectionChangeCommitted += new System.EventHandler(this.ReplaceSelect_SelectionChangeCommitted);
			// 
			// ReplaceForm
			// 
			this.AcceptButton = this.OK_Button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.Cancel_Button;
			this.ClientSize = new System.Drawing.Size(256, 149);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.MainGroupBox});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(264, 176);
			this.Name = "ReplaceForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Replace";
			this.MainGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void WithText_TextChanged(object sender, System.EventArgs e)
		{
			UpdateOKButton();
		}

		private void ReplaceSelect_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			UpdateOKButton();
		}

		private void UpdateOKButton()
		{
			// Example: the text "Paris" with no selection gives false, and choosing an item then
			// enables OK. Text made only of spaces still counts as non-empty.
			OK_Button.Enabled = ((WithText.Text.Length != 0) && (ReplaceSelect.SelectedItem != null));
		}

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
		/// <summary>
		/// Sets the options for something to replace
		/// </summary>
		public string[] ReplaceOptions
		{
			set
			{
				// Clearing first means a second assignment replaces the options instead of
				// appending to them, and any earlier selection is dropped with them, so OK is
				// disabled again until a new one is chosen.
				ReplaceSelect.Items.Clear();
				ReplaceSelect.Items.AddRange(value);
				UpdateOKButton();
			}
		}
		/// <summary>
		/// Returns the selected target for the replacement
		/// </summary>
		public string ReplacementOriginal
		{
			// Throws NullReferenceException if nothing is selected. The OK button is enabled only
			// when a selection exists.
			get { return ReplaceSelect.SelectedItem.ToString(); }
		}
		/// <summary>
		/// Returns the string value for the replacement
		/// </summary>
		public string ReplacementValue
		{
			get { return WithText.Text; }
		}
		/// <summary>
		/// Sets the heading displayed for the target group
		/// </summary>
		public string HeadingText
		{
			set { MainGroupBox.Text = value;}
		}
	}
}
