/*
 * Shows the user's photo root folders as a tree. It lets the user attach a comment, people, places
 * and categories to each file, and it keeps the tree in step with the data objects through their
 * change events. On load, the file patterns and root paths are read from the current user's
 * registry, and each root becomes a FolderData. FolderChanged and FileChanged are subscribed
 * recursively, and nodes are built whose Tag holds their FolderData or FileData. Node icons also
 * serve as type markers, because the Is...Folder and Is...File tests read ImageIndex back to
 * decide which menu items apply. Searches prune the live tree in place until SearchCancel rebuilds
 * it from m_Folders, and dirty indexes are saved on reload and on closing.
 */
namespace PhotoIndex
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Microsoft.Win32;
	using JALVIVIK.Windows.Forms;

	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Both keys are opened, or created if absent, when the form is constructed. m_SettingsKey
		/// holds the extension list, and m_FolderKey holds one value per root folder whose data is
		/// that folder's path.
		/// </summary>
		private RegistryKey m_SettingsKey = Registry.CurrentUser.CreateSubKey("Software\\PhotoIndex");
		private RegistryKey m_FolderKey = Registry.CurrentUser.CreateSubKey("Software\\PhotoIndex\\Root Folders");
		/// <summary>
		/// These default patterns stay in use until LoadExtensions finds a stored value, which then
		/// replaces the whole array rather than adding to it.
		/// </summary>
		private string[] Extensions = {"*.jpg", "*.mov", "*.bmp", "*.tif", "*.gif"};

		/// <summary>
		/// Name of the value under m_SettingsKey that stores the patterns as one
		/// semicolon-separated string.
		/// </summary>
		private static string ExtensionsValueName = "FileExtensions";

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Each value is a position in the TreeIcons image list, so the order must match the images
		/// in its resource stream. The same numbers are compared against node.ImageIndex to tell
		/// file, folder and missing nodes apart.
		/// </summary>
		private enum TreeIconIndex 
		{
			Folder					= 0,
			FolderOpen				= 1,
			FolderNoIndex			= 2,
			FolderNoIndexOpen		= 3,
			FolderRO				= 4,
			FolderOpenRO			= 5,
			FolderNoIndexRO			= 6,
			FolderNoIndexOpenRO		= 7,
			FolderMissing			= 8,
			Image					= 9,
			ImageNoIndex			= 10,
			ImageNoFile				= 11
		}

		/// <summary>
		/// Holds one entry per root value in m_FolderKey, in GetValueNames order. It starts empty,
		/// so the SaveAllFolders call inside the first LoadFolders has nothing to write.
		/// </summary>
		private FolderData[] m_Folders = new FolderData[0];

		private System.Windows.Forms.ImageList TreeIcons;
		private System.Windows.Forms.ContextMenu FolderTreeContextMenu;
		private System.Windows.Forms.MenuItem TreeContext_Index;
		private System.Windows.Forms.MenuItem TreeContext_CopyImage;
		private System.Windows.Forms.MenuItem TreeContext_CopyLocation;
		/// <summary>
		/// The file whose details are on screen. It is null while a folder or nothing is selected,
		/// so TextComment_Changed ignores the text changes that UpdateDisplayedData makes while
		/// clearing and refilling the box.
		/// </summary>
		private FileData m_CurrentFile = null;
		private System.Windows.Forms.ImageList NoPreviewImage;
		private System.Windows.Forms.MenuItem TreeContext_DeleteInfo;
		private System.Windows.Forms.MenuItem TreeContext_Open;
		private System.Windows.Forms.MainMenu TopMenu;
		private System.Windows.Forms.MenuItem TopMenu_Search;
		private System.Windows.Forms.MenuItem TopMenu_Search_All;
		private System.Windows.Forms.MenuItem TopMenu_Search_Current;
		private System.Windows.Forms.MenuItem TopMenu_Search_Cancel;
		private System.Windows.Forms.MenuItem TopMenu_Search_GlobalReplace;
		private System.Windows.Forms.MenuItem TopMenu_Search_GlobalReplace_Person;
		private System.Windows.Forms.MenuItem TopMenu_Search_GlobalReplace_Place;
		private System.Windows.Forms.MenuItem TopMenu_Search_GlobalReplace_Category;
		private System.Windows.Forms.MenuItem TopMenu_Search_LocalReplace;
		private System.Windows.Forms.MenuItem TopMenu_Search_LocalReplace_Person;
		private System.Windows.Forms.MenuItem TopMenu_Search_LocalReplace_Place;
		private System.Windows.Forms.MenuItem TopMenu_Search_LocalReplace_Category;
		private System.Windows.Forms.MenuItem TreeContext_Rename;
		private System.Windows.Forms.MenuItem TreeContext_SequenceNames;
		private System.Windows.Forms.MenuItem TopMenu_View_FileTypes;
		private System.Windows.Forms.MenuItem TopMenu_View;
		private System.Windows.Forms.MenuItem TopMenu_View_RefreshAll;
		private System.Windows.Forms.MenuItem TopMenu_View_AddRoot;
		private System.Windows.Forms.MenuItem TopMenu_View_RemoveRoot;
		private System.Windows.Forms.MenuItem TopMenu_FileFolder;
		private System.Windows.Forms.MenuItem TopMenu_FileFolder_Open;
		private System.Windows.Forms.MenuItem TopMenu_FileFolder_CopyLocation;
		private System.Windows.Forms.MenuItem TopMenu_FileFolder_CopyImage;
		private System.Windows.Forms.MenuItem TopMenu_FileFolder_Refresh;
		private System.Windows.Forms.MenuItem TopMenu_FileFolder_DeleteInfo;
		private System.Windows.Forms.MenuItem TopMenu_FileFolder_Index;
		private System.Windows.Forms.MenuItem TopMenu_FileFolder_Save;
		private System.Windows.Forms.MenuItem TopMenu_View_Sep1;
		private System.Windows.Forms.MenuItem TopMenu_View_Sep2;
		private System.Windows.Forms.MenuItem TopMenu_Search_Sep1;
		private System.Windows.Forms.MenuItem TopMenu_FileFolder_Sep1;
		private System.Windows.Forms.MenuItem TopMenu_FileFolder_Sep2;
		private System.Windows.Forms.MenuItem TopMenu_FileFolder_SequenceNames;

		/// <summary>
		/// True while the tree shows search results. While it is set, the menus block new searches,
		/// root changes and Refresh All until SearchCancel rebuilds the tree.
		/// </summary>
		private bool m_Searching = false;
		/// <summary>
		/// Tree-path prefix dropped from lookups after Search Current moves a non-top node to the
		/// top level. For example, searching node "Photos\2003" stores "Photos\", so
		/// "Photos\2003\a.jpg" is looked up as "2003\a.jpg".
		/// </summary>
		private string m_SearchRootPath = "";
		private System.Windows.Forms.MenuItem TreeContext_Refresh;
		private System.Windows.Forms.MenuItem TreeContext_Save;
		private System.Windows.Forms.MenuItem TopMenu_Search_Missing;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.GroupBox TreeGroupBox;
		private System.Windows.Forms.TreeView FolderTree;
		private System.Windows.Forms.GroupBox MainPreviewBox;
		private System.Windows.Forms.PictureBox MainPreviewImage;
		private System.Windows.Forms.GroupBox ImageInfoBox;
		private System.Windows.Forms.Label LabelCategories;
		private System.Windows.Forms.Label LabelPlaces;
		private System.Windows.Forms.Label LabelPeople;
		private System.Windows.Forms.ListBox ListPlaces;
		private System.Windows.Forms.ListBox ListCategory;
		private System.Windows.Forms.ListBox ListPeople;
		private System.Windows.Forms.TextBox TextComment;
		private System.Windows.Forms.Panel TreePanel;
		private System.Windows.Forms.Splitter MainSplitter;
		private System.Windows.Forms.Panel ImagePanel;
		private System.Windows.Forms.MenuItem TreeContext_Splitter1;
		private System.Windows.Forms.MenuItem TreeContext_Splitter2;
		private System.Windows.Forms.MenuItem TopMenu_Help;
		private System.Windows.Forms.MenuItem TopMenu_Help_About;
		private System.Windows.Forms.MenuItem TopMenu_FileFolder_Rename;

		public MainForm()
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.TreePanel = new System.Windows.Forms.Panel();
			this.TreeGroupBox = new System.Windows.Forms.GroupBox();
			this.FolderTree = new System.Windows.Forms.TreeView();
			this.FolderTreeContextMenu = new System.Windows.Forms.ContextMenu();
			this.TreeContext_Open = new System.Windows.Forms.MenuItem();
			this.TreeContext_Refresh = new System.Windows.Forms.MenuItem();
			this.TreeContext_Rename = new System.Windows.Forms.MenuItem();
			this.TreeContext_DeleteInfo = new System.Windows.Forms.MenuItem();
			this.TreeContext_Save = new System.Windows.Forms.MenuItem();
			this.TreeContext_Splitter1 = new System.Windows.Forms.MenuItem();
			this.TreeContext_CopyLocation = new System.Windows.Forms.MenuItem();
			this.TreeContext_CopyImage = new System.Windows.Forms.MenuItem();
			this.TreeContext_Splitter2 = new System.Windows.Forms.MenuItem();
			this.TreeContext_Index = new System.Windows.Forms.MenuItem();
			this.TreeContext_SequenceNames = new System.Windows.Forms.MenuItem();
			this.TreeIcons = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.NoPreviewImage = new System.Windows.Forms.ImageList(this.components);
			this.MainSplitter = new System.Windows.Forms.Splitter();
			this.ImagePanel = new System.Windows.Forms.Panel();
			this.MainPreviewBox = new System.Windows.Forms.GroupBox();
			this.MainPreviewImage = new System.Windows.Forms.PictureBox();
			this.ImageInfoBox = new System.Windows.Forms.GroupBox();
			this.LabelCategories = new System.Windows.Forms.Label();
			this.LabelPlaces = new System.Windows.Forms.Label();
			this.LabelPeople = new System.Windows.Forms.Label();
			this.ListPlaces = new System.Windows.Forms.ListBox();
			this.ListCategory = new System.Windows.Forms.ListBox();
			this.ListPeople = new System.Windows.Forms.ListBox();
			this.TextComment = new System.Windows.Forms.TextBox();
			this.TopMenu = new System.Windows.Forms.MainMenu();
			this.TopMenu_FileFolder = new System.Windows.Forms.MenuItem();
			this.TopMenu_FileFolder_Open = new System.Windows.Forms.MenuItem();
			this.TopMenu_FileFolder_Refresh = new System.Windows.Forms.MenuItem();
			this.TopMenu_FileFolder_Rename = new System.Windows.Forms.MenuItem();
			this.TopMenu_FileFolder_DeleteInfo = new System.Windows.Forms.MenuItem();
			this.TopMenu_FileFolder_Save = new System.Windows.Forms.MenuItem();
			this.TopMenu_FileFolder_Sep1 = new System.Windows.Forms.MenuItem();
			this.TopMenu_FileFolder_CopyLocation = new System.Windows.Forms.MenuItem();
			this.TopMenu_FileFolder_CopyImage = new System.Windows.Forms.MenuItem();
			this.TopMenu_FileFolder_Sep2 = new System.Windows.Forms.MenuItem();
			this.TopMenu_FileFolder_Index = new System.Windows.Forms.MenuItem();
			this.TopMenu_FileFolder_SequenceNames = new System.Windows.Forms.MenuItem();
			this.TopMenu_View = new System.Windows.Forms.MenuItem();
			this.TopMenu_View_RefreshAll = new System.Windows.Forms.MenuItem();
			this.TopMenu_View_Sep1 = new System.Windows.Forms.MenuItem();
			this.TopMenu_View_AddRoot = new System.Windows.Forms.MenuItem();
			this.TopMenu_View_RemoveRoot = new System.Windows.Forms.MenuItem();
			this.TopMenu_View_Sep2 = new System.Windows.Forms.MenuItem();
			this.TopMenu_View_FileTypes = new System.Windows.Forms.MenuItem();
			this.TopMenu_Search = new System.Windows.Forms.MenuItem();
			this.TopMenu_Search_All = new System.Windows.Forms.MenuItem();
			this.TopMenu_Search_Current = new System.Windows.Forms.MenuItem();
			this.TopMenu_Search_Missing = new System.Windows.Forms.MenuItem();
			this.TopMenu_Search_Cancel = new System.Windows.Forms.MenuItem();
			this.TopMenu_Search_Sep1 = new System.Windows.Forms.MenuItem();
			this.TopMenu_Search_GlobalReplace = new System.Windows.Forms.MenuItem();
			this.TopMenu_Search_GlobalReplace_Person = new System.Windows.Forms.MenuItem();
			this.TopMenu_Search_GlobalReplace_Place = new System.Windows.Forms.MenuItem();
			this.TopMenu_Search_GlobalReplace_Category = new System.Windows.Forms.MenuItem();
			this.TopMenu_Search_LocalReplace = new System.Windows.Forms.MenuItem();
			this.TopMenu_Search_LocalReplace_Person = new System.Windows.Forms.MenuItem();
			this.TopMenu_Search_LocalReplace_Place = new System.Windows.Forms.MenuItem();
			this.TopMenu_Search_LocalReplace_Category = new System.Windows.Forms.MenuItem();
			this.TopMenu_Help = new System.Windows.Forms.MenuItem();
			this.TopMenu_Help_About = new System.Windows.Forms.MenuItem();
			this.TreePanel.SuspendLayout();
			this.TreeGroupBox.SuspendLayout();
			this.ImagePanel.SuspendLayout();
			this.MainPreviewBox.SuspendLayout();
			this.ImageInfoBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// TreePanel
			// 
			this.TreePanel.Controls.Add(this.TreeGroupBox);
			this.TreePanel.Controls.Add(this.splitter1);
			this.TreePanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.TreePanel.Name = "TreePanel";
			this.TreePanel.Size = new System.Drawing.Size(296, 481);
			this.TreePanel.TabIndex = 4;
			// 
			// TreeGroupBox
			// 
			this.TreeGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.TreeGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.FolderTree});
			this.TreeGroupBox.Location = new System.Drawing.Point(4, 11);
			this.TreeGroupBox.Name = "TreeGroupBox";
			this.TreeGroupBox.Size = new System.Drawing.Size(288, 459);
			this.TreeGroupBox.TabIndex = 3;
			this.TreeGroupBox.TabStop = false;
			this.TreeGroupBox.Text = "Image Tree";
			// 
			// FolderTree
			// 
			this.FolderTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.FolderTree.ContextMenu = this.FolderTreeContextMenu;
			this.FolderTree.HideSelection = false;
			this.FolderTree.ImageList = this.TreeIcons;
			this.FolderTree.Location = new System.Drawing.Point(8, 24);
			this.FolderTree.Name = "FolderTree";
			this.FolderTree.Size = new System.Drawing.Size(264, 427);
			this.FolderTree.Sorted = true;
			this.FolderTree.TabIndex = 0;
			this.FolderTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FolderTree_MouseDown);
			this.FolderTree.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.UpdateTreeNodeImage);
			this.FolderTree.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.UpdateTreeNodeImage);
			this.FolderTree.DoubleClick += new System.EventHandler(this.FolderTree_DoubleClick);
			this.FolderTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.FolderTree_AfterSelect);
			this.FolderTree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.FolderTree_AfterLabelEdit);
			// 
			// FolderTreeContextMenu
			// 
			this.FolderTreeContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								  this.TreeContext_Open,
																								  this.TreeContext_Refresh,
																								  this.TreeContext_Rename,
																								  this.TreeContext_DeleteInfo,
																								  this.TreeContext_Save,
																								  this.TreeContext_Splitter1,
																								  this.TreeContext_CopyLocation,
																								  this.TreeContext_CopyImage,
																								  this.TreeContext_Splitter2,
																								  this.TreeContext_Index,
																								  this.TreeContext_SequenceNames});
			this.FolderTreeContextMenu.Popup += new System.EventHandler(this.FolderTreeContextMenu_Popup);
			// 
			// TreeContext_Open
			// 
			this.TreeContext_Open.Index = 0;
			this.TreeContext_Open.Text = "&Open";
			this.TreeContext_Open.Click += new System.EventHandler(this.TreeContext_Open_Click);
			// 
			// TreeContext_Refresh
			// 
			this.TreeContext_Refresh.Index = 1;
			this.TreeContext_Refresh.Text = "&Refresh";
			this.TreeContext_Refresh.Click += new System.EventHandler(this.TreeContext_Refresh_Click);
			// 
			// TreeContext_Rename
			// 
			this.TreeContext_Rename.Index = 2;
			this.TreeContext_Rename.Text = "Rena&me";
			this.TreeContext_Rename.Click += new System.EventHandler(this.TreeContext_Rename_Click);
			// 
			// TreeContext_DeleteInfo
			// 
			this.TreeContext_DeleteInfo.Index = 3;
			this.TreeContext_DeleteInfo.Text = "&Delete Image Info";
			this.TreeContext_DeleteInfo.Click += new System.EventHandler(this.TreeContext_DeleteInfo_Click);
			// 
			// TreeContext_Save
			// 
			this.TreeContext_Save.Index = 4;
			this.TreeContext_Save.Text = "&Save Data";
			this.TreeContext_Save.Click += new System.EventHandler(this.TreeContext_Save_Click);
			// 
			// TreeContext_Splitter1
			// 
			this.TreeContext_Splitter1.Index = 5;
			this.TreeContext_Splitter1.Text = "-";
			// 
			// TreeContext_CopyLocation
			// 
			this.TreeContext_CopyLocation.Index = 6;
			this.TreeContext_CopyLocation.Text = "&Copy Location";
			this.TreeContext_CopyLocation.Click += new System.EventHandler(this.TreeContext_CopyLocation_Click);
			// 
			// TreeContext_CopyImage
			// 
			this.TreeContext_CopyImage.Index = 7;
			this.TreeContext_CopyImage.Text = "Cop&y Image";
			this.TreeContext_CopyImage.Click += new System.EventHandler(this.TreeContext_CopyImage_Click);
			// 
			// TreeContext_Splitter2
			// 
			this.TreeContext_Splitter2.Index = 8;
			this.TreeContext_Splitter2.Text = "-";
			// 
			// TreeContext_Index
			// 
			this.TreeContext_Index.Index = 9;
			this.TreeContext_Index.Text = "&Index Folder";
			this.TreeContext_Index.Click += new System.EventHandler(this.TreeContext_Index_Click);
			// 
			// TreeContext_SequenceNames
			// 
			this.TreeContext_SequenceNames.Index = 10;
			this.TreeContext_SequenceNames.Text = "Se&quence Names";
			this.TreeContext_SequenceNames.Click += new System.EventHandler(this.TreeContext_SequenceNames_Click);
			// 
			// TreeIcons
			// 
			this.TreeIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
			this.TreeIcons.ImageSize = new System.Drawing.Size(16, 16);
			this.TreeIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TreeIcons.ImageStream")));
			this.TreeIcons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// splitter1
			// 
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 481);
			this.splitter1.TabIndex = 0;
			this.splitter1.TabStop = false;
			// 
			// NoPreviewImage
			// 
			this.NoPreviewImage.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.NoPreviewImage.ImageSize = new System.Drawing.Size(80, 32);
			this.NoPreviewImage.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("NoPreviewImage.ImageStream")));
			this.NoPreviewImage.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// MainSplitter
			// 
			this.MainSplitter.BackColor = System.Drawing.SystemColors.ControlDark;
			this.MainSplitter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.MainSplitter.Location = new System.Drawing.Point(296, 0);
			this.MainSplitter.MinExtra = 445;
			this.MainSplitter.MinSize = 200;
			this.MainSplitter.Name = "MainSplitter";
			this.MainSplitter.Size = new System.Drawing.Size(3, 481);
			this.MainSplitter.TabIndex = 5;
			this.MainSplitter.TabStop = false;
			// 
			// ImagePanel
			// 
			this.ImagePanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.MainPreviewBox,
																					 this.ImageInfoBox});
			this.ImagePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ImagePanel.Location = new System.Drawing.Point(299, 0);
			this.ImagePanel.Name = "ImagePanel";
			this.ImagePanel.Size = new System.Drawing.Size(445, 481);
			this.ImagePanel.TabIndex = 6;
			// 
			// MainPreviewBox
			// 
			this.MainPreviewBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.MainPreviewBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.MainPreviewImage});
			this.MainPreviewBox.Location = new System.Drawing.Point(6, 11);
			this.MainPreviewBox.Name = "MainPreviewBox";
			this.MainPreviewBox.Size = new System.Drawing.Size(432, 227);
			this.MainPreviewBox.TabIndex = 4;
			this.MainPreviewBox.TabStop = false;
			this.MainPreviewBox.Text = "Image Preview";
			this.MainPreviewBox.Resize += new System.EventHandler(this.MainPreviewBox_Resize);
			// 
			// MainPreviewImage
			// 
			this.MainPreviewImage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.MainPreviewImage.ContextMenu = this.FolderTreeContextMenu;
			this.MainPreviewImage.Location = new System.Drawing.Point(8, 16);
			this.MainPreviewImage.Name = "MainPreviewImage";
			this.MainPreviewImage.Size = new System.Drawing.Size(408, 203);
			this.MainPreviewImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.MainPreviewImage.TabIndex = 0;
			this.MainPreviewImage.TabStop = false;
			this.MainPreviewImage.DoubleClick += new System.EventHandler(this.MainPreviewImage_DoubleClick);
			this.MainPreviewImage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPreviewImage_MouseDown);
			// 
			// ImageInfoBox
			// 
			this.ImageInfoBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ImageInfoBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.LabelCategories,
																						this.LabelPlaces,
																						this.LabelPeople,
																						this.ListPlaces,
																						this.ListCategory,
																						this.ListPeople,
																						this.TextComment});
			this.ImageInfoBox.Location = new System.Drawing.Point(6, 246);
			this.ImageInfoBox.Name = "ImageInfoBox";
			this.ImageInfoBox.Size = new System.Drawing.Size(432, 224);
			this.ImageInfoBox.TabIndex = 5;
			this.ImageInfoBox.TabStop = false;
			this.ImageInfoBox.Text = "Image Information";
			// 
			// LabelCategories
			// 
			this.LabelCategories.Location = new System.Drawing.Point(296, 16);
			this.LabelCategories.Name = "LabelCategories";
			this.LabelCategories.Size = new System.Drawing.Size(128, 16);
			this.LabelCategories.TabIndex = 7;
			this.LabelCategories.Text = "Categories";
			this.LabelCategories.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// LabelPlaces
			// 
			this.LabelPlaces.Location = new System.Drawing.Point(152, 16);
			this.LabelPlaces.Name = "LabelPlaces";
			this.LabelPlaces.Size = new System.Drawing.Size(128, 16);
			this.LabelPlaces.TabIndex = 6;
			this.LabelPlaces.Text = "Places";
			this.LabelPlaces.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// LabelPeople
			// 
			this.LabelPeople.Location = new System.Drawing.Point(8, 16);
			this.LabelPeople.Name = "LabelPeople";
			this.LabelPeople.Size = new System.Drawing.Size(128, 16);
			this.LabelPeople.TabIndex = 5;
			this.LabelPeople.Text = "People";
			this.LabelPeople.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ListPlaces
			// 
			this.ListPlaces.Location = new System.Drawing.Point(152, 40);
			this.ListPlaces.Name = "ListPlaces";
			this.ListPlaces.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.ListPlaces.Size = new System.Drawing.Size(128, 147);
			this.ListPlaces.Sorted = true;
			this.ListPlaces.TabIndex = 3;
			this.ListPlaces.DoubleClick += new System.EventHandler(this.ListPlaces_DoubleClick);
			this.ListPlaces.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListPlaces_KeyDown);
			// 
			// ListCategory
			// 
			this.ListCategory.Location = new System.Drawing.Point(296, 40);
			this.ListCategory.Name = "ListCategory";
			this.ListCategory.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.ListCategory.Size = new System.Drawing.Size(128, 147);
			this.ListCategory.Sorted = true;
			this.ListCategory.TabIndex = 4;
			this.ListCategory.DoubleClick += new System.EventHandler(this.ListCategory_DoubleClick);
			this.ListCategory.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListCategory_KeyDown);
			// 
			// ListPeople
			// 
			this.ListPeople.Location = new System.Drawing.Point(8, 40);
			this.ListPeople.Name = "ListPeople";
			this.ListPeople.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.ListPeople.Size = new System.Drawing.Size(128, 147);
			this.ListPeople.Sorted = true;
			this.ListPeople.TabIndex = 2;
			this.ListPeople.DoubleClick += new System.EventHandler(this.ListPeople_DoubleClick);
			this.ListPeople.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListPeople_KeyDown);
			// 
			// TextComment
			// 
			this.TextComment.Location = new System.Drawing.Point(8, 192);
			this.TextComment.Name = "TextComment";
			this.TextComment.Size = new System.Drawing.Size(416, 20);
			this.TextComment.TabIndex = 1;
			this.TextComment.Text = "";
			this.TextComment.TextChanged += new System.EventHandler(this.TextComment_Changed);
			// 
			// TopMenu
			// 
			this.TopMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.TopMenu_FileFolder,
																					this.TopMenu_View,
																					this.TopMenu_Search,
																					this.TopMenu_Help});
			// 
			// TopMenu_FileFolder
			// 
			this.TopMenu_FileFolder.Index = 0;
			this.TopMenu_FileFolder.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								this.TopMenu_FileFolder_Open,
																								this.TopMenu_FileFolder_Refresh,
																								this.TopMenu_FileFolder_Rename,
																								this.TopMenu_FileFolder_DeleteInfo,
																								this.TopMenu_FileFolder_Save,
																								this.TopMenu_FileFolder_Sep1,
																								this.TopMenu_FileFolder_CopyLocation,
																								this.TopMenu_FileFolder_CopyImage,
																								this.TopMenu_FileFolder_Sep2,
																								this.TopMenu_FileFolder_Index,
																								this.TopMenu_FileFolder_SequenceNames});
			this.TopMenu_FileFolder.Text = "&File/Folder";
			this.TopMenu_FileFolder.Popup += new System.EventHandler(this.TopMenu_FileFolder_Popup);
			// 
			// TopMenu_FileFolder_Open
			// 
			this.TopMenu_FileFolder_Open.Index = 0;
			this.TopMenu_FileFolder_Open.Text = "&Open";
			this.TopMenu_FileFolder_Open.Click += new System.EventHandler(this.TopMenu_FileFolder_Open_Click);
			// 
			// TopMenu_FileFolder_Refresh
			// 
			this.TopMenu_FileFolder_Refresh.Index = 1;
			this.TopMenu_FileFolder_Refresh.Text = "&Refresh";
			this.TopMenu_FileFolder_Refresh.Click += new System.EventHandler(this.TopMenu_FileFolder_Refresh_Click);
			// 
			// TopMenu_FileFolder_Rename
			// 
			this.TopMenu_FileFolder_Rename.Index = 2;
			this.TopMenu_FileFolder_Rename.Text = "Rena&me";
			this.TopMenu_FileFolder_Rename.Click += new System.EventHandler(this.TopMenu_FileFolder_Rename_Click);
			// 
			// TopMenu_FileFolder_DeleteInfo
			// 
			this.TopMenu_FileFolder_DeleteInfo.Index = 3;
			this.TopMenu_FileFolder_DeleteInfo.Text = "&Delete Info";
			this.TopMenu_FileFolder_DeleteInfo.Click += new System.EventHandler(this.TopMenu_FileFolder_DeleteInfo_Click);
			// 
			// TopMenu_FileFolder_Save
			// 
			this.TopMenu_FileFolder_Save.Index = 4;
			this.TopMenu_FileFolder_Save.Text = "&Save Data";
			this.TopMenu_FileFolder_Save.Click += new System.EventHandler(this.TopMenu_FileFolder_Save_Click);
			// 
			// TopMenu_FileFolder_Sep1
			// 
			this.TopMenu_FileFolder_Sep1.Index = 5;
			this.TopMenu_FileFolder_Sep1.Text = "-";
			// 
			// TopMenu_FileFolder_CopyLocation
			// 
			this.TopMenu_FileFolder_CopyLocation.Index = 6;
			this.TopMenu_FileFolder_CopyLocation.Text = "&Copy Location";
			this.TopMenu_FileFolder_CopyLocation.Click += new System.EventHandler(this.TopMenu_FileFolder_CopyLocation_Click);
			// 
			// TopMenu_FileFolder_CopyImage
			// 
			this.TopMenu_FileFolder_CopyImage.Index = 7;
			this.TopMenu_FileFolder_CopyImage.Text = "Cop&y Image";
			this.TopMenu_FileFolder_CopyImage.Click += new System.EventHandler(this.TopMenu_FileFolder_CopyImage_Click);
			// 
			// TopMenu_FileFolder_Sep2
			// 
			this.TopMenu_FileFolder_Sep2.Index = 8;
			this.TopMenu_FileFolder_Sep2.Text = "-";
			// 
			// TopMenu_FileFolder_Index
			// 
			this.TopMenu_FileFolder_Index.Index = 9;
			this.TopMenu_FileFolder_Index.Text = "&Index Folder";
			this.TopMenu_FileFolder_Index.Click += new System.EventHandler(this.TopMenu_FileFolder_Index_Click);
			// 
			// TopMenu_FileFolder_SequenceNames
			// 
			this.TopMenu_FileFolder_SequenceNames.Index = 10;
			this.TopMenu_FileFolder_SequenceNames.Text = "Se&quence Names";
			this.TopMenu_FileFolder_SequenceNames.Click += new System.EventHandler(this.TopMenu_FileFolder_SequenceNames_Click);
			// 
			// TopMenu_View
			// 
			this.TopMenu_View.Index = 1;
			this.TopMenu_View.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.TopMenu_View_RefreshAll,
																						 this.TopMenu_View_Sep1,
																						 this.TopMenu_View_AddRoot,
																						 this.TopMenu_View_RemoveRoot,
																						 this.TopMenu_View_Sep2,
																						 this.TopMenu_View_FileTypes});
			this.TopMenu_View.Text = "&View";
			this.TopMenu_View.Popup += new System.EventHandler(this.TopMenu_View_Popup);
			// 
			// TopMenu_View_RefreshAll
			// 
			this.TopMenu_View_RefreshAll.Index = 0;
			this.TopMenu_View_RefreshAll.Text = "&Refresh All";
			this.TopMenu_View_RefreshAll.Click += new System.EventHandler(this.TopMenu_View_RefreshAll_Click);
			// 
			// TopMenu_View_Sep1
			// 
			this.TopMenu_View_Sep1.Index = 1;
			this.TopMenu_View_Sep1.Text = "-";
			// 
			// TopMenu_View_AddRoot
			// 
			this.TopMenu_View_AddRoot.Index = 2;
			this.TopMenu_View_AddRoot.Text = "&Add Root Folder";
			this.TopMenu_View_AddRoot.Click += new System.EventHandler(this.TopMenu_View_AddRoot_Click);
			// 
			// TopMenu_View_RemoveRoot
			// 
			this.TopMenu_View_RemoveRoot.Index = 3;
			this.TopMenu_View_RemoveRoot.Text = "R&emove Root Folder";
			this.TopMenu_View_RemoveRoot.Click += new System.EventHandler(this.TopMenu_View_RemoveRoot_Click);
			// 
			// TopMenu_View_Sep2
			// 
			this.TopMenu_View_Sep2.Index = 4;
			this.TopMenu_View_Sep2.Text = "-";
			// 
			// TopMenu_View_FileTypes
			// 
			this.TopMenu_View_FileTypes.Index = 5;
			this.TopMenu_View_FileTypes.Text = "&File Types";
			this.TopMenu_View_FileTypes.Click += new System.EventHandler(this.TopMenu_View_FileTypes_Click);
			// 
			// TopMenu_Search
			// 
			this.TopMenu_Search.Index = 2;
			this.TopMenu_Search.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.TopMenu_Search_All,
																						   this.TopMenu_Search_Current,
																						   this.TopMenu_Search_Missing,
																						   this.TopMenu_Search_Cancel,
																						   this.TopMenu_Search_Sep1,
																						   this.TopMenu_Search_GlobalReplace,
																						   this.TopMenu_Search_LocalReplace});
			this.TopMenu_Search.Text = "&Search";
			this.TopMenu_Search.Popup += new System.EventHandler(this.TopMenu_Search_Popup);
			// 
			// TopMenu_Search_All
			// 
			this.TopMenu_Search_All.Index = 0;
			this.TopMenu_Search_All.Text = "Search &All";
			this.TopMenu_Search_All.Click += new System.EventHandler(this.TopMenu_Search_All_Click);
			// 
			// TopMenu_Search_Current
			// 
			this.TopMenu_Search_Current.Index = 1;
			this.TopMenu_Search_Current.Text = "Search &Current";
			this.TopMenu_Search_Current.Click += new System.EventHandler(this.TopMenu_Search_Current_Click);
			// 
			// TopMenu_Search_Missing
			// 
			this.TopMenu_Search_Missing.Index = 2;
			this.TopMenu_Search_Missing.Text = "Search &Missing Data";
			this.TopMenu_Search_Missing.Click += new System.EventHandler(this.TopMenu_Search_Missing_Click);
			// 
			// TopMenu_Search_Cancel
			// 
			this.TopMenu_Search_Cancel.Index = 3;
			this.TopMenu_Search_Cancel.Text = "Cancel &Search";
			this.TopMenu_Search_Cancel.Click += new System.EventHandler(this.TopMenu_Search_Cancel_Click);
			// 
			// TopMenu_Search_Sep1
			// 
			this.TopMenu_Search_Sep1.Index = 4;
			this.TopMenu_Search_Sep1.Text = "-";
			// 
			// TopMenu_Search_GlobalReplace
			// 
			this.TopMenu_Search_GlobalReplace.Index = 5;
			this.TopMenu_Search_GlobalReplace.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																										  this.TopMenu_Search_GlobalReplace_Person,
																										  this.TopMenu_Search_GlobalReplace_Place,
																										  this.TopMenu_Search_GlobalReplace_Category});
			this.TopMenu_Search_GlobalReplace.Text = "&Global Replace";
			// 
			// TopMenu_Search_GlobalReplace_Person
			// 
			this.TopMenu_Search_GlobalReplace_Person.Index = 0;
			this.TopMenu_Search_GlobalReplace_Person.Text = "&Person";
			this.TopMenu_Search_GlobalReplace_Person.Click += new System.EventHandler(this.TopMenu_Search_GlobalReplace_Person_Click);
			// 
			// TopMenu_Search_GlobalReplace_Place
			// 
			this.TopMenu_Search_GlobalReplace_Place.Index = 1;
			this.TopMenu_Search_GlobalReplace_Place.Text = "P&lace";
			this.TopMenu_Search_GlobalReplace_Place.Click += new System.EventHandler(this.TopMenu_Search_GlobalReplace_Place_Click);
			// 
			// TopMenu_Search_GlobalReplace_Category
			// 
			this.TopMenu_Search_GlobalReplace_Category.Index = 2;
			this.TopMenu_Search_GlobalReplace_Category.Text = "&Category";
			this.TopMenu_Search_GlobalReplace_Category.Click += new System.EventHandler(this.TopMenu_Search_GlobalReplace_Category_Click);
			// 
			// TopMenu_Search_LocalReplace
			// 
			this.TopMenu_Search_LocalReplace.Index = 6;
			this.TopMenu_Search_LocalReplace.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																										 this.TopMenu_Search_LocalReplace_Person,
																										 this.TopMenu_Search_LocalReplace_Place,
																										 this.TopMenu_Search_LocalReplace_Category});
			this.TopMenu_Search_LocalReplace.Text = "&Local Replace";
			// 
			// TopMenu_Search_LocalReplace_Person
			// 
			this.TopMenu_Search_LocalReplace_Person.Index = 0;
			this.TopMenu_Search_LocalReplace_Person.Text = "&Person";
			this.TopMenu_Search_LocalReplace_Person.Click += new System.EventHandler(this.TopMenu_Search_LocalReplace_Person_Click);
			// 
			// TopMenu_Search_LocalReplace_Place
			// 
			this.TopMenu_Search_LocalReplace_Place.Index = 1;
			this.TopMenu_Search_LocalReplace_Place.Text = "P&lace";
			this.TopMenu_Search_LocalReplace_Place.Click += new System.EventHandler(this.TopMenu_Search_LocalReplace_Place_Click);
			// 
			// TopMenu_Search_LocalReplace_Category
			// 
			this.TopMenu_Search_LocalReplace_Category.Index = 2;
			this.TopMenu_Search_LocalReplace_Category.Text = "&Category";
			this.TopMenu_Search_LocalReplace_Category.Click += new System.EventHandler(this.TopMenu_Search_LocalReplace_Category_Click);
			// 
			// TopMenu_Help
			// 
			this.TopMenu_Help.Index = 3;
			this.TopMenu_Help.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.TopMenu_Help_About});
			this.TopMenu_Help.Text = "&Help";
			// 
			// TopMenu_Help_About
			// 
			this.TopMenu_Help_About.Index = 0;
			this.TopMenu_Help_About.Text = "&About";
			this.TopMenu_Help_About.Click += new System.EventHandler(this.TopMenu_Help_About_Click);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(744, 481);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ImagePanel,
																		  this.MainSplitter,
																		  this.TreePanel});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.TopMenu;
			this.MinimumSize = new System.Drawing.Size(752, 370);
			this.Name = "MainForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "PhotoIndex";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form_Closing);
			this.Load += new System.EventHandler(this.Form_Load);
			this.TreePanel.ResumeLayout(false);
			this.TreeGroupBox.ResumeLayout(false);
			this.ImagePanel.ResumeLayout(false);
			this.MainPreviewBox.ResumeLayout(false);
			this.ImageInfoBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Windows Forms needs a single-threaded apartment for the clipboard, drag-and-drop and
		/// shell dialogs used below.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new MainForm());
		}

		/// <summary>
		/// The order matters. Extensions must be loaded before LoadFolders hands them to each
		/// FolderData, and m_Folders must exist before the tree is built from it.
		/// </summary>
		private void Form_Load(object sender, System.EventArgs e)
		{
			LoadExtensions();
			LoadFolders();
			InitialiseFolderTree();
		}

		/// <summary>
		/// Keeps the preview fitted and centred whenever the group box changes size with the
		/// window.
		/// </summary>
		private void MainPreviewBox_Resize(object sender, System.EventArgs e)
		{
			SizePictureBoxToGroupBox(MainPreviewImage, MainPreviewBox);
		}

		private void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Dirty indexes are written out on close. e.Cancel is left untouched, so closing
			// always goes ahead.
			SaveAllFolders();
		}
		
		/// <summary>
		/// Fits the picture box inside the group box with 10 pixels at each side, 20 at the top and
		/// 10 at the bottom. It keeps the image's aspect ratio, never enlarges past native size,
		/// and centres the result. For example, a 432x227 box gives a 412x197 area with ratio
		/// 0.478. An 800x600 image has ratio 0.75, so height is the limit: 197 high by 262 wide,
		/// placed at X = 10 + (412 - 262) / 2 = 85 and Y = 20.
		/// </summary>
		public static void SizePictureBoxToGroupBox (PictureBox p, GroupBox g)
		{
			
			Point		l		= new Point();
			Size		s		= new Size();

			if (p.Image != null)
			{
				// Both ratios are height over width, so a larger image ratio means the image is
				// relatively taller than the space and height must be the limit.
				float		GroupAspectRatio	= (float) (g.Height - 30) / (float) (g.Width - 20);
				float		ImageAspectRatio	= (float) p.Image.Height / (float) p.Image.Width;

				if (GroupAspectRatio < ImageAspectRatio)
				{
					s.Height	= g.Height - 30;
					s.Width		= (int) (s.Height / ImageAspectRatio);
				}
				else
				{
					s.Width		= g.Width - 20;
					s.Height	= (int) (s.Width * ImageAspectRatio);
				}

				// If either scaled side would exceed the image, native size is used, so small
				// images are centred rather than stretched by StretchImage.
				if (s.Width > p.Image.Width || s.Height > p.Image.Height)
				{
					s.Width		= p.Image.Width;
					s.Height	= p.Image.Height;
				}
			}
			else
			{
				// With no image, the box simply fills the whole inner area.
				s.Width		= g.Width - 20;
				s.Height	= g.Height - 30;
			}

			l.X			= 10 + (g.Width - 20 - s.Width) / 2;
			l.Y			= 20 + (g.Height - 30 - s.Height) / 2;

			p.Location	= l;
			p.Size		= s;
		}

		private void MainPreviewImage_DoubleClick(object sender, System.EventArgs e)
		{
			Open();
		}

		private void MainPreviewImage_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A drag starts only on a single left press over a current file that exists. Requiring
			// Clicks to be 1 keeps the second press of a double click from starting one.
			if (e.Button == MouseButtons.Left && e.Clicks == 1 && m_CurrentFile != null && m_CurrentFile.Exists)
			{
				try
				{
					string[]		FilePath = {m_CurrentFile.FilePath};
					// FileDrop data is an array of full paths, which lets shell drop targets copy
					// the file itself.
					DataObject		DragData = new DataObject(DataFormats.FileDrop, FilePath);

					MainPreviewImage.DoDragDrop(DragData, DragDropEffects.Copy);

				}
				catch {}
			}
		}


		/// <summary>
		/// Splits the stored string on ';', trims each piece and drops empty ones, so "*.jpg;
		/// *.png;;" becomes {"*.jpg", "*.png"}. When the value is absent, Extensions keeps its
		/// current contents. A stored empty string leaves an empty array.
		/// </summary>
		private void LoadExtensions()
		{
			string val = null;
			object o = m_SettingsKey.GetValue(ExtensionsValueName);

			if (o != null)
			{
				val = o.ToString();
			}
			

			if (val != null)
			{
				ArrayList	exts	= new ArrayList();
				string		s		= null;

				// Each pass cuts one piece off the front of val until nothing is left.
				while (val != "")
				{
					int	next = val.IndexOf(";");
					if (next != -1)
					{
						s = val.Substring(0, next);
						val = val.Substring(next + 1);
					}
					else
					{
						s = val;
						val = "";
					}

					s = s.Trim();

					if (s.Length != 0)
					{
	    				exts.Add(s.Trim());
					}
				}

				Extensions = (string[]) exts.ToArray(typeof(string));
			}
		}

		/// <summary>
		/// Shows the current patterns, each followed by ';'. LoadExtensions reads that trailing ';'
		/// back without producing an empty entry. On OK, the raw text is stored and then reparsed,
		/// so stray spaces and empty pieces are cleaned only in memory, not in the registry.
		/// </summary>
		private void EditExtensions()
		{
			SimpleTextForm		f = new SimpleTextForm();
			System.Text.StringBuilder		s = new System.Text.StringBuilder();
		
			foreach (string t in Extensions)
			{
				s.Append(t + ";");
			}
		
			f.Text						= "Extensions";
			f.GroupBox.Text				= "File Extensions to Detect";
			f.String.Text				= s.ToString();
		
			if (f.ShowDialog(this) == DialogResult.OK)
			{
				m_SettingsKey.SetValue(ExtensionsValueName, f.String.Text);
				LoadExtensions();
			}
		}


		/// <summary>
		/// Rebuilds m_Folders from the registry. Dirty indexes of the old objects are saved first,
		/// because the old objects are dropped here. Only each value's data, the path, is used; the
		/// value name is not. The tree is not rebuilt here, so callers follow with
		/// InitialiseFolderTree or SearchCancel.
		/// </summary>
		private void LoadFolders()
		{
			SaveAllFolders();
			string[] RootNames = m_FolderKey.GetValueNames();

			m_Folders = new FolderData[RootNames.Length];
			int	i = 0;

			foreach(string s in RootNames)
			{
				m_Folders[i] = new FolderData(m_FolderKey.GetValue(s).ToString(), Extensions, null);
				i++;
			}

			// Handlers are attached only after every root has been created.
			foreach (FolderData f in m_Folders)
			{
				AddHandlers(f);
			}
		}
		
		/// <summary>
		/// Subscribes FolderChanged to this folder and every subfolder, and FileChanged to every
		/// file beneath it. Files and folders that appear later are subscribed in FolderChanged as
		/// their add events arrive.
		/// </summary>
		private void AddHandlers(FolderData f)
		{
			f.DataChanged += new FolderData.FolderDataChangedEventHandler(FolderChanged);
			foreach (FolderData folder in f.SubFolders)
			{
				AddHandlers(folder);
			}
			foreach (FileData file in f.Files)
			{
				AddHandlers(file);
			}
		}
		private void AddHandlers(FileData f)
		{
			f.DataChanged += new FileData.FileDataChangedEventHandler(FileChanged);
		}

		/// <summary>
		/// Only roots whose IndexOrSubIndexDirty is true are written.
		/// </summary>
		private void SaveAllFolders()
		{
			foreach (FolderData f in m_Folders)
			{
				if (f.IndexOrSubIndexDirty)
				{
					f.IndexAndSubIndexSave();
				}
			}
		}

		/// <summary>
		/// Finds the first root whose FullPath equals RootPath and deletes the registry value named
		/// by that path string, the same name AddRootFolderToRegistry writes.
		/// </summary>
		private void DeleteRootFolderFromRegistry(string RootPath)
		{
			FolderData folder = null;
			
			foreach(FolderData e in m_Folders)
			{
				if ((folder == null) && (e.FullPath == RootPath))
				{
					folder = e;
				}
			}
			// If no root matches, folder is still null at this point.
			string id = folder.FullPath;
			id.Replace("\\", "_+_");
			m_FolderKey.DeleteValue(id);
		}

		/// <summary>
		/// Lets the user pick a file-system folder. On confirm, it writes a value whose name and
		/// data are both the chosen path and returns true so the caller reloads; it returns false
		/// on cancel. Picking a path that is already a root overwrites the same value, so no
		/// duplicate root appears.
		/// </summary>
		private bool AddRootFolderToRegistry()
		{
			ShellFolderBrowser	f = new ShellFolderBrowser();
			f.BrowseFlags				= BrowseFlags.ReturnOnlyFSDirs | BrowseFlags.NoNewFolderButton;
			f.Title						= "Add Root Folder";
			
			if (f.ShowDialog(this))
			{
				string id = f.FolderPath;
				id.Replace("\\", "_+_");
				m_FolderKey.SetValue(id, f.FolderPath);
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// File nodes fall back to their parent folder in GetMatchingFolderData, so a file takes
		/// the read-only state of the folder it sits in.
		/// </summary>
		private bool IsReadOnly(TreeNode n)
		{
			return(GetMatchingFolderData(n).IsReadOnly);
		}

		/// <summary>
		/// Depth-first check that returns true as soon as this node's folder, or any descendant's,
		/// is read-only. The replace menus use it to refuse edits on a tree that holds any
		/// read-only part.
		/// </summary>
		private bool IsReadOnlyInTree(TreeNode n)
		{
			if (IsReadOnly(n))
			{
				return true;
			}
			else
			{
				foreach (TreeNode tn in n.Nodes)
				{
					if (IsReadOnlyInTree(tn))
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Tag holds either a FolderData or a FileData. For a file node the cast throws, and the
		/// catch returns the folder of the parent node instead.
		/// </summary>
		private FolderData GetMatchingFolderData(TreeNode n)
		{
			try
			{
				return (FolderData) n.Tag;
			}
			catch
			{
				return (FolderData) n.Parent.Tag;
			}
		}

		/// <summary>
		/// Returns null when the Tag is a folder. It also returns null when n itself is null,
		/// because that exception is caught too, which is how callers handle "nothing selected".
		/// </summary>
		private FileData GetMatchingFileData(TreeNode n)
		{
			try
			{
				return (FileData) n.Tag;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Walks the tree one backslash-separated segment at a time, comparing each segment exactly
		/// with node Text. For "Photos\2003\a.jpg" it matches top node "Photos", then looks for
		/// "2003\a.jpg" among its children, then "a.jpg". It returns null when any segment has no
		/// matching node, for example after a search pruned it.
		/// </summary>
		private TreeNode GetMatchingTreeNode(string path, TreeNodeCollection StartNodes)
		{
			// The search prefix is removed only when the path starts with it.
			if (m_SearchRootPath.Length != 0 && path.IndexOf(m_SearchRootPath) == 0)
			{
				path = path.Substring(m_SearchRootPath.Length);
			}
			
			int ind = path.IndexOf(@"\");
			string val = "";
			string remain = "";

			if (ind != -1)
			{
				val = path.Substring(0, ind);
				remain = path.Substring(ind + 1);
			}
			else
			{
				val = path;
				remain = "";
			}

			foreach (TreeNode n in StartNodes)
			{
				if (n.Text == val)
				{	
					if (remain.Length == 0)
					{
						return n;
					}
					else
					{
						// Roots may share a name, so the rest is looked for under each of them
						TreeNode found = GetMatchingTreeNode(remain, n.Nodes);
						if (found != null)
						{
							return found;
						}
					}
				}
			}
			return null;
		}


		/// <summary>
		/// Rebuilds every node from m_Folders, which throws away search pruning and expansion
		/// state. BeginUpdate and EndUpdate stop the control repainting after each added root.
		/// </summary>
		private void InitialiseFolderTree()
		{
			FolderTree.BeginUpdate();
			FolderTree.Nodes.Clear();

			foreach(FolderData e in m_Folders)
			{
				FolderTree.Nodes.Add(TreeNodeFromFolder(e));
			}

			FolderTree.EndUpdate();
		}

		/// <summary>
		/// Builds the subtree recursively. FolderTree is Sorted, so insertion order does not decide
		/// display order. The icon is set while the new node is still collapsed, so folders start
		/// with closed-folder images.
		/// </summary>
		private TreeNode TreeNodeFromFolder(FolderData folder)
		{
			TreeNode	n	= new TreeNode(folder.Name);
		
			n.Tag									= folder;
			SetTreeNodeImage(n);

			foreach (FolderData f in folder.SubFolders)
			{
				n.Nodes.Add(TreeNodeFromFolder(f));
			}

			foreach (FileData file in folder.Files)
			{
				n.Nodes.Add(TreeNodeFromFile(file));
			}
			
			return n;
		}

		private TreeNode TreeNodeFromFile(FileData file)
		{
			TreeNode	n	= new TreeNode(file.Name);
			n.Tag									= file;
			SetTreeNodeImage(n);
			return n;
		}

		#region Folder Tree

		/// <summary>
		/// Selects the node under the pointer for any button, so right-click menu actions apply to
		/// the clicked node. A press on empty space clears the selection.
		/// </summary>
		private void FolderTree_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			FolderTree.SelectedNode		= FolderTree.GetNodeAt(e.X, e.Y);
		}

		/// <summary>
		/// Both data overloads find the node by RelativePath and do nothing if it is not currently
		/// in the tree.
		/// </summary>
		private void SetTreeNodeImage(FolderData folder)
		{
			TreeNode n = GetMatchingTreeNode(folder.RelativePath,FolderTree.Nodes);
			if (n != null)
			{
				SetTreeNodeImage(n);
			}
		}

		private void SetTreeNodeImage(FileData file)
		{
			TreeNode n = GetMatchingTreeNode(file.RelativePath,FolderTree.Nodes);
			if (n != null)
			{
				SetTreeNodeImage(n);
			}
		}

		/// <summary>
		/// Picks the icon from the data's state. Files are classified by existence and index flag;
		/// folders by existence, read-only, index flag and whether the node is expanded. Because
		/// the Is... tests read ImageIndex, this call is also what classifies the node for the
		/// menus.
		/// </summary>
		private void SetTreeNodeImage(TreeNode n)
		{
			FileData file = GetMatchingFileData(n);
			if (file != null)
			{
				if (file.Exists)
				{
					if (file.IsIndexed)
					{
						DoSetTreeNodeImage(n, TreeIconIndex.Image);
					}
					else
					{
						DoSetTreeNodeImage(n, TreeIconIndex.ImageNoIndex);
					}
				}
				else
				{
					DoSetTreeNodeImage(n, TreeIconIndex.ImageNoFile);
				}
				// File nodes are done here. Anything else is treated as a folder node.
				return;
			}

			FolderData folder = GetMatchingFolderData(n);
			if (folder.Exists)
			{
				if (!folder.IsReadOnly)
				{
					if (folder.IsIndexed)
					{
						if (n.IsExpanded)
						{
							DoSetTreeNodeImage(n, TreeIconIndex.FolderOpen);
						}
						else
						{
							DoSetTreeNodeImage(n, TreeIconIndex.Folder);
						}
					}
					else
					{
						if (n.IsExpanded)
						{
							DoSetTreeNodeImage(n, TreeIconIndex.FolderNoIndexOpen);
						}
						else
						{
							DoSetTreeNodeImage(n, TreeIconIndex.FolderNoIndex);
						}
					}
				}
				else
				{
					if (folder.IsIndexed)
					{
						if (n.IsExpanded)
						{
							DoSetTreeNodeImage(n, TreeIconIndex.FolderOpenRO);
						}
						else
						{
							DoSetTreeNodeImage(n, TreeIconIndex.FolderRO);
						}
					}
					else
					{
						if (n.IsExpanded)
						{
							DoSetTreeNodeImage(n, TreeIconIndex.FolderNoIndexOpenRO);
						}
						else
						{
							DoSetTreeNodeImage(n, TreeIconIndex.FolderNoIndexRO);
						}
					}
				}
			}
			else
			{
				DoSetTreeNodeImage(n, TreeIconIndex.FolderMissing);
			}
		}

		private void SetAllTreeNodeImages(TreeNode n)
		{
			SetTreeNodeImage(n);
			
			foreach (TreeNode tn in n.Nodes)
			{
				SetAllTreeNodeImages(tn);
			}
		}

		private void DoSetTreeNodeImage(TreeNode n, TreeIconIndex i)
		{
			// The same index is used when selected, so selecting a node does not change its icon.
			n.ImageIndex = (int) i;
			n.SelectedImageIndex = (int) i;
		}

		/// <summary>
		/// Bound to AfterExpand and AfterCollapse so folders switch between their open and closed
		/// images.
		/// </summary>
		private void UpdateTreeNodeImage(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			SetTreeNodeImage(e.Node);
		}

		private void FolderTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			UpdateDisplayedData();
		}

		private void FolderTree_DoubleClick(object sender, System.EventArgs e)
		{
			Open();
		}

		/// <summary>
		/// IsFolder also counts missing folders, while IsRealFolder counts only folders that exist.
		/// </summary>
		private bool IsFolder(TreeNode n)
		{
			return (IsRealFolder(n) || (n.ImageIndex == (int) TreeIconIndex.FolderMissing));
		}

		private bool IsRealFolder(TreeNode n)
		{
			return	(
				n.ImageIndex == (int) TreeIconIndex.Folder		||
				n.ImageIndex == (int) TreeIconIndex.FolderOpen	||
				n.ImageIndex == (int) TreeIconIndex.FolderNoIndex		||
				n.ImageIndex == (int) TreeIconIndex.FolderNoIndexOpen	||
				n.ImageIndex == (int) TreeIconIndex.FolderRO	||
				n.ImageIndex == (int) TreeIconIndex.FolderOpenRO	||
				n.ImageIndex == (int) TreeIconIndex.FolderNoIndexRO		||
				n.ImageIndex == (int) TreeIconIndex.FolderNoIndexOpenRO		
				);
		}

		/// <summary>
		/// Counts only writable indexed folders. FolderRO and FolderOpenRO are not included, so
		/// Save stays disabled on read-only folders.
		/// </summary>
		private bool IsIndexedFolder(TreeNode n)
		{
			return	(
				n.ImageIndex == (int) TreeIconIndex.Folder		||
				n.ImageIndex == (int) TreeIconIndex.FolderOpen	
				);
		}

		/// <summary>
		/// Counts existing files, whether indexed or not.
		/// </summary>
		private bool IsRealFile(TreeNode n)
		{
			return	(
				n.ImageIndex == (int) TreeIconIndex.Image		||
				n.ImageIndex == (int) TreeIconIndex.ImageNoIndex			
				);
		}

		/// <summary>
		/// Counts indexed files, including ImageNoFile entries whose file is absent.
		/// </summary>
		private bool IsIndexedFile(TreeNode n)
		{
			return	(
				n.ImageIndex == (int) TreeIconIndex.Image		||
				n.ImageIndex == (int) TreeIconIndex.ImageNoFile		
				);
		}

		/// <summary>
		/// Label editing is turned on only for this rename, and the context menu is detached so a
		/// right-click cannot open it mid-edit. FolderTree_AfterLabelEdit restores both once the
		/// edit ends.
		/// </summary>
		private void Rename(TreeNode n)
		{
			FolderTree.LabelEdit = true;
			FolderTree.ContextMenu = null;
			
			n.BeginEdit();
		}
		
		/// <summary>
		/// A null label means the edit ended without a new name. A non-empty label is applied
		/// through the FileData or FolderData Name, and errors are shown to the user. A failed or
		/// empty name cancels the change and reopens editing so the user can retry. A null label
		/// just leaves edit mode.
		/// </summary>
		private void FolderTree_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			bool	success = false;

			if (e.Label != null)
			{
				if (e.Label.Length > 0)
				{
					try
					{
						FolderData	f	= GetMatchingFolderData(e.Node);
						FileData	fi	= GetMatchingFileData(e.Node);

						if (fi != null)
						{
							// The preview is disposed and cleared before a file rename, so the
							// displayed image no longer holds the old file.
							if (MainPreviewImage.Image != null)
							{
								MainPreviewImage.Image.Dispose();
								MainPreviewImage.Image = null;
							}
							fi.Name		= e.Label;
						}
						else
						{
							f.Name = e.Label;
						}

						success			= true;
					}
					catch (Exception ex)
					{
						MessageBox.Show("Error: " + ex.Message, "Rename");
					}
				}
				else
				{
					MessageBox.Show("Error: Name must not be empty", "Rename");
				}
			}

			if (success)
			{
				e.Node.EndEdit(false);
				FolderTree.LabelEdit = false;
				FolderTree.ContextMenu = FolderTreeContextMenu;
			}
			else
			{
				// Cancelling restores the node's previous text before editing is restarted.
				e.CancelEdit = true;
				if (e.Label != null)
				{
					e.Node.BeginEdit();
				}
				else
				{
					FolderTree.LabelEdit	= false;
					FolderTree.ContextMenu	= FolderTreeContextMenu;
				}
			}
		}

		#endregion

		#region Context menu handlers

		/// <summary>
		/// Every item starts disabled and is enabled according to the node's icon type. Read-only
		/// nodes allow Open and Copy Location but not Rename, Index or Delete. Sequence Names needs
		/// a writable existing folder whose children are all folders (missing ones included) or
		/// existing files, so one missing-file entry disables it.
		/// </summary>
		private void FolderTreeContextMenu_Popup(object sender, System.EventArgs e)
		{
			TreeNode n = FolderTree.SelectedNode;
			TreeContext_CopyLocation.Enabled			= false;
			TreeContext_DeleteInfo.Enabled				= false;
			TreeContext_Open.Enabled					= false;
			TreeContext_Save.Enabled					= false;
			TreeContext_Index.Enabled					= false;
			TreeContext_Refresh.Enabled					= false;		
			TreeContext_CopyImage.Enabled				= false;		
			TreeContext_Rename.Enabled					= false;		
			TreeContext_SequenceNames.Enabled			= false;
			
			if (n != null)
			{
				if (IsRealFile(n) || IsRealFolder(n))
				{
					TreeContext_CopyLocation.Enabled			= true;
					TreeContext_Open.Enabled					= true;
					if (!IsReadOnly(n))
					{
						TreeContext_Rename.Enabled				= true;
					}
				}

				if (IsRealFolder(n) && !IsReadOnly(n))
				{
					TreeContext_SequenceNames.Enabled = true;
					foreach (TreeNode tn in n.Nodes)
					{
						if (!(IsFolder(tn) || IsRealFile(tn)))
						{
							TreeContext_SequenceNames.Enabled = false;
						}
					}
				}

				if (IsRealFile(n))
				{
					TreeContext_CopyImage.Enabled				= true;
				}
				
				if (IsRealFolder(n))
				{
					TreeContext_Refresh.Enabled					= true;
				}
				
				// Save needs a writable indexed folder whose own index is dirty.
				if (IsIndexedFolder(n) && GetMatchingFolderData(n).IndexDirty)
				{
					TreeContext_Save.Enabled					= true;
				}
				
				// Index and Delete Info are offered on any writable node, including missing files
				// and folders.
				if (!IsReadOnly(n))
				{
					TreeContext_Index.Enabled					= true;
					TreeContext_DeleteInfo.Enabled				= true;
				}
			}
		}

		private void TreeContext_CopyLocation_Click(object sender, System.EventArgs e)
		{
			CopyLocation();
		}

		private void TreeContext_CopyImage_Click(object sender, System.EventArgs e)
		{
			CopyImage();
		}

		private void TreeContext_DeleteInfo_Click(object sender, System.EventArgs e)
		{
			DeleteInfo();
		}

		private void TreeContext_Open_Click(object sender, System.EventArgs e)
		{
			Open();
		}

		private void TreeContext_Index_Click(object sender, System.EventArgs e)
		{
			Index(FolderTree.SelectedNode);
		}

		private void TreeContext_Rename_Click(object sender, System.EventArgs e)
		{
			Rename(FolderTree.SelectedNode);
		}

		private void TreeContext_SequenceNames_Click(object sender, System.EventArgs e)
		{
			Sequence(FolderTree.SelectedNode);
		}

		private void TreeContext_Refresh_Click(object sender, System.EventArgs e)
		{
			RefreshFolder(GetMatchingFolderData(FolderTree.SelectedNode));
		}

		private void TreeContext_Save_Click(object sender, System.EventArgs e)
		{
			// Writes only this folder's index, not those of its subfolders.
			GetMatchingFolderData(FolderTree.SelectedNode).IndexSave();
		}

		#endregion

		#region Menu Handlers

		/// <summary>
		/// Applies the same enabling rules as FolderTreeContextMenu_Popup to the top menu, so any
		/// change to one should be made to the other.
		/// </summary>
		private void TopMenu_FileFolder_Popup(object sender, System.EventArgs e)
		{
			TreeNode n = FolderTree.SelectedNode;
			TopMenu_FileFolder_CopyLocation.Enabled			= false;
			TopMenu_FileFolder_DeleteInfo.Enabled			= false;
			TopMenu_FileFolder_Open.Enabled					= false;
			TopMenu_FileFolder_Save.Enabled					= false;
			TopMenu_FileFolder_Index.Enabled				= false;
			TopMenu_FileFolder_Refresh.Enabled				= false;		
			TopMenu_FileFolder_CopyImage.Enabled			= false;		
			TopMenu_FileFolder_Rename.Enabled				= false;		
			TopMenu_FileFolder_SequenceNames.Enabled		= false;
			
			if (n != null)
			{
				if (IsRealFile(n) || IsRealFolder(n))
				{
					TopMenu_FileFolder_CopyLocation.Enabled		= true;
					TopMenu_FileFolder_Open.Enabled				= true;
					if (!IsReadOnly(n))
					{
						TopMenu_FileFolder_Rename.Enabled		= true;
					}
				}

				if (IsRealFolder(n) && !IsReadOnly(n))
				{
					TopMenu_FileFolder_SequenceNames.Enabled = true;
					foreach (TreeNode tn in n.Nodes)
					{
						if (!(IsFolder(tn) || IsRealFile(tn)))
						{
							TopMenu_FileFolder_SequenceNames.Enabled = false;
						}
					}
				}
				
				if (IsRealFile(n))
				{
					TopMenu_FileFolder_CopyImage.Enabled		= true;
				}
				
				if (IsRealFolder(n))
				{
					TopMenu_FileFolder_Refresh.Enabled			= true;
				}
				
				if (IsIndexedFolder(n) && GetMatchingFolderData(n).IndexDirty)
				{
					TopMenu_FileFolder_Save.Enabled				= true;
				}
				
				if (!IsReadOnly(n))
				{
					TopMenu_FileFolder_Index.Enabled			= true;
					TopMenu_FileFolder_DeleteInfo.Enabled		= true;
				}
			}
		}
		
		private void TopMenu_FileFolder_Open_Click(object sender, System.EventArgs e)
		{
			Open();
		}
		
		private void TopMenu_FileFolder_Refresh_Click(object sender, System.EventArgs e)
		{
			RefreshFolder(GetMatchingFolderData(FolderTree.SelectedNode));
		}

		private void TopMenu_FileFolder_Rename_Click(object sender, System.EventArgs e)
		{
			Rename(FolderTree.SelectedNode);
		}

		private void TopMenu_FileFolder_DeleteInfo_Click(object sender, System.EventArgs e)
		{
			DeleteInfo();
		}

		private void TopMenu_FileFolder_CopyLocation_Click(object sender, System.EventArgs e)
		{
			CopyLocation();
		}

		private void TopMenu_FileFolder_CopyImage_Click(object sender, System.EventArgs e)
		{
			CopyImage();
		}

		private void TopMenu_FileFolder_Index_Click(object sender, System.EventArgs e)
		{
			Index(FolderTree.SelectedNode);
		}

		private void TopMenu_FileFolder_SequenceNames_Click(object sender, System.EventArgs e)
		{
			Sequence(FolderTree.SelectedNode);
		}
		
		private void TopMenu_FileFolder_Save_Click(object sender, System.EventArgs e)
		{
			GetMatchingFolderData(FolderTree.SelectedNode).IndexSave();
		}

		/// <summary>
		/// During a search only Cancel is offered. Global Replace is disabled while searching or
		/// when any root contains a read-only folder. Local Replace needs an existing folder with
		/// no read-only folder anywhere beneath it.
		/// </summary>
		private void TopMenu_Search_Popup(object sender, System.EventArgs e)
		{
			TreeNode n = FolderTree.SelectedNode;
			
			if (m_Searching)
			{
				TopMenu_Search_All.Enabled				= false;
				TopMenu_Search_Current.Enabled			= false;
				TopMenu_Search_Missing.Enabled			= false;
				TopMenu_Search_Cancel.Enabled			= true;
			}
			else
			{
				TopMenu_Search_All.Enabled				= true;
				TopMenu_Search_Current.Enabled			= (n != null && IsRealFolder(n));
				TopMenu_Search_Missing.Enabled			= true;
				TopMenu_Search_Cancel.Enabled			= false;
			}

			TopMenu_Search_GlobalReplace.Enabled		= !m_Searching;
			foreach (TreeNode tn in FolderTree.Nodes)
			{
				if (IsReadOnlyInTree(tn))
				{
					TopMenu_Search_GlobalReplace.Enabled		= false;
				}
			}

			TopMenu_Search_LocalReplace.Enabled			= false;
			if (n != null && IsRealFolder(n))
			{
				TopMenu_Search_LocalReplace.Enabled		= !IsReadOnlyInTree(n);
			}
		}

		private void TopMenu_Search_All_Click(object sender, System.EventArgs e)
		{
			SearchUI(null);
		}

		/// <summary>
		/// Adding roots and Refresh All are blocked during a search because both walk or rebuild
		/// the tree. Remove Root also needs a top-level node to be selected.
		/// </summary>
		private void TopMenu_View_Popup(object sender, System.EventArgs e)
		{
			TopMenu_View_AddRoot.Enabled			= !m_Searching;
			TopMenu_View_RemoveRoot.Enabled			= false;
			TopMenu_View_RefreshAll.Enabled			= !m_Searching;
			TreeNode n = FolderTree.SelectedNode;

			if (n != null && n.Parent == null && !m_Searching)
			{
				TopMenu_View_RemoveRoot.Enabled		= true;
			}
		}
		
		private void TopMenu_View_RefreshAll_Click(object sender, System.EventArgs e)
		{
			RefreshFolder(null);
		}
		
		private void TopMenu_View_AddRoot_Click(object sender, System.EventArgs e)
		{
			if(AddRootFolderToRegistry())
			{
				LoadFolders();
				InitialiseFolderTree();
			}
		}

		/// <summary>
		/// The registry value and the node go first. The following LoadFolders still saves the
		/// removed root's dirty index, because m_Folders is replaced only after that save.
		/// </summary>
		private void TopMenu_View_RemoveRoot_Click(object sender, System.EventArgs e)
		{
			DeleteRootFolderFromRegistry(GetMatchingFolderData(FolderTree.SelectedNode).FullPath);
			FolderTree.Nodes.Remove(FolderTree.SelectedNode);
			LoadFolders();
			InitialiseFolderTree();

		}

		/// <summary>
		/// LoadFolders does not rebuild the tree, so SearchCancel is what rebuilds it from the new
		/// folder objects; it also clears any search in progress.
		/// </summary>
		private void TopMenu_View_FileTypes_Click(object sender, System.EventArgs e)
		{
			EditExtensions();
			LoadFolders();
			SearchCancel();
		}

		private void TopMenu_Search_Current_Click(object sender, System.EventArgs e)
		{
			SearchUI(FolderTree.SelectedNode);
		}

		private void TopMenu_Search_Missing_Click(object sender, System.EventArgs e)
		{
			SearchMissing();
		}

		private void TopMenu_Search_Cancel_Click(object sender, System.EventArgs e)
		{
			SearchCancel();
		}
		
		/// <summary>
		/// The dialog offers the people collected from every root. On OK, each root runs the
		/// replacement and is then saved whole, and the summed counts are reported.
		/// </summary>
		private void TopMenu_Search_GlobalReplace_Person_Click(object sender, System.EventArgs e)
		{
			ReplaceForm		f		= new ReplaceForm();
			int				count	= 0;
				
			f.ReplaceOptions		= FolderData.GetAllPeople(m_Folders);
			f.HeadingText			= "Replace Person";

			if (f.ShowDialog(this) == DialogResult.OK)
			{
				foreach (FolderData folder in m_Folders)
				{
					count += folder.ReplacePerson(f.ReplacementOriginal, f.ReplacementValue);
					folder.IndexAndSubIndexSave();
				}

				MessageBox.Show(count + " Instances Replaced", "PhotoIndex", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void TopMenu_Search_GlobalReplace_Place_Click(object sender, System.EventArgs e)
		{
			ReplaceForm		f		= new ReplaceForm();
			int				count	= 0;
				
			f.ReplaceOptions		= FolderData.GetAllPlaces(m_Folders);
			f.HeadingText			= "Replace Place";

			if (f.ShowDialog(this) == DialogResult.OK)
			{
				foreach (FolderData folder in m_Folders)
				{
					count += folder.ReplacePlace(f.ReplacementOriginal, f.ReplacementValue);
					folder.IndexAndSubIndexSave();
				}

				MessageBox.Show(count + " Instances Replaced", "PhotoIndex", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void TopMenu_Search_GlobalReplace_Category_Click(object sender, System.EventArgs e)
		{
			ReplaceForm		f		= new ReplaceForm();
			int				count	= 0;
				
			f.ReplaceOptions		= FolderData.GetAllCategories(m_Folders);
			f.HeadingText			= "Replace Category";

			if (f.ShowDialog(this) == DialogResult.OK)
			{
				foreach (FolderData folder in m_Folders)
				{
					count += folder.ReplaceCategory(f.ReplacementOriginal, f.ReplacementValue);
					folder.IndexAndSubIndexSave();
				}

				MessageBox.Show(count + " Instances Replaced", "PhotoIndex", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		
		/// <summary>
		/// Same as the global form but limited to the selected folder, or to the parent folder for
		/// a file node, using only that folder's people as options.
		/// </summary>
		private void TopMenu_Search_LocalReplace_Person_Click(object sender, System.EventArgs e)
		{
			ReplaceForm		f		= new ReplaceForm();
			int				count	= 0;
			FolderData		folder	= GetMatchingFolderData(FolderTree.SelectedNode);
				
			f.ReplaceOptions		= folder.GetAllPeople();
			f.HeadingText			= "Replace Person";

			if (f.ShowDialog(this) == DialogResult.OK)
			{
				count += folder.ReplacePerson(f.ReplacementOriginal, f.ReplacementValue);
				folder.IndexAndSubIndexSave();

				MessageBox.Show(count + " Instances Replaced", "PhotoIndex", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void TopMenu_Search_LocalReplace_Place_Click(object sender, System.EventArgs e)
		{
			ReplaceForm		f		= new ReplaceForm();
			int				count	= 0;
			FolderData		folder	= GetMatchingFolderData(FolderTree.SelectedNode);
				
			f.ReplaceOptions		= folder.GetAllPlaces();
			f.HeadingText			= "Replace Place";

			if (f.ShowDialog(this) == DialogResult.OK)
			{
				count += folder.ReplacePlace(f.ReplacementOriginal, f.ReplacementValue);
				folder.IndexAndSubIndexSave();

				MessageBox.Show(count + " Instances Replaced", "PhotoIndex", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		
		private void TopMenu_Search_LocalReplace_Category_Click(object sender, System.EventArgs e)
		{
			ReplaceForm		f		= new ReplaceForm();
			int				count	= 0;
			FolderData		folder	= GetMatchingFolderData(FolderTree.SelectedNode);
				
			f.ReplaceOptions		= folder.GetAllCategories();
			f.HeadingText			= "Replace Category";

			if (f.ShowDialog(this) == DialogResult.OK)
			{
				count += folder.ReplaceCategory(f.ReplacementOriginal, f.ReplacementValue);
				folder.IndexAndSubIndexSave();
				MessageBox.Show(count + " Instances Replaced", "PhotoIndex", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		#endregion
		

		#region File/Folder Actions
		
		/// <summary>
		/// Clears every field and sets m_CurrentFile to null first, so the TextChanged raised by
		/// clearing and refilling cannot write into any file. m_CurrentFile is set only at the end,
		/// so loading d.Comment does not write back into d. A missing file or a failed GetImage
		/// shows the no-preview image, and read-only folders get disabled fields.
		/// </summary>
		private void UpdateDisplayedData()
		{
			m_CurrentFile = null;
			TextComment.Text = "";
			ListPlaces.Items.Clear();
			ListPeople.Items.Clear();
			ListCategory.Items.Clear();
			// The old image is disposed before the next one is loaded.
			if (MainPreviewImage.Image != null)
			{
				MainPreviewImage.Image.Dispose();
				MainPreviewImage.Image = null;
			}
		
			FileData d = GetMatchingFileData(FolderTree.SelectedNode);
			
			if (d != null)
			{
				TextComment.Enabled = true;
				ListPlaces.Enabled = true;
				ListPeople.Enabled = true;
				ListCategory.Enabled = true;
				
				TextComment.Text = d.Comment;
				ListPlaces.Items.AddRange(d.Places);
				ListPeople.Items.AddRange(d.People);
				ListCategory.Items.AddRange(d.Categories);
				
				if (d.Exists)
				{
					try
					{
						MainPreviewImage.Image = d.GetImage();
					}
					catch
					{
						MainPreviewImage.Image = NoPreviewImage.Images[0];
					}
				}
				else
				{
					MainPreviewImage.Image = NoPreviewImage.Images[0];
				}

				// Refits the box to the new image's proportions.
				SizePictureBoxToGroupBox(MainPreviewImage, MainPreviewBox);

				if (IsReadOnly(FolderTree.SelectedNode))
				{
					TextComment.Enabled = false;
					ListPlaces.Enabled = false;
					ListPeople.Enabled = false;
					ListCategory.Enabled = false;
				}
			
				m_CurrentFile = d;
			}
			else
			{
				TextComment.Enabled = false;
				ListPlaces.Enabled = false;
				ListPeople.Enabled = false;
				ListCategory.Enabled = false;
			}
		}

		private void TextComment_Changed(object sender, System.EventArgs e)
		{
			if (m_CurrentFile != null)
			{
				m_CurrentFile.Comment = TextComment.Text;
			}
		}
		
		/// <summary>
		/// Only index changes are handled. A deleted index also refreshes the detail fields,
		/// because the shown data is gone; an added index only changes the icon.
		/// </summary>
		private void FileChanged(object sender, FileData.FileDataEventArgs e)
		{
			FileData	file	= (FileData) sender;

			switch (e.Change)
			{
				case FileData.FileDataEventArgs.ChangeTypes.IndexDeleted:
					SetTreeNodeImage(file);
					UpdateDisplayedData();
					break;
					
				case FileData.FileDataEventArgs.ChangeTypes.IndexAdded:
					SetTreeNodeImage(file);
					break;
			}
		}

		/// <summary>
		/// Mirrors each data change onto the tree through path lookups. Added files and folders are
		/// subscribed before their nodes are built. A root that is added or deleted keeps its node
		/// and only gets a new icon. Renames are found by their old path, because node Text still
		/// holds the old name, and then resorted.
		/// </summary>
		private void FolderChanged(object sender, FolderData.FolderDataEventArgs e)
		{
			FolderData folder = (FolderData) sender;
			switch (e.Change)
			{
				case FolderData.FolderDataEventArgs.ChangeTypes.FileDeleted:
					TreeNode nD = GetMatchingTreeNode(e.File.RelativePath, FolderTree.Nodes);
					// Assumes the deleted file's node exists and is not top-level.
					nD.Parent.Nodes.Remove(nD);
					UpdateDisplayedData();
					break;
				
				case FolderData.FolderDataEventArgs.ChangeTypes.FileAdded:
					TreeNode nFA = GetMatchingTreeNode(folder.RelativePath, FolderTree.Nodes);
					AddHandlers(e.File);
					nFA.Nodes.Add(TreeNodeFromFile(e.File));
					break;

				case FolderData.FolderDataEventArgs.ChangeTypes.IndexAdded:
				case FolderData.FolderDataEventArgs.ChangeTypes.IndexDeleted:
					SetTreeNodeImage(folder);
					break;
				
				case FolderData.FolderDataEventArgs.ChangeTypes.FolderAdded:
					TreeNode nFlA = GetMatchingTreeNode(folder.RelativePath, FolderTree.Nodes);
					// The root reporting itself as added means the root folder reappeared, so only
					// its icon changes.
					if (nFlA.Parent == null && folder == e.Folder)
					{
						SetTreeNodeImage(nFlA);
					}
					else
					{
						AddHandlers(e.Folder);
						nFlA.Nodes.Add(TreeNodeFromFolder(e.Folder));
					}
					break;

				case FolderData.FolderDataEventArgs.ChangeTypes.FolderDeleted:
					TreeNode nFlD = GetMatchingTreeNode(e.Folder.RelativePath, FolderTree.Nodes);
					if (nFlD.Parent == null)
					{
						SetTreeNodeImage(nFlD);
					}
					else
					{
						nFlD.Remove();
					}
					break;
					
				case FolderData.FolderDataEventArgs.ChangeTypes.FolderName:
					// Lookup uses e.OldPath because the node's Text is still the old name.
					TreeNode nFN = GetMatchingTreeNode(e.OldPath, FolderTree.Nodes);
					nFN.Text = folder.Name;
					SortNode(nFN);
					break;

				case FolderData.FolderDataEventArgs.ChangeTypes.FileName:
					TreeNode nFiN = GetMatchingTreeNode(e.OldPath, FolderTree.Nodes);
					nFiN.Text = e.File.Name;
					SortNode(nFiN);
					UpdateDisplayedData();
					break;
				
				case FolderData.FolderDataEventArgs.ChangeTypes.PeopleCache:
				case FolderData.FolderDataEventArgs.ChangeTypes.PlacesCache:
				case FolderData.FolderDataEventArgs.ChangeTypes.CategoriesCache:
					break;
			}
		}

		private void ListPeople_DoubleClick(object sender, System.EventArgs e)
		{
			OnEditPeople();
		}

		private void ListPlaces_DoubleClick(object sender, System.EventArgs e)
		{
			OnEditPlaces();
		}

		private void ListCategory_DoubleClick(object sender, System.EventArgs e)
		{
			OnEditCategories();
		}

		private void ListPeople_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				OnEditPeople();
			}
		}

		private void ListPlaces_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				OnEditPlaces();
			}
		}

		private void ListCategory_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				OnEditCategories();
			}
		}

		
		/// <summary>
		/// The lists are enabled only while a file is shown, and disabled controls raise no
		/// DoubleClick or KeyDown, which keeps m_CurrentFile non-null here. The file's values
		/// change only on OK, but the display is reloaded either way.
		/// </summary>
		private void OnEditPeople()
		{
			AssistedListInputDlg		dlg					= new AssistedListInputDlg();

			dlg.ALIControl.ArrayData						= m_CurrentFile.People;
			dlg.ALIControl.HeadingText						= "Select People";
			dlg.ALIControl.ArrayOptions						= FolderData.GetAllPeople(m_Folders);

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				m_CurrentFile.People = dlg.ALIControl.ArrayData;
			}

			UpdateDisplayedData();
		}

		private void OnEditPlaces()
		{
			AssistedListInputDlg		dlg					= new AssistedListInputDlg();

			dlg.ALIControl.ArrayData						= m_CurrentFile.Places;
			dlg.ALIControl.HeadingText						= "Select Places";
			dlg.ALIControl.ArrayOptions						= FolderData.GetAllPlaces(m_Folders);

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				m_CurrentFile.Places = dlg.ALIControl.ArrayData;
			}

			UpdateDisplayedData();
		}

		private void OnEditCategories()
		{
			AssistedListInputDlg		dlg					= new AssistedListInputDlg();

			dlg.ALIControl.ArrayData						= m_CurrentFile.Categories;
			dlg.ALIControl.HeadingText						= "Select Categories";
			dlg.ALIControl.ArrayOptions						= FolderData.GetAllCategories(m_Folders);

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				m_CurrentFile.Categories = dlg.ALIControl.ArrayData;
			}

			UpdateDisplayedData();
		}


		/// <summary>
		/// Opens the current file with its shell association when it exists. Otherwise it opens the
		/// selected node's folder, which for a missing-file node is the parent folder through the
		/// GetMatchingFolderData fallback.
		/// </summary>
		private void Open()
		{
			string path = null;
		
			if (m_CurrentFile != null && m_CurrentFile.Exists)
			{
				path = m_CurrentFile.FilePath;
			}
			else if (FolderTree.SelectedNode != null)
			{
				FolderData f = GetMatchingFolderData(FolderTree.SelectedNode);
				path = f.FullPath;
			}
			
			if (path != null)
			{
				try
				{
					System.Diagnostics.Process.Start(path);
				}
				catch
				{
					MessageBox.Show(this, "Could not open item", "PhotoIndex", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// The wizard gets the node's folder (the parent for file nodes) and the full root list.
		/// </summary>
		private void Index(TreeNode n)
		{
			WizardForm w = new WizardForm();

			w.m_Folder = GetMatchingFolderData(n);
			w.m_AllFolders = m_Folders;
			
			w.ShowDialog(this);
		}

		/// <summary>
		/// The suggested root name is the folder name plus a space, with every space turned into an
		/// underscore, so "Summer Trip" becomes "Summer_Trip_".
		/// </summary>
		private void Sequence(TreeNode n)
		{
			SimpleTextForm		f		= new SimpleTextForm();
			
			f.Text						= "Root Name";
			f.GroupBox.Text				= "Root Name for Sequence";
			f.String.Text				= GetMatchingFolderData(n).Name + " ";
			f.String.Text				= f.String.Text.Replace(' ', '_');
			
			if (f.ShowDialog(this) == DialogResult.OK)
			{
				GetMatchingFolderData(n).SequenceFiles(f.String.Text, false);
			}
		}

		/// <summary>
		/// Copies the file path for file nodes and the folder path otherwise. The true argument
		/// keeps the data on the clipboard after the program exits.
		/// </summary>
		private void CopyLocation()
		{
			FileData	file = GetMatchingFileData(FolderTree.SelectedNode);

			if (file != null)
			{
				Clipboard.SetDataObject(file.FilePath, true);
			}
			else
			{
				Clipboard.SetDataObject(GetMatchingFolderData(FolderTree.SelectedNode).FullPath, true);
			}
		}

		private void CopyImage()
		{
			FileData	file = GetMatchingFileData(FolderTree.SelectedNode);

			// Missing files are skipped silently.
			if (file != null && file.Exists)
			{
				try
				{
					// The clipboard gets a copy, so the loaded image and its file can be released
					Image i = file.GetImage();
					Clipboard.SetDataObject(new Bitmap(i), true);
					i.Dispose();
				}
				catch
				{
					MessageBox.Show(this, "Could not copy image", "PhotoIndex", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// A single file's index is deleted without confirmation. For a folder, the user must
		/// confirm first.
		/// </summary>
		private void DeleteInfo()
		{
			FileData	file = GetMatchingFileData(FolderTree.SelectedNode);

			if (file != null)
			{
				file.DeleteIndex();
			}
			else
			{
				if (MessageBox.Show(this, "Are you sure you wish to delete all information on files in this folder?", "PhtotIndex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					GetMatchingFolderData(FolderTree.SelectedNode).DeleteIndex();
				}
			}
		}

		// sorts a single node by removing and readding to the tree at same level. Needed after renames etc.
		private void SortNode(TreeNode n)
		{
			FolderTree.BeginUpdate();
			// Removing the node can change the selection, so the selection is saved here and
			// restored after re-adding.
			TreeNode selected = FolderTree.SelectedNode;
			TreeNode parent	= n.Parent;
			if (parent != null)
			{
				parent.Nodes.Remove(n);
				parent.Nodes.Add(n);
			}
			else
			{
				FolderTree.Nodes.Remove(n);
				FolderTree.Nodes.Add(n);
			}
			FolderTree.SelectedNode = selected;
			FolderTree.EndUpdate();
		}

		/// <summary>
		/// A null folder refreshes every root. After each refresh, icons for the whole subtree are
		/// recomputed from the data. This assumes the folder's node is in the tree, which the
		/// disabled Refresh All during a search helps keep true.
		/// </summary>
		private void RefreshFolder(FolderData f)
		{
			if (f != null)
			{
				f.Refresh(Extensions);
				SetAllTreeNodeImages(GetMatchingTreeNode(f.RelativePath,FolderTree.Nodes));
			}
			else
			{
				foreach (FolderData folder in m_Folders)
				{
					folder.Refresh(Extensions);
					SetAllTreeNodeImages(GetMatchingTreeNode(folder.RelativePath,FolderTree.Nodes));
				}
			}
		}

		/// <summary>
		/// The dialog fills a Description. Cancelling it changes nothing. On OK, the tree is pruned
		/// in place. For Search Current, the tree is cleared and only the chosen node is kept, as a
		/// top-level node, with m_SearchRootPath set so path lookups still resolve. Each remaining
		/// top node is then pruned and expanded.
		/// </summary>
		private void SearchUI(TreeNode SearchRoot)
		{
			FileData.Description	d	= new FileData.Description();
			SearchForm			f	= new SearchForm();
			
			f.Description				= d;
			f.People					= FolderData.GetAllPeople(m_Folders);
			f.Places					= FolderData.GetAllPlaces(m_Folders);
			f.Categories				= FolderData.GetAllCategories(m_Folders);
			
			if (f.ShowDialog(this) == DialogResult.OK)
			{
				d = f.Description;

				m_Searching = true;

				if (SearchRoot != null)
				{
					// For FullPath "Photos\2003" and Text "2003", this keeps the first 11 - 4 = 7
					// characters, "Photos\".
					m_SearchRootPath = SearchRoot.FullPath.Substring(0, SearchRoot.FullPath.Length - SearchRoot.Text.Length);
					FolderTree.Nodes.Clear();
					FolderTree.Nodes.Add(SearchRoot);
				}

				foreach (TreeNode n in FolderTree.Nodes)
				{
					SearchTreeNodes(n, d);
					n.Expand();
				}

				this.Text = "PhotoIndex - Search Result";
			}
		}

		/// <summary>
		/// Uses no dialog. It keeps only files that are unindexed or missing, plus the folders that
		/// still contain any of them.
		/// </summary>
		private void SearchMissing()
		{
			m_Searching	= true;

			foreach (TreeNode n in FolderTree.Nodes)
			{
				SearchTreeNodesMissing(n);
			}
			
			this.Text = "PhotoIndex - Search Result";
		}

		private void SearchCancel()
		{
			InitialiseFolderTree();
			m_Searching				= false;
			m_SearchRootPath		= "";
			this.Text = "PhotoIndex";
		}

		/// <summary>
		/// Files that do not match are removed, folders are searched recursively, and folders left
		/// empty are removed too. Removals are collected and applied after the loop, because
		/// changing n.Nodes while enumerating it would break the foreach.
		/// </summary>
		private void SearchTreeNodes(TreeNode n, FileData.Description d)
		{
			ArrayList remove = new ArrayList();

			foreach (TreeNode tn in n.Nodes)
			{
				FileData		file	= GetMatchingFileData(tn);

				if (file != null && ! file.Matches(d))
				{
					remove.Add(tn);
				}
				else if (IsFolder(tn))
				{
					SearchTreeNodes(tn, d);
					if (tn.Nodes.Count == 0)
					{
						remove.Add(tn);
					}
				}
			}

			foreach (object tn in remove)
			{
				n.Nodes.Remove((TreeNode) tn);
			}
		}

		private void SearchTreeNodesMissing(TreeNode n)
		{
			ArrayList remove = new ArrayList();

			foreach (TreeNode tn in n.Nodes)
			{
				FileData file = GetMatchingFileData(tn);

				if (file != null && file.IsIndexed && file.Exists)
				{
					remove.Add(tn);
				}
				else if (IsFolder(tn))
				{
					SearchTreeNodesMissing(tn);
					if (tn.Nodes.Count == 0)
					{
						remove.Add(tn);
					}
				}
			}

			foreach (object tn in remove)
			{
				n.Nodes.Remove((TreeNode) tn);
			}
		}

		#endregion

		private void TopMenu_Help_About_Click(object sender, System.EventArgs e)
		{
			AboutForm f = new AboutForm();
			f.ShowDialog(this);
		}
	}
}
