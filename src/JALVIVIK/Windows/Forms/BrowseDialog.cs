/*
 * Declares the native shapes for a shell folder-browse call (callback delegate, sequential struct,
 * COM allocator interface, flag bits) and ShellFolderBrowser, which asks the user for a folder.
 * ShellFolderBrowser holds flags, title and the last chosen path. ShowDialog carries the title and
 * the NoNewFolderButton bit onto a FolderBrowserDialog and copies the selected path back only when
 * the user confirms with OK.
 */
namespace JALVIVIK.Windows.Forms
{
	using System;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	#region Setup

	internal delegate int BrowseCallBackProc(IntPtr hwnd,int msg, IntPtr lp, IntPtr wp);
	/// <summary>
	/// Fields are laid out in declared order, and CharSet.Auto with LPTStr marshals the strings in
	/// the platform's default character width.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
	internal struct BrowseInfo 
	{
		public IntPtr hwndOwner;
		public IntPtr pidlRoot;
		[MarshalAs(UnmanagedType.LPTStr)]public string displayname;
		[MarshalAs(UnmanagedType.LPTStr)]public string title;
		public int flags;
		[MarshalAs(UnmanagedType.FunctionPtr)]public BrowseCallBackProc callback;
		public IntPtr lparam;
	}
	/// <summary>
	/// As an IUnknown-based interface its methods map to vtable slots in declared order, so they
	/// must not be reordered; PreserveSig returns raw results instead of turning HRESULTs into
	/// exceptions.
	/// </summary>
	[ComImport, Guid("00000002-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IMalloc
	{
		[PreserveSig]
		IntPtr Alloc(
			IntPtr cb);

		[PreserveSig]
		IntPtr Realloc(
			IntPtr pv, 
			IntPtr cb);

		[PreserveSig]
		void Free (
			IntPtr pv);

		[PreserveSig]
		IntPtr GetSize(
			IntPtr pv);

		[PreserveSig]
		int DidAlloc (
			IntPtr pv);

		[PreserveSig]
		void HeapMinimize();
	}
	#endregion

	#region Eventargs

	public delegate void FolderSelChangedEventHandler(object sender, FolderSelChangedEventArgs e);
	public class FolderSelChangedEventArgs : EventArgs {}
	#endregion

	#region Flags

	[Flags]
		public enum BrowseFlags
	{
		ReturnOnlyFSDirs	= 0x0001,
		DontGoBelowDomain	= 0x0002,
		ShowStatusText		= 0x0004,
		ReturnFSancestors	= 0x0008,
		EditBox				= 0x0010,
		Validate			= 0x0020,
		NewDialogStyle		= 0x0040,
		BrowseIncludeURLs	= 0x0080,
		AddUsageHint		= 0x0100,
		NoNewFolderButton	= 0x0200,
		BrowseForComputer	= 0x1000,
		BrowseForPrinter	= 0x2000,
		IncludeFiles		= 0x4000,
		ShowShareable		= 0x8000,
	}
	#endregion

	#region ShellFolderBrowser

	/// <summary>
	/// Asks the user for a folder. The shell32 browse call that BrowseInfo was declared for is
	/// a Windows DLL, so the choice is shown through Windows Forms' own FolderBrowserDialog.
	/// </summary>
	public class ShellFolderBrowser
	{
		private BrowseFlags m_BrowseFlags = BrowseFlags.ReturnOnlyFSDirs;
		private string m_Title = "";
		private string m_FolderPath = "";

		public BrowseFlags BrowseFlags
		{
			get {return m_BrowseFlags;}
			set {m_BrowseFlags = value;}
		}

		public string Title
		{
			get {return m_Title;}
			set {m_Title = value;}
		}

		public string FolderPath
		{
			// Stays empty until a dialog ends with OK; a cancelled dialog leaves the previous
			// choice in place.
			get {return m_FolderPath;}
		}

		/// <summary>
		/// True when the user chose a folder, which FolderPath then holds.
		/// </summary>
		public bool ShowDialog(IWin32Window owner)
		{
			using (FolderBrowserDialog Dialog = new FolderBrowserDialog())
			{
				Dialog.Description = m_Title;
				// A set flag hides the button: with ReturnOnlyFSDirs|NoNewFolderButton (0x0201),
				// masking with 0x0200 gives 0x0200, not zero, so the button is hidden.
				Dialog.ShowNewFolderButton = ((m_BrowseFlags & BrowseFlags.NoNewFolderButton) == 0);
				if (Dialog.ShowDialog(owner) != DialogResult.OK)
					return false;
				m_FolderPath = Dialog.SelectedPath;
				return true;
			}
		}
	}
	#endregion
}
