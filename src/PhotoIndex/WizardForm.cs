/*
 * Runs a step-by-step editor over the files of one folder, showing a preview of each and letting
 * the user set its comment, people, places and categories. The caller must fill m_Folder, and
 * m_AllFolders for the suggestion lists, before the form loads. Load selects the first file; Back,
 * Next and Copy change m_FileIndex or the current file's data and then call UpdateData to refill
 * every control. Change handlers write edits straight onto the current file object, and Finish
 * calls IndexSave before closing. The preview image is disposed whenever it is replaced and again
 * on Finish or close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using JALVIVIK.Windows.Forms;
using System.Security.Permissions;
namespace PhotoIndex
{
	/// <summary>
	/// Summary description for WizardForm.
	/// </summary>
    public class WizardForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.GroupBox PreviewGroupBox;
        private System.Windows.Forms.GroupBox CommentGroupBox;
        private ALI.AssistedListInput PeopleALI;
        private ALI.AssistedListInput PlacesALI;
        private ALI.AssistedListInput CategoriesALI;
        private System.Windows.Forms.TextBox CommentText;
        private System.Windows.Forms.PictureBox PreviewPictureBox;
        private System.Windows.Forms.ImageList NoPreviewImage;
        private System.Windows.Forms.Button Back_Button;
        private System.Windows.Forms.Button Finish_Button;
        private System.Windows.Forms.Button Forward_Button;
        private System.Windows.Forms.Button Copy_Button;
        private System.ComponentModel.IContainer components;

        //Our Variables
        public FolderData[] m_AllFolders = null;
        public FolderData m_Folder = null;
        /// <summary>
        /// Stays -1 when the folder has no files; otherwise it is the position in m_Folder.Files of
        /// the file being edited.
        /// </summary>
        private int m_FileIndex = -1;

        public WizardForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WizardForm));
			this.PreviewGroupBox = new System.Windows.Forms.GroupBox();
			this.PreviewPictureBox = new System.Windows.Forms.PictureBox();
			this.PeopleALI = new ALI.AssistedListInput();
			this.PlacesALI = new ALI.AssistedListInput();
			this.CategoriesALI = new ALI.AssistedListInput();
			this.CommentGroupBox = new System.Windows.Forms.GroupBox();
			this.CommentText = new System.Windows.Forms.TextBox();
			this.NoPreviewImage = new System.Windows.Forms.ImageList(this.components);
			this.Back_Button = new System.Windows.Forms.Button();
			this.Finish_Button = new System.Windows.Forms.Button();
			this.Forward_Button = new System.Windows.Forms.Button();
			this.Copy_Button = new System.Windows.Forms.Button();
			this.PreviewGroupBox.SuspendLayout();
			this.CommentGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// PreviewGroupBox
			// 
			this.PreviewGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.PreviewGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.PreviewPictureBox});
			this.PreviewGroupBox.Location = new System.Drawing.Point(8, 8);
			this.PreviewGroupBox.Name = "PreviewGroupBox";
			this.PreviewGroupBox.Size = new System.Drawing.Size(432, 240);
			this.PreviewGroupBox.TabIndex = 0;
			this.PreviewGroupBox.TabStop = false;
			this.PreviewGroupBox.Text = "Image Preview";
			// 
			// PreviewPictureBox
			// 
			this.PreviewPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.PreviewPictureBox.Location = new System.Drawing.Point(8, 16);
			this.PreviewPictureBox.Name = "PreviewPictureBox";
			this.PreviewPictureBox.Size = new System.Drawing.Size(416, 216);
			this.PreviewPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.PreviewPictureBox.TabIndex = 0;
			this.PreviewPictureBox.TabStop = false;
			this.PreviewPictureBox.SizeChanged += new System.EventHandler(this.PreviewPictureBox_SizeChanged);
			this.PreviewPictureBox.DoubleClick += new System.EventHandler(this.PreviewPictureBox_DoubleClick);
			// 
			// PeopleALI
			// 
			this.PeopleALI.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.PeopleALI.ArrayData = new string[0];
			this.PeopleALI.ArrayOptions = new string[0];
			this.PeopleALI.HeadingText = "People";
			this.PeopleALI.Location = new System.Drawing.Point(-4, 256);
			this.PeopleALI.Name = "PeopleALI";
			this.PeopleALI.Size = new System.Drawing.Size(160, 224);
			this.PeopleALI.TabIndex = 1;
			this.PeopleALI.DataChanged += new ALI.AssistedListInput.AssistedListInputChangedEventHandler(this.PeopleALI_DataChanged);
			// 
			// PlacesALI
			// 
			this.PlacesALI.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.PlacesALI.ArrayData = new string[0];
			this.PlacesALI.ArrayOptions = new string[0];
			this.PlacesALI.HeadingText = "Places";
			this.PlacesALI.Location = new System.Drawing.Point(140, 256);
			this.PlacesALI.Name = "PlacesALI";
			this.PlacesALI.Size = new System.Drawing.Size(160, 224);
			this.PlacesALI.TabIndex = 2;
			this.PlacesALI.DataChanged += new ALI.AssistedListInput.AssistedListInputChangedEventHandler(this.PlacesALI_DataChanged);
			// 
			// CategoriesALI
			// 
			this.CategoriesALI.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.CategoriesALI.ArrayData = new string[0];
			this.CategoriesALI.ArrayOptions = new string[0];
			this.CategoriesALI.HeadingText = "Categories";
			this.CategoriesALI.Location = new System.Drawing.Point(292, 256);
			this.CategoriesALI.Name = "CategoriesALI";
			this.CategoriesALI.Size = new System.Drawing.Size(160, 224);
			this.CategoriesALI.TabIndex = 3;
			this.CategoriesALI.DataChanged += new ALI.AssistedListInput.AssistedListInputChangedEventHandler(this.CategoriesALI_DataChanged);
			// 
			// CommentGroupBox
			// 
			this.CommentGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.CommentGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.CommentText});
			this.CommentGroupBox.Location = new System.Drawing.Point(4, 480);
			this.CommentGroupBox.Name = "CommentGroupBox";
			this.CommentGroupBox.Size = new System.Drawing.Size(440, 48);
			this.CommentGroupBox.TabIndex = 4;
			this.CommentGroupBox.TabStop = false;
			this.CommentGroupBox.Text = "Comment";
			// 
			// CommentText
			// 
			this.CommentText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.CommentText.Location = new System.Drawing.Point(8, 16);
			this.CommentText.Name = "CommentText";
			this.CommentText.Size = new System.Drawing.Size(424, 20);
			this.CommentText.TabIndex = 5;
			this.CommentText.Text = "";
			this.CommentText.TextChanged += new System.EventHandler(this.CommentText_TextChanged);
			// 
			// NoPreviewImage
			// 
			this.NoPreviewImage.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.NoPreviewImage.ImageSize = new System.Drawing.Size(80, 32);
			this.NoPreviewImage.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("NoPreviewImage.ImageStream")));
			this.NoPreviewImage.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// Back_Button
			// 
			this.Back_Button.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.Back_Button.Location = new System.Drawing.Point(103, 544);
			this.Back_Button.Name = "Back_Button";
			this.Back_Button.TabIndex = 7;
			this.Back_Button.Text = "<< &Back";
			this.Back_Button.Click += new System.EventHandler(this.Back_Button_Click);
			// 
			// Finish_Button
			// 
			this.Finish_Button.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.Finish_Button.Location = new System.Drawing.Point(191, 544);
			this.Finish_Button.Name = "Finish_Button";
			this.Finish_Button.TabIndex = 8;
			this.Finish_Button.Text = "Finis&h";
			this.Finish_Button.Click += new System.EventHandler(this.Finish_Button_Click);
			// 
			// Forward_Button
			// 
			this.Forward_Button.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.Forward_Button.Location = new System.Drawing.Point(279, 544);
			this.Forward_Button.Name = "Forward_Button";
			this.Forward_Button.TabIndex = 9;
			this.Forward_Button.Text = "&Next >>";
			this.Forward_Button.Click += new System.EventHandler(this.Forward_Button_Click);
			// 
			// Copy_Button
			// 
			this.Copy_Button.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.Copy_Button.Location = new System.Drawing.Point(12, 544);
			this.Copy_Button.Name = "Copy_Button";
			this.Copy_Button.TabIndex = 6;
			this.Copy_Button.Text = "< &Copy";
			this.Copy_Button.Click += new System.EventHandler(this.Copy_Button_Click);
			// 
			// WizardForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(456, 573);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.Copy_Button,
																		  this.Forward_Button,
																		  this.Finish_Button,
																		  this.Back_Button,
																		  this.CommentGroupBox,
																		  this.CategoriesALI,
																		  this.PlacesALI,
																		  this.PeopleALI,
																		  this.PreviewGroupBox});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(464, 464);
			this.Name = "WizardForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.WizardForm_Load);
			this.Closed += new System.EventHandler(this.WizardForm_Closed);
			this.PreviewGroupBox.ResumeLayout(false);
			this.CommentGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
        #endregion

        private void WizardForm_Load(object sender, System.EventArgs e)
        {
            // m_Folder must be set before the form loads; an empty folder keeps the index at -1 so
            // UpdateData disables all editing.
            if(m_Folder.Files.Length > 0)
            {
                m_FileIndex = 0;
            }
            UpdateData();
        }
        
        private void UpdateData()
        {
            // Frees the previous file's image before the next is loaded, so stepping through a
            // folder does not keep every image alive.
            if(this.PreviewPictureBox.Image != null)
            {
                this.PreviewPictureBox.Image.Dispose();
                this.PreviewPictureBox.Image = null;
            }

            if(m_FileIndex != -1)
            {
                this.Text = "Index Folder Wizard: " + m_Folder.Files[m_FileIndex].Name;
                // Setting the text raises TextChanged when it differs, which writes the same
                // comment back to the current file.
                CommentText.Text = m_Folder.Files[m_FileIndex].Comment;
                PeopleALI.ArrayData = m_Folder.Files[m_FileIndex].People;
                PlacesALI.ArrayData = m_Folder.Files[m_FileIndex].Places;
                CategoriesALI.ArrayData = m_Folder.Files[m_FileIndex].Categories;

                // Suggestions are recomputed from m_AllFolders on every step rather than once at
                // load.
                PeopleALI.ArrayOptions = FolderData.GetAllPeople(m_AllFolders);
                PlacesALI.ArrayOptions = FolderData.GetAllPlaces(m_AllFolders);
                CategoriesALI.ArrayOptions = FolderData.GetAllCategories(m_AllFolders);
                CommentText.Enabled = true;
                PeopleALI.Enabled = true;
                PlacesALI.Enabled = true;
                CategoriesALI.Enabled = true;

                // For a missing file the image stays null, as cleared above, yet the preview box
                // remains enabled.
                if(m_Folder.Files[m_FileIndex].Exists)
                {
                    try
                    {
                        PreviewPictureBox.Image = m_Folder.Files[m_FileIndex].GetImage();
                    }
                    catch
                    {
                        // Any load failure falls back to the first image in NoPreviewImage.
                        PreviewPictureBox.Image = this.NoPreviewImage.Images[0];
                    }
                    MainForm.SizePictureBoxToGroupBox(PreviewPictureBox, PreviewGroupBox);
                }
                PreviewPictureBox.Enabled = true;
                // With 3 files: at index 0 Back and Copy are off and Next on (0 < 2); at index 2
                // Next is off. This keeps the index steps in the click handlers inside the array.
                Back_Button.Enabled = m_FileIndex > 0; 
                Copy_Button.Enabled = m_FileIndex > 0; 
                Forward_Button.Enabled = m_FileIndex < (m_Folder.Files.Length - 1);
            }
            else
            {
                this.Text = "Index Folder Wizard";
                CommentText.Text = "";
                PeopleALI.ArrayData = new string[0];
                PlacesALI.ArrayData = new string[0];
                CategoriesALI.ArrayData = new string[0];
                CommentText.Enabled = false;
                PeopleALI.Enabled = false;
                PlacesALI.Enabled = false;
                CategoriesALI.Enabled = false;
                PreviewPictureBox.Image = null;
                PreviewPictureBox.Enabled = false;
                Back_Button.Enabled = false;
                Copy_Button.Enabled = false;
                Forward_Button.Enabled = false;
            }
        }

        private void PreviewPictureBox_SizeChanged(object sender, System.EventArgs e)
        {
            MainForm.SizePictureBoxToGroupBox(PreviewPictureBox, PreviewGroupBox);
        }

        private void Back_Button_Click(object sender, System.EventArgs e)
        {
            m_FileIndex--;
            UpdateData();
        }

        private void Finish_Button_Click(object sender, System.EventArgs e)
        {
            // The image is released before the index is saved and the form closes.
            if (PreviewPictureBox.Image != null)
            {
                this.PreviewPictureBox.Image.Dispose();
                this.PreviewPictureBox.Image = null;
            }

            m_Folder.IndexSave();
            this.Close();
        }

        private void WizardForm_Closed(object sender, System.EventArgs e)
        {
            // Closed without Finish, the preview still holds its image and file
            if (PreviewPictureBox.Image != null)
            {
                this.PreviewPictureBox.Image.Dispose();
                this.PreviewPictureBox.Image = null;
            }
        }

        private void Forward_Button_Click(object sender, System.EventArgs e)
        {
            m_FileIndex++;
            UpdateData();
        }

        private void Copy_Button_Click(object sender, System.EventArgs e)
        {
            // Takes all four values from the previous file. Copy is enabled only when m_FileIndex
            // > 0, so index - 1 is valid. UpdateData then shows the copied values.
            m_Folder.Files[m_FileIndex].Comment = m_Folder.Files[m_FileIndex-1].Comment;
            m_Folder.Files[m_FileIndex].People = m_Folder.Files[m_FileIndex-1].People;
            m_Folder.Files[m_FileIndex].Places = m_Folder.Files[m_FileIndex-1].Places;
            m_Folder.Files[m_FileIndex].Categories = m_Folder.Files[m_FileIndex-1].Categories;
            UpdateData();
        }

        private void PreviewPictureBox_DoubleClick(object sender, System.EventArgs e)
        {
            // Guards against no selection and missing files; Process.Start on a file path opens it
            // with its associated application.
            if(m_FileIndex != -1 && m_Folder.Files[m_FileIndex].Exists)
            {
                try
                {
                    Process.Start(m_Folder.Files[m_FileIndex].FilePath);
                }
                catch(Exception)
                {
                    MessageBox.Show(this, "Could not open item", "PhotoIndex", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Edits go straight onto the current file object; these controls are disabled while
        /// m_FileIndex is -1.
        /// </summary>
        private void PeopleALI_DataChanged(object sender, ALI.AssistedListInput.AssistedListInputEventArgs e)
        {
            m_Folder.Files[m_FileIndex].People = e.State;
        }

        private void PlacesALI_DataChanged(object sender, ALI.AssistedListInput.AssistedListInputEventArgs e)
        {
            m_Folder.Files[m_FileIndex].Places = e.State;
        }

        private void CategoriesALI_DataChanged(object sender, ALI.AssistedListInput.AssistedListInputEventArgs e)
        {
            m_Folder.Files[m_FileIndex].Categories = e.State;
        }

        private void CommentText_TextChanged(object sender, System.EventArgs e)
        {
            // Each keystroke updates the current file's comment; nothing is saved until Finish
            // calls IndexSave.
            m_Folder.Files[m_FileIndex].Comment = CommentText.Text;
        }

    }
}
