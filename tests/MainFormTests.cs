/*
 * The window and dialog jobs, driven through the real MainForm as a user runs them: menu items are
 * clicked, and each modal dialog is answered from a timer that finds it in Application.OpenForms.
 * The registry lives under the tests' own HOME (see PhotoIndex.Tests.runsettings).
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PhotoIndex.Tests
{
	/// <summary>
	/// The assembly attribute turns off parallel runs, since the tests share one registry key and
	/// the process-wide list of open forms. Each test gets its own TestFolder, and Dispose stops
	/// the last timer, disposes the form and then the folder.
	/// </summary>
	public class MainFormTests : IDisposable
	{
		/// <summary>
		/// Positions of the top menus in Form.Menu, in the order the start test checks their texts.
		/// </summary>
		private const int FileFolder = 0, View = 1, Search = 2, Help = 3;
		private readonly TestFolder t = new TestFolder("a.jpg", "b.jpg", "clip.mov", "Sub/c.jpg");
		private MainForm Form;
		/// <summary>
		/// Set by a timer callback when answering a dialog throws. Run rethrows it after the action
		/// returns, so a failure inside a modal loop fails the test instead of being swallowed.
		/// </summary>
		private Exception DialogError;
		/// <summary>
		/// The most recent dialog timer, kept only so Dispose can stop it.
		/// </summary>
		private Timer Pending;

		public MainFormTests()
		{
			// The home check comes before the delete, so the subkey tree removal can only touch
			// the tests' own registry. Each test then starts with no saved roots and no file
			// types. The false argument lets the delete pass when the key is absent.
			Assert.Equal("/tmp/PhotoIndex.Tests.Home", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\PhotoIndex", false);
		}

		public void Dispose()
		{
			if (Pending != null)
				Pending.Dispose();
			if (Form != null)
				Form.Dispose();
			t.Dispose();
		}

		#region Driving the window

		/// <summary>
		/// Every root is written under Root Folders, with its path as both value name and data,
		/// before MainForm is created. With no argument, only the test folder is used.
		/// </summary>
		private void Start(params string[] Roots)
		{
			RegistryKey Key = Registry.CurrentUser.CreateSubKey(@"Software\PhotoIndex\Root Folders");
			foreach (string Root in Roots.Length == 0 ? new string[] { t.Root } : Roots)
				Key.SetValue(Root, Root);
			Form = new MainForm();
			Form.Show();
			Application.DoEvents();
		}

		/// <summary>
		/// Closing the old form first lets whatever it does on close happen; the save test relies
		/// on this. The registry is kept, so the new form starts from what the old one stored.
		/// </summary>
		private void Restart()
		{
			Form.Close();
			Form.Dispose();
			Form = new MainForm();
			Form.Show();
			Application.DoEvents();
		}

		/// <summary>
		/// Searches all descendants and requires exactly one control of that name.
		/// </summary>
		private T Find<T>(Control Parent, string Name) where T : Control
		{
			return (T)Parent.Controls.Find(Name, true).Single();
		}

		private TreeView Tree
		{
			get { return Find<TreeView>(Form, "FolderTree"); }
		}

		// A node by its path from the root, e.g. "Root\Sub\c.jpg"
		private TreeNode Node(string Path)
		{
			// Walks the path one part at a time from the top nodes. It returns null at the first
			// part with no child of that text, and throws if two siblings share a text.
			TreeNodeCollection Nodes = Tree.Nodes;
			TreeNode n = null;
			foreach (string Part in Path.Split('\\'))
			{
				n = Nodes.Cast<TreeNode>().SingleOrDefault(x => x.Text == Part);
				if (n == null)
					return null;
				Nodes = n.Nodes;
			}
			return n;
		}

		/// <summary>
		/// With a path that matches no node, this sets SelectedNode to null.
		/// </summary>
		private void Select(string Path)
		{
			Tree.SelectedNode = Node(Path);
			Application.DoEvents();
		}

		/// <summary>
		/// DoEvents after the action lets the form finish handling what the action started before
		/// the dialog error is checked.
		/// </summary>
		private void Run(Action Action)
		{
			Action();
			Application.DoEvents();
			if (DialogError != null)
				throw new Exception("In a dialog", DialogError);
		}

		// Opens the menu as the user does, so its Popup handler sets which items are enabled
		private void Click(params int[] Items)
		{
			// The first index picks a top menu. Each further index raises Popup on the current
			// item, then steps into its child. For example, Click(Search, 5, 0) pops up Search,
			// takes item 5, pops that up and takes its item 0.
			MenuItem Item = Form.Menu.MenuItems[Items[0]];
			foreach (int i in Items.Skip(1))
			{
				Raise(Item, "OnPopup", EventArgs.Empty);
				Item = Item.MenuItems[i];
			}
			// A disabled item would ignore PerformClick, so it is caught here rather than as a
			// missing effect later.
			Assert.True(Item.Enabled, Item.Text + " is disabled");
			Run(() => Item.PerformClick());
		}

		/// <summary>
		/// The node is selected first, so the context menu's Popup handler sees the right item when
		/// it sets which entries are enabled.
		/// </summary>
		private void ContextClick(string Path, int Item)
		{
			Select(Path);
			Raise(Tree.ContextMenu, "OnPopup", EventArgs.Empty);
			Assert.True(Tree.ContextMenu.MenuItems[Item].Enabled, Tree.ContextMenu.MenuItems[Item].Text + " is disabled");
			Run(() => Tree.ContextMenu.MenuItems[Item].PerformClick());
		}

		// Raises an event as its On... method does for a user's input
		private void Raise(object c, string Method, EventArgs e)
		{
			// Finds the non-public instance method with that name whose single parameter is the
			// argument's runtime type. It calls the method inside Run, so a modal dialog opened by
			// it is answered by a timer already set up.
			Run(() => c.GetType().GetMethod(Method, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { e.GetType() }, null).Invoke(c, new object[] { e }));
		}

		private FileData FileAt(string Path)
		{
			// Photo nodes carry their FileData in Tag, so the test reads the same object the form
			// edits.
			return (FileData)Node(Path).Tag;
		}

		private void Type(string Text)
		{
			// Sets the text directly; the checks after it expect the form to store the comment
			// from that change alone.
			Find<TextBox>(Form, "TextComment").Text = Text;
		}

		// Picks or types a value in an AssistedListInput and adds it
		private void AddTo(Control List, string Value)
		{
			// As AssistedListInput shows, Add ignores an empty or already listed value and raises
			// DataChanged otherwise.
			Find<ComboBox>(List, "InputCombo").Text = Value;
			Find<Button>(List, "Add_Button").PerformClick();
		}

		// Answers a message box with OK and keeps its text
		private void OnMessage(Action<string> Shown)
		{
			// Setting DialogResult closes the modal box, so the call that showed it returns.
			OnDialog(d =>
			{
				Shown(MessageText(d));
				d.DialogResult = DialogResult.OK;
			});
		}

		// Answers the next modal dialog from a timer, inside the dialog's own message loop
		private void OnDialog(Action<Form> Answer)
		{
			// It must be armed before the click that opens the dialog, since ShowDialog blocks and
			// only the dialog's own message loop delivers the ticks. Every 50 ms it looks for a
			// visible form other than the main one. Once found, the timer stops, so it answers
			// once. If the answer throws, the error is kept and the dialog is closed so the
			// blocked call returns.
			Timer Tick = Pending = new Timer();
			Tick.Interval = 50;
			Tick.Tick += delegate
			{
				// The last visible form is the newest one, so a message box opened from inside
				// another dialog is picked over that dialog.
				Form d = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != Form && f.Visible);
				if (d == null)
					return;
				Tick.Stop();
				try
				{
					Answer(d);
				}
				catch (Exception e)
				{
					DialogError = e;
					d.Close();
				}
			};
			Tick.Start();
		}

		/// <summary>
		/// Requires exactly one button of that name anywhere in the dialog.
		/// </summary>
		private static void Press(Form d, string Button)
		{
			d.Controls.Find(Button, true).Cast<Button>().Single().PerformClick();
		}

		// The text of a message box shown by MessageBox.Show
		private static string MessageText(Form d)
		{
			// The text is read by reflection from the non-public instance field msgbox_text of the
			// shown form.
			return (string)d.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d);
		}

		#endregion

		/// <summary>
		/// b.jpg has info but is removed from disk, and Locked has a read-only index file. The
		/// expected image indexes give each node state its own value. 9 and 10 are also what later
		/// tests expect after typing a comment and after deleting info.
		/// </summary>
		[Fact]
		public void StartShowsTheRootsWithTheIconOfEachState()
		{
			FolderData Folder = t.Load();
			TestFolder.FileOf(Folder, "a.jpg").Comment = "indexed";
			TestFolder.FileOf(Folder, "b.jpg").Comment = "gone";
			Folder.IndexSave();
			File.Delete(t.PathOf("b.jpg"));
			t.Add("Locked/d.jpg");
			File.WriteAllText(t.PathOf("Locked/PhotoIndex.xml"), "<PhotoIndex />");
			File.SetAttributes(t.PathOf("Locked/PhotoIndex.xml"), FileAttributes.ReadOnly);
			Start();

			Assert.Equal("PhotoIndex", Form.Text);
			Assert.Equal(new string[] { "&File/Folder", "&View", "&Search", "&Help" }, Form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
			Assert.Equal(new string[] { "a.jpg", "b.jpg", "clip.mov", "Locked", "Sub" }, Node("Root").Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(n => n));
			Assert.Equal("c.jpg", Node(@"Root\Sub\c.jpg").Text);
			Assert.Equal(9, Node(@"Root\a.jpg").ImageIndex);
			Assert.Equal(11, Node(@"Root\b.jpg").ImageIndex);
			Assert.Equal(10, Node(@"Root\clip.mov").ImageIndex);
			Assert.Equal(0, Node("Root").ImageIndex);
			Assert.Equal(2, Node(@"Root\Sub").ImageIndex);
			Assert.Equal(4, Node(@"Root\Locked").ImageIndex);
		}

		/// <summary>
		/// View item 2 adds a root through a folder browser, and View item 3 removes the selected
		/// root. Restart shows the registry kept the added root until it was removed.
		/// </summary>
		[Fact]
		public void AddRootFolderKeepsItAndRemoveRootFolderDropsIt()
		{
			FolderData Folder = t.Load();
			TestFolder.FileOf(Folder, "a.jpg").People = new string[] { "Ann" };
			Folder.IndexSave();
			Start();
			using (TestFolder Other = new TestFolder("x.jpg", "y.jpg"))
			{
				Folder = Other.Load();
				TestFolder.FileOf(Folder, "x.jpg").People = new string[] { "Xena" };
				Folder.IndexSave();
				OnDialog(d =>
				{
					// Down from My Computer, through the disk that holds the temporary folder
					TreeView Browser = d.Controls.OfType<TreeView>().Single();
					// In the browser, the timer goes below the first top node to My Computer, then
					// into the disk that has a tmp child.
					TreeNode n = Browser.Nodes[0].Nodes.Cast<TreeNode>().Single(x => x.Text == "My Computer");
					n.Expand();
					n = n.Nodes.Cast<TreeNode>().First(x => { x.Expand(); return x.Nodes.Cast<TreeNode>().Any(y => y.Text == "tmp"); });
					// Other.Root is split on '/'; Skip(1) drops the empty part before the leading
					// slash, so the walk starts at tmp.
					foreach (string Part in Other.Root.Split('/').Skip(1))
					{
						n.Expand();
						n = n.Nodes.Cast<TreeNode>().Single(x => x.Text == Part);
					}
					Browser.SelectedNode = n;
					d.Controls.OfType<Button>().Single(c => c.Text == "OK").PerformClick();
				});
				Click(View, 2);
				Assert.Equal(2, Tree.Nodes.Count);
				Restart();
				Assert.Equal(2, Tree.Nodes.Count);
				Assert.Equal(Other.Root, Registry.CurrentUser.OpenSubKey(@"Software\PhotoIndex\Root Folders").GetValue(Other.Root));

				// Both roots are named Root: a photo gone from the second one leaves its tree
				FolderData Second = (FolderData)Tree.Nodes[1].Tag;
				// x.jpg is indexed, so this is y.jpg. Being unindexed, it leaves the tree on
				// refresh once its file is gone, unlike an indexed missing photo.
				FileData Gone = Second.Files.First(f => !f.IsIndexed);
				File.Delete(Gone.FilePath);
				Tree.SelectedNode = Tree.Nodes[1];
				// In these tests item 1 makes the tree follow the disk, as the search-current test
				// shows with a newly added file.
				Click(FileFolder, 1);
				Assert.DoesNotContain(Gone.Name, Tree.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text));

				// and the second one goes, from the registry and from the jobs
				FolderData Kept = (FolderData)Tree.Nodes[0].Tag;
				Tree.SelectedNode = Tree.Nodes[1];
				Click(View, 3);
				Assert.Equal(1, Tree.Nodes.Count);
				object[] Offered = null;
				OnDialog(d =>
				{
					Offered = Find<ComboBox>(d, "ReplaceSelect").Items.Cast<object>().ToArray();
					Press(d, "Cancel_Button");
				});
				Click(Search, 5, 0);
				// After the second root is removed, the Replace dialog offers only the kept root's
				// people, so Xena is gone.
				Assert.Equal(Kept.GetAllPeople(), Offered.Cast<string>());
				Restart();
				Assert.Equal(new string[] { Kept.FullPath }, Tree.Nodes.Cast<TreeNode>().Select(n => ((FolderData)n.Tag).FullPath));
			}
		}

		/// <summary>
		/// The texts of all the dialog's controls are joined, so the check does not depend on which
		/// label holds the name or the version.
		/// </summary>
		[Fact]
		public void AboutShowsTheProgramsNameAndCloses()
		{
			Start();
			string Shown = null;
			OnDialog(d =>
			{
				Shown = string.Join(" ", d.Controls.Cast<Control>().Select(c => c.Text));
				Press(d, "OK_Button");
			});
			Click(Help, 0);
			Assert.Contains("PhotoIndex", Shown);
			Assert.Contains("Version 1.0.0", Shown);
		}

		/// <summary>
		/// A search on Sub is started first. The title turning back to PhotoIndex after View item 5
		/// shows that changing the file types ended it. The dialog first offers the default pattern
		/// list; the new pattern is stored as FileExtensions, and only e.png and the folder Sub
		/// remain under Root.
		/// </summary>
		[Fact]
		public void FileTypesAreKeptAndDecideTheFilesShown()
		{
			t.Add("e.png");
			Start();
			Select(@"Root\Sub");
			SearchFor(null, Search, 1);
			string Offered = null;
			OnDialog(d =>
			{
				Offered = Find<TextBox>(d, "String").Text;
				Find<TextBox>(d, "String").Text = "*.png";
				Press(d, "OK_Button");
			});
			Click(View, 5);

			Assert.Equal("*.jpg;*.mov;*.bmp;*.tif;*.gif;", Offered);
			Assert.Equal("*.png", Registry.CurrentUser.OpenSubKey(@"Software\PhotoIndex").GetValue("FileExtensions"));
			Assert.Equal(new string[] { "e.png", "Sub" }, Node("Root").Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(n => n));
			// The whole tree is back, so the search is over
			Assert.Equal("PhotoIndex", Form.Text);
			Select(@"Root\e.png");
			Type("typed");
			// A file shown under the new pattern is indexed by typing, like any photo.
			Assert.Equal(9, Node(@"Root\e.png").ImageIndex);
		}

		// The 3:1 photo is as large as the box allows, and keeps its shape
		private static void AssertFits(PictureBox Preview, GroupBox Box)
		{
			// The room for the preview is the box less 20 wide and 30 high. One side must fill its
			// room, and the height must be a third of the width within 1 pixel: for example, 300
			// wide needs 100±1 high.
			Assert.True(Preview.Width == Box.Width - 20 || Preview.Height == Box.Height - 30);
			Assert.InRange(Preview.Width, 1, Box.Width - 20);
			Assert.InRange(Preview.Height, 1, Box.Height - 30);
			Assert.Equal(Preview.Width / 3, Preview.Height, 1.0);
		}

		/// <summary>
		/// big.jpg is 1200×400, so its shape is 3:1. Preview.Image keeps the full size while the
		/// box scales it. The fit is checked again after the form is widened by 200.
		/// </summary>
		[Fact]
		public void SelectingAPhotoShowsItFittedAndItsInfo()
		{
			using (Bitmap Big = new Bitmap(1200, 400))
				Big.Save(t.PathOf("big.jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
			t.Add("Locked/d.jpg");
			FolderData Folder = t.Load();
			TestFolder.FileOf(Folder, "big.jpg").Comment = "wide";
			TestFolder.FileOf(Folder, "big.jpg").Places = new string[] { "Rome" };
			TestFolder.FileOf(Folder, "b.jpg").Comment = "gone";
			Folder.IndexAndSubIndexSave();
			File.Delete(t.PathOf("b.jpg"));
			File.WriteAllText(t.PathOf("Locked/PhotoIndex.xml"), "<PhotoIndex />");
			File.SetAttributes(t.PathOf("Locked/PhotoIndex.xml"), FileAttributes.ReadOnly);
			Start();
			PictureBox Preview = Find<PictureBox>(Form, "MainPreviewImage");
			GroupBox Box = Find<GroupBox>(Form, "MainPreviewBox");

			Select(@"Root\big.jpg");
			Assert.Equal(new Size(1200, 400), Preview.Image.Size);
			Assert.Equal("wide", Find<TextBox>(Form, "TextComment").Text);
			Assert.Equal(new object[] { "Rome" }, Find<ListBox>(Form, "ListPlaces").Items.Cast<object>());
			AssertFits(Preview, Box);
			Form.Width += 200;
			Application.DoEvents();
			AssertFits(Preview, Box);

			// The movie and the missing b.jpg both show an 80×32 image instead of a photo. b.jpg
			// stays editable, but a photo in the read-only Locked folder disables the comment box
			// and the people list.
			Select(@"Root\clip.mov");
			Assert.Equal(new Size(80, 32), Preview.Image.Size);
			Select(@"Root\b.jpg");
			Assert.Equal(new Size(80, 32), Preview.Image.Size);
			Assert.True(Find<TextBox>(Form, "TextComment").Enabled);
			Select(@"Root\Locked\d.jpg");
			Assert.False(Find<TextBox>(Form, "TextComment").Enabled);
			Assert.False(Find<ListBox>(Form, "ListPeople").Enabled);
		}

		/// <summary>
		/// b.jpg gets Bob beforehand, so the people dialog for a.jpg offers Bob as a known value.
		/// </summary>
		[Fact]
		public void TypingACommentAndEditingAListStoreThemOnThePhoto()
		{
			FolderData Folder = t.Load();
			TestFolder.FileOf(Folder, "b.jpg").People = new string[] { "Bob" };
			Folder.IndexSave();
			Start();
			Select(@"Root\a.jpg");
			Type("typed");
			Assert.Equal("typed", FileAt(@"Root\a.jpg").Comment);
			Assert.Equal(9, Node(@"Root\a.jpg").ImageIndex);

			string[] Offered = null;
			OnDialog(d =>
			{
				Offered = Find<ALI.AssistedListInput>(d, "ALIControl").ArrayOptions;
				AddTo(d, "Bob");
				AddTo(d, "Ann");
				Press(d, "OK_Button");
			});
			// Double-clicking ListPeople opens the list dialog, while Enter does so for ListPlaces
			// and ListCategory below.
			Raise(Find<ListBox>(Form, "ListPeople"), "OnDoubleClick", EventArgs.Empty);
			Assert.Equal(new string[] { "Bob" }, Offered);
			// The photo keeps the values in the order they were added, while the main list shows
			// them as Ann, Bob.
			Assert.Equal(new string[] { "Bob", "Ann" }, FileAt(@"Root\a.jpg").People);
			Assert.Equal(new object[] { "Ann", "Bob" }, Find<ListBox>(Form, "ListPeople").Items.Cast<object>());

			string[] Shown = null;
			OnDialog(d =>
			{
				Shown = Find<ALI.AssistedListInput>(d, "ALIControl").ArrayData;
				AddTo(d, "Rome");
				Press(d, "Cancel_Button");
			});
			// The places dialog is answered with Cancel, so the value added in it must not reach
			// the photo.
			Raise(Find<ListBox>(Form, "ListPlaces"), "OnKeyDown", new KeyEventArgs(Keys.Enter));
			Assert.NotNull(Shown);
			Assert.Empty(FileAt(@"Root\a.jpg").Places);

			OnDialog(d =>
			{
				AddTo(d, "Trip");
				Press(d, "OK_Button");
			});
			Raise(Find<ListBox>(Form, "ListCategory"), "OnKeyDown", new KeyEventArgs(Keys.Enter));
			Assert.Equal(new string[] { "Trip" }, FileAt(@"Root\a.jpg").Categories);
		}

		/// <summary>
		/// File/Folder item 4 on Root and context item 4 on Sub each write their folder's index.
		/// b.jpg's comment is never saved by a menu, so it must be written when Restart closes the
		/// form.
		/// </summary>
		[Fact]
		public void SaveDataAndClosingWriteTheIndexThatTheNextStartShows()
		{
			Start();
			Select(@"Root\a.jpg");
			Type("one");
			Select("Root");
			Click(FileFolder, 4);
			Assert.True(File.Exists(t.PathOf("PhotoIndex.xml")));
			Select(@"Root\Sub\c.jpg");
			Type("two");
			ContextClick(@"Root\Sub", 4);
			Assert.True(File.Exists(t.PathOf("Sub/PhotoIndex.xml")));
			Select(@"Root\b.jpg");
			Type("three");

			Restart();
			Select(@"Root\b.jpg");
			Assert.Equal("three", Find<TextBox>(Form, "TextComment").Text);
			Assert.Equal(9, Node(@"Root\b.jpg").ImageIndex);
			Assert.Equal("two", FileAt(@"Root\Sub\c.jpg").Comment);
		}

		// Edits the selected node's label as the user does after Rename
		private void EditLabel(string Path, string Label)
		{
			// The visible TextBox inside the tree is its label editor. EndEdit(false) commits the
			// edit, so the form's end-of-edit handling runs.
			Run(() =>
			{
				Tree.Controls.OfType<TextBox>().Single(c => c.Visible).Text = Label;
				Node(Path).EndEdit(false);
			});
		}

		/// <summary>
		/// Item 2 starts editing the label, and committing it renames the file or folder on disk.
		/// The node is replaced under the new name, and a folder's children follow it.
		/// </summary>
		[Fact]
		public void RenameChangesTheNameOnDiskAndInTheTree()
		{
			Start();
			Select(@"Root\a.jpg");
			Type("beach");
			Click(FileFolder, 2);
			EditLabel(@"Root\a.jpg", "beach.jpg");
			Assert.True(File.Exists(t.PathOf("beach.jpg")));
			Assert.Equal("beach", FileAt(@"Root\beach.jpg").Comment);
			Assert.Null(Node(@"Root\a.jpg"));

			ContextClick(@"Root\Sub", 2);
			EditLabel(@"Root\Sub", "Moved");
			Assert.True(Directory.Exists(t.PathOf("Moved")));
			Assert.NotNull(Node(@"Root\Moved\c.jpg"));

			string Shown = null;
			OnMessage(m => Shown = m);
			Select(@"Root\b.jpg");
			Click(FileFolder, 2);
			EditLabel(@"Root\b.jpg", "");
			Assert.Equal("Error: Name must not be empty", Shown);
			// After the empty-name error the edit is still open, so it is cancelled here, and
			// b.jpg keeps its name.
			Node(@"Root\b.jpg").EndEdit(true);
			Assert.True(File.Exists(t.PathOf("b.jpg")));
		}

		/// <summary>
		/// On a photo, item 3 unindexes at once, and its icon turns to 10. On a folder it first
		/// asks; Yes removes the index file and unindexes b.jpg too.
		/// </summary>
		[Fact]
		public void DeleteInfoUnindexesAPhotoOrAfterConfirmingAFolder()
		{
			FolderData Folder = t.Load();
			TestFolder.FileOf(Folder, "a.jpg").Comment = "one";
			TestFolder.FileOf(Folder, "b.jpg").People = new string[] { "Bob" };
			Folder.IndexSave();
			Start();
			Select(@"Root\a.jpg");
			Click(FileFolder, 3);
			Assert.Equal(10, Node(@"Root\a.jpg").ImageIndex);
			Assert.False(FileAt(@"Root\a.jpg").IsIndexed);

			string Asked = null;
			OnDialog(d =>
			{
				Asked = MessageText(d);
				d.DialogResult = DialogResult.Yes;
			});
			ContextClick("Root", 3);
			Assert.Equal("Are you sure you wish to delete all information on files in this folder?", Asked);
			Assert.False(File.Exists(t.PathOf("PhotoIndex.xml")));
			Assert.Equal(10, Node(@"Root\b.jpg").ImageIndex);
		}

		/// <summary>
		/// Item 6 puts the path of a file or folder on the clipboard as text. Item 7 copies the
		/// image, and on the movie it shows a message instead.
		/// </summary>
		[Fact]
		public void CopyPutsTheLocationOrTheImageOnTheClipboard()
		{
			Start();
			Select(@"Root\a.jpg");
			Click(FileFolder, 6);
			Assert.Equal(t.PathOf("a.jpg"), Clipboard.GetText());
			ContextClick(@"Root\Sub", 6);
			Assert.Equal(t.PathOf("Sub"), Clipboard.GetText());
			string Shown = null;
			OnMessage(m => Shown = m);
			ContextClick(@"Root\clip.mov", 7);
			Assert.Equal("Could not copy image", Shown);
			ContextClick(@"Root\a.jpg", 7);
			// Mono reads back no image that it put on the clipboard, so another X client asks for it
			System.Diagnostics.Process Client = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xclip", "-selection clipboard -t TARGETS -o") { UseShellExecute = false, RedirectStandardOutput = true });
			// The form owns the clipboard selection and must answer the client's request, so
			// events are pumped until the client exits.
			while (!Client.HasExited)
				Application.DoEvents();
			Assert.Contains("PIXMAP", Client.StandardOutput.ReadToEnd());
		}

		[Fact]
		public void OpenHandsTheItemToTheOpenerOrSaysItCouldNot()
		{
			// This machine has no desktop opener, so each way of opening fails and says so
			Start();
			// Shown is reset before each way of opening, so each check sees only the message from
			// its own action.
			string Shown = null;
			Select(@"Root\a.jpg");
			OnMessage(m => Shown = m);
			Click(FileFolder, 0);
			Assert.Equal("Could not open item", Shown);

			Shown = null;
			OnMessage(m => Shown = m);
			Raise(Tree, "OnDoubleClick", EventArgs.Empty);
			Assert.Equal("Could not open item", Shown);

			Shown = null;
			OnMessage(m => Shown = m);
			Raise(Find<PictureBox>(Form, "MainPreviewImage"), "OnDoubleClick", EventArgs.Empty);
			Assert.Equal("Could not open item", Shown);
		}

		/// <summary>
		/// Context item 9 runs the wizard in the order a.jpg, b.jpg, clip.mov. Copy on b.jpg gives
		/// it a.jpg's comment and people. The values typed for clip.mov are kept after Back, and
		/// Finish saves. Reloading with *.mov finds the movie's info.
		/// </summary>
		[Fact]
		public void IndexFolderStepsThroughThePhotosAndSavesOnFinish()
		{
			FolderData Folder = t.Load();
			TestFolder.FileOf(Folder, "a.jpg").Comment = "first";
			TestFolder.FileOf(Folder, "a.jpg").People = new string[] { "Ann" };
			Folder.IndexSave();
			Start();
			string[] Titles = new string[3];
			OnDialog(d =>
			{
				Titles[0] = d.Text;
				Press(d, "Forward_Button");
				Press(d, "Copy_Button");
				Press(d, "Forward_Button");
				Titles[1] = d.Text;
				Find<TextBox>(d, "CommentText").Text = "movie";
				AddTo(Find<ALI.AssistedListInput>(d, "PlacesALI"), "Rome");
				Press(d, "Back_Button");
				Titles[2] = d.Text;
				Press(d, "Finish_Button");
			});
			ContextClick("Root", 9);

			Assert.Equal(new string[] { "Index Folder Wizard: a.jpg", "Index Folder Wizard: clip.mov", "Index Folder Wizard: b.jpg" }, Titles);
			Folder = t.Load("*.jpg", "*.mov");
			Assert.Equal("first", TestFolder.FileOf(Folder, "b.jpg").Comment);
			Assert.Equal(new string[] { "Ann" }, TestFolder.FileOf(Folder, "b.jpg").People);
			Assert.Equal("movie", TestFolder.FileOf(Folder, "clip.mov").Comment);
			Assert.Equal(new string[] { "Rome" }, TestFolder.FileOf(Folder, "clip.mov").Places);
		}

		/// <summary>
		/// Context item 10 on Sub offers the folder name plus an underscore, and OK renames c.jpg
		/// to Sub_0000.jpg.
		/// </summary>
		[Fact]
		public void SequenceNamesRenumbersTheFolderPhotos()
		{
			Start();
			string Offered = null;
			OnDialog(d =>
			{
				Offered = Find<TextBox>(d, "String").Text;
				Press(d, "OK_Button");
			});
			ContextClick(@"Root\Sub", 10);
			Assert.Equal("Sub_", Offered);
			Assert.NotNull(Node(@"Root\Sub\Sub_0000.jpg"));

			// From the top menu too, only on a folder
			Select(@"Root\a.jpg");
			// On the top menu the item is disabled while a photo is selected. On Root, with the
			// prefix changed to Pic_, the name order a, b, clip gives Pic_0000.jpg, Pic_0001.jpg
			// and Pic_0002.mov.
			Raise(Form.Menu.MenuItems[FileFolder], "OnPopup", EventArgs.Empty);
			Assert.False(Form.Menu.MenuItems[FileFolder].MenuItems[10].Enabled);
			Select("Root");
			OnDialog(d =>
			{
				Offered = Find<TextBox>(d, "String").Text;
				Find<TextBox>(d, "String").Text = "Pic_";
				Press(d, "OK_Button");
			});
			Click(FileFolder, 10);
			Assert.Equal("Root_", Offered);
			Assert.Equal(new string[] { "Pic_0000.jpg", "Pic_0001.jpg", "Pic_0002.mov" },
				Directory.GetFiles(t.Root).Select(Path.GetFileName).OrderBy(n => n));
			Assert.NotNull(Node(@"Root\Pic_0002.mov"));
		}

		// Runs a search that asks for the person, or for any photo when it is null
		private void SearchFor(string Person, params int[] Item)
		{
			// With a person, the search dialog's people input gets that value before OK; with
			// null, OK is pressed as the dialog opened. Item is the menu path to click.
			OnDialog(d =>
			{
				if (Person != null)
					AddTo(Find<ALI.AssistedListInput>(d, "PeopleALI"), Person);
				Press(d, "OK_Button");
			});
			Click(Item);
		}

		private string[] Shown(TreeNodeCollection Nodes)
		{
			// Flattens the tree into sorted full paths such as Root\Sub\c.jpg, so the checks
			// ignore node order.
			return Nodes.Cast<TreeNode>().SelectMany(n => new string[] { n.FullPath }.Concat(Shown(n.Nodes))).OrderBy(n => n).ToArray();
		}

		/// <summary>
		/// b.jpg is indexed but removed from disk. Search item 0 for Ann leaves only the matching
		/// photos and their folders, and changes the title. Item 3 ends the search and brings back
		/// all 6 nodes: Root, a, b, clip, Sub and c.
		/// </summary>
		[Fact]
		public void SearchLeavesTheMatchingPhotosUntilItIsCancelled()
		{
			FolderData Folder = t.Load();
			TestFolder.FileOf(Folder, "a.jpg").People = new string[] { "Ann" };
			TestFolder.FileOf(Folder, "b.jpg").People = new string[] { "Bob" };
			TestFolder.FileOf(Folder.SubFolders[0], "c.jpg").People = new string[] { "Ann" };
			Folder.IndexAndSubIndexSave();
			File.Delete(t.PathOf("b.jpg"));
			Start();

			SearchFor("Ann", Search, 0);
			Assert.Equal(new string[] { "Root", @"Root\a.jpg", @"Root\Sub", @"Root\Sub\c.jpg" }, Shown(Tree.Nodes));
			Assert.Equal("PhotoIndex - Search Result", Form.Text);
			Click(Search, 3);
			Assert.Equal("PhotoIndex", Form.Text);
			Assert.Equal(6, Shown(Tree.Nodes).Length);

			Click(Search, 2);
			// Search item 2 leaves Root with b.jpg and clip.mov, and item 3 ends that search too.
			Assert.Equal(new string[] { "Root", @"Root\b.jpg", @"Root\clip.mov" }, Shown(Tree.Nodes));
			Click(Search, 3);
		}

		/// <summary>
		/// Search item 1 with Sub selected shows Sub as the only top node. Typing there still
		/// updates the photo's icon, and a file added on disk appears after context item 1 on Sub.
		/// </summary>
		[Fact]
		public void SearchCurrentShowsTheFolderAsItsRootAndFollowsItsChanges()
		{
			t.Add("Sub/e.jpg");
			Start();
			Select(@"Root\Sub");
			SearchFor(null, Search, 1);
			Assert.Equal(new string[] { "Sub", @"Sub\c.jpg", @"Sub\e.jpg" }, Shown(Tree.Nodes));

			Select(@"Sub\e.jpg");
			Type("first");
			Assert.Equal(9, Node(@"Sub\e.jpg").ImageIndex);
			t.Add("Sub/f.jpg");
			ContextClick("Sub", 1);
			Assert.NotNull(Node(@"Sub\f.jpg"));
		}

		// Replaces a value through the Replace dialog, and keeps what the dialog offered and said
		private void Replace(string Original, string New, out object[] Offered, out string Said, params int[] Item)
		{
			// OnMessage is armed inside the answer, before OK, because the count message opens as
			// a modal box from the Replace dialog. As the newest form, it is found by the second
			// timer.
			object[] o = null;
			string m = null;
			OnDialog(d =>
			{
				ComboBox Select = Find<ComboBox>(d, "ReplaceSelect");
				o = Select.Items.Cast<object>().ToArray();
				Select.SelectedItem = Original;
				Find<TextBox>(d, "WithText").Text = New;
				OnMessage(Text => m = Text);
				Press(d, "OK_Button");
			});
			Click(Item);
			Offered = o;
			Said = m;
		}

		/// <summary>
		/// Search 5,1 replaces a place across all roots. It offers the sorted places Oslo and Rome
		/// and reports 2, for a.jpg and c.jpg. Search 6,0 with Sub selected offers only Sub's
		/// people and changes only c.jpg.
		/// </summary>
		[Fact]
		public void ReplaceChangesTheValueInAllRootsOrTheSelectedFolder()
		{
			FolderData Folder = t.Load();
			TestFolder.FileOf(Folder, "a.jpg").Places = new string[] { "Rome" };
			TestFolder.FileOf(Folder.SubFolders[0], "c.jpg").Places = new string[] { "Rome", "Oslo" };
			TestFolder.FileOf(Folder.SubFolders[0], "c.jpg").People = new string[] { "Ann" };
			Folder.IndexAndSubIndexSave();
			Start();
			object[] Offered;
			string Said;

			Replace("Rome", "Roma", out Offered, out Said, Search, 5, 1);
			Assert.Equal(new object[] { "Oslo", "Rome" }, Offered);
			Assert.Equal("2 Instances Replaced", Said);
			Assert.Equal(new string[] { "Roma" }, TestFolder.FileOf(t.Load(), "a.jpg").Places);

			Select(@"Root\Sub");
			Replace("Ann", "Anna", out Offered, out Said, Search, 6, 0);
			Assert.Equal(new object[] { "Ann" }, Offered);
			Assert.Equal("1 Instances Replaced", Said);
			Assert.Equal(new string[] { "Anna" }, TestFolder.FileOf(t.Load().SubFolders[0], "c.jpg").People);
		}

		/// <summary>
		/// After a choice and a replacement text, OK is enabled. New options make it wait for a new
		/// choice, so OK turns disabled again.
		/// </summary>
		[Fact]
		public void ReplaceDialogGivenNewOptionsWaitsForANewChoice()
		{
			using (ReplaceForm f = new ReplaceForm())
			{
				f.ReplaceOptions = new string[] { "Ann" };
				Find<ComboBox>(f, "ReplaceSelect").SelectedIndex = 0;
				Find<TextBox>(f, "WithText").Text = "Anna";
				Assert.True(Find<Button>(f, "OK_Button").Enabled);
				f.ReplaceOptions = new string[] { "Bob" };
				Assert.False(Find<Button>(f, "OK_Button").Enabled);
			}
		}
	}
}
