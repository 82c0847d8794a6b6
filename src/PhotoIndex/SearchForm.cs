/*
 * Gathers search criteria from three AssistedListInput selectors for people, places and
 * categories. Each selector is paired with a match-mode drop-down, and there is also free text to
 * find in comments and in any field. The caller sets the option lists through People, Places and
 * Categories and then assigns Description, whose setter also fills the mode drop-downs. After an
 * OK result the caller reads Description back to get a new criteria object built from the current
 * controls.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PhotoIndex
{
	/// <summary>
	/// Dialog that sets up a search over people, places, categories and text.
	/// </summary>
	public class SearchForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox SelectorGroupBox;
		private System.Windows.Forms.GroupBox CommentGroupBox;
		private System.Windows.Forms.GroupBox AnyGroupBox;
		private System.Windows.Forms.TextBox CommentText;
		private System.Windows.Forms.TextBox AnyText;
		private System.Windows.Forms.Button OK_Button;
		private System.Windows.Forms.Button Cancel_Button;
		private ALI.AssistedListInput PeopleALI;
		private ALI.AssistedListInput CategoriesALI;
		private ALI.AssistedListInput PlacesALI;
		private System.Windows.Forms.ComboBox PeopleMode;
		private System.Windows.Forms.ComboBox PlacesMode;
		private System.Windows.Forms.ComboBox CategoriesMode;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SearchForm()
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
				if(components != null)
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SearchForm));
			this.PeopleALI = new ALI.AssistedListInput();
			this.CategoriesALI = new ALI.AssistedListInput();
			this.PlacesALI = new ALI.AssistedListInput();
			this.PeopleMode = new System.Windows.Forms.ComboBox();
			this.PlacesMode = new System.Windows.Forms.ComboBox();
			this.CategoriesMode = new System.Windows.Forms.ComboBox();
			this.SelectorGroupBox = new System.Windows.Forms.GroupBox();
			this.CommentGroupBox = new System.Windows.Forms.GroupBox();
			this.CommentText = new System.Windows.Forms.TextBox();
			this.AnyGroupBox = new System.Windows.Forms.GroupBox();
			this.AnyText = new System.Windows.Forms.TextBox();
			this.OK_Button = new System.Windows.Forms.Button();
			this.Cancel_Button = new System.Windows.Forms.Button();
			this.CommentGroupBox.SuspendLayout();
			this.AnyGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// PeopleALI
			// 
			this.PeopleALI.ArrayData = new string[0];
			this.PeopleALI.ArrayOptions = new string[0];
			this.PeopleALI.HeadingText = "People";
			this.PeopleALI.Location = new System.Drawing.Point(16, 24);
			this.PeopleALI.Name = "PeopleALI";
			this.PeopleALI.Size = new System.Drawing.Size(160, 224);
			this.PeopleALI.TabIndex = 1;
			// 
			// CategoriesALI
			// 
			this.CategoriesALI.ArrayData = new string[0];
			this.CategoriesALI.ArrayOptions = new string[0];
			this.CategoriesALI.HeadingText = "Categories";
			this.CategoriesALI.Location = new System.Drawing.Point(336, 24);
			this.CategoriesALI.Name = "CategoriesALI";
			this.CategoriesALI.Size = new System.Drawing.Size(160, 224);
			this.CategoriesALI.TabIndex = 5;
			// 
			// PlacesALI
			// 
			this.PlacesALI.ArrayData = new string[0];
			this.PlacesALI.ArrayOptions = new string[0];
			this.PlacesALI.HeadingText = "Places";
			this.PlacesALI.Location = new System.Drawing.Point(176, 24);
			this.PlacesALI.Name = "PlacesALI";
			this.PlacesALI.Size = new System.Drawing.Size(160, 224);
			this.PlacesALI.TabIndex = 3;
			// 
			// PeopleMode
			// 
			this.PeopleMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.PeopleMode.Location = new System.Drawing.Point(32, 248);
			this.PeopleMode.Name = "PeopleMode";
			this.PeopleMode.Size = new System.Drawing.Size(128, 21);
			this.PeopleMode.TabIndex = 2;
			// 
			// PlacesMode
			// 
			this.PlacesMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.PlacesMode.Location = new System.Drawing.Point(192, 248);
			this.PlacesMode.Name = "PlacesMode";
			this.PlacesMode.Size = new System.Drawing.Size(128, 21);
			this.PlacesMode.TabIndex = 4;
			// 
			// CategoriesMode
			// 
			this.CategoriesMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CategoriesMode.Location = new System.Drawing.Point(352, 248);
			this.CategoriesMode.Name = "CategoriesMode";
			this.CategoriesMode.Size = new System.Drawing.Size(128, 21);
			this.CategoriesMode.TabIndex = 6;
			// 
			// SelectorGroupBox
			// 
			this.SelectorGroupBox.Location = new System.Drawing.Point(8, 8);
			this.SelectorGroupBox.Name = "SelectorGroupBox";
			this.SelectorGroupBox.Size = new System.Drawing.Size(496, 272);
			this.SelectorGroupBox.TabIndex = 0;
			this.SelectorGroupBox.TabStop = false;
			this.SelectorGroupBox.Text = "Search for Selected Items";
			// 
			// CommentGroupBox
			// 
			this.CommentGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.CommentText});
			this.CommentGroupBox.Location = new System.Drawing.Point(8, 288);
			this.CommentGroupBox.Name = "CommentGroupBox";
			this.CommentGroupBox.Size = new System.Drawing.Size(240, 48);
			this.CommentGroupBox.TabIndex = 7;
			this.CommentGroupBox.TabStop = false;
			this.CommentGroupBox.Text = "Search for Text In Comment";
			// 
			// CommentText
			// 
			this.CommentText.Location = new System.Drawing.Point(8, 16);
			this.CommentText.Name = "CommentText";
			this.CommentText.Size = new System.Drawing.Size(224, 20);
			this.CommentText.TabIndex = 8;
			this.CommentText.Text = "";
			// 
			// AnyGroupBox
			// 
			this.AnyGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.AnyText});
			this.AnyGroupBox.Location = new System.Drawing.Point(264, 288);
			this.AnyGroupBox.Name = "AnyGroupBox";
			this.AnyGroupBox.Size = new System.Drawing.Size(240, 48);
			this.AnyGroupBox.TabIndex = 9;
			this.AnyGroupBox.TabStop = false;
			this.AnyGroupBox.Text = "Search for Text In ANY FIELD";
			// 
			// AnyText
			// 
			this.AnyText.Location = new System.Drawing.Point(8, 16);
			this.AnyText.Name = "AnyText";
			this.AnyText.Size = new System.Drawing.Size(224, 20);
			this.AnyText.TabIndex = 10;
			this.AnyText.Text = "";
			// 
			// OK_Button
			// 
			this.OK_Button.Location = new System.Drawing.Point(175, 352);
			this.OK_Button.Name = "OK_Button";
			this.OK_Button.TabIndex = 11;
			this.OK_Button.Text = "OK";
			this.OK_Button.Click += new System.EventHandler(this.OK_Button_Click);
			// 
			// Cancel_Button
			// 
			this.Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel_Button.Location = new System.Drawing.Point(263, 352);
			this.Cancel_Button.Name = "Cancel_Button";
			this.Cancel_Button.TabIndex = 12;
			this.Cancel_Button.Text = "Cancel";
			this.Cancel_Button.Click += new System.EventHandler(this.Cancel_Button_Click);
			// 
			// SearchForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.Cancel_Button;
			this.ClientSize = new System.Drawing.Size(512, 389);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.Cancel_Button,
																		  this.OK_Button,
																		  this.CommentGroupBox,
																		  this.CategoriesMode,
																		  this.PlacesMode,
																		  this.PeopleMode,
																		  this.PlacesALI,
																		  this.CategoriesALI,
																		  this.PeopleALI,
																		  this.SelectorGroupBox,
																		  this.AnyGroupBox});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(520, 416);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(520, 416);
			this.Name = "SearchForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Search Setup";
			this.CommentGroupBox.ResumeLayout(false);
			this.AnyGroupBox.ResumeLayout(false);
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
		/// <summary>
		/// Gets or sets a description that combines the selected items and match modes with the
		/// comment text and the any-field text.
		/// </summary>
		public FileData.Description Description
		{
			get
			{
				FileData.Description d = new FileData.Description();
				d.People = PeopleALI.ArrayData;
				d.Places = PlacesALI.ArrayData;
				d.Categories = CategoriesALI.ArrayData;
				// Unboxes the selected match mode. If a mode drop-down has no selection, the
				// unboxing throws, so Description must be set with valid modes before it is read.
				d.PeopleMatch = (FileData.Description.MatchType)PeopleMode.SelectedItem;
				d.PlacesMatch = (FileData.Description.MatchType)PlacesMode.SelectedItem;
				d.CategoriesMatch = (FileData.Description.MatchType)CategoriesMode.SelectedItem;
				// Empty text boxes give empty strings, not null.
				d.CommentContains = CommentText.Text;
				d.AnyContains = AnyText.Text;
				return d;
			}
			set
			{
				// The mode lists must be filled before SelectedItem is set below, because a
				// ComboBox given a SelectedItem that is not among its Items is left with no
				// selection. They are cleared first, so a second assignment lists each mode once.
				Object[] Items = new Object[] { FileData.Description.MatchType.All,
												  FileData.Description.MatchType.Any,
												  FileData.Description.MatchType.Exact};
				PeopleMode.Items.Clear();
				PlacesMode.Items.Clear();
				CategoriesMode.Items.Clear();
				PeopleMode.Items.AddRange(Items);
				PlacesMode.Items.AddRange(Items);
				CategoriesMode.Items.AddRange(Items);
				
				PeopleALI.ArrayData = value.People;
				PlacesALI.ArrayData = value.Places;
				CategoriesALI.ArrayData = value.Categories;
				PeopleMode.SelectedItem = value.PeopleMatch;
				PlacesMode.SelectedItem = value.PlacesMatch;
				CategoriesMode.SelectedItem = value.CategoriesMatch;
				CommentText.Text = value.CommentContains;
				AnyText.Text = value.AnyContains;
			}
		}
	
		/// <summary>
		/// Gets or sets the set of items in the People selector
		/// </summary>
		public string[] People
		{
			// These are the choices offered in the selector. ArrayData is kept apart from them,
			// and the Description getter reads it as the chosen people.
			get { return PeopleALI.ArrayOptions; }
			set { PeopleALI.ArrayOptions = value; }
		}

		/// <summary>
		/// Gets or sets the set of items in the Places selector
		/// </summary>
		public string[] Places
		{
			get { return PlacesALI.ArrayOptions; }
			set { PlacesALI.ArrayOptions = value; }
		}

		/// <summary>
		/// Gets or sets the set of items in the Categories selector
		/// </summary>
		public string[] Categories
		{
			get { return CategoriesALI.ArrayOptions; }
			set { CategoriesALI.ArrayOptions = value; }
		}

	}
}
