using System;
using System.IO;
using System.Collections;
using System.Data;

namespace PhotoIndex
{
	/// <summary>
	/// Data about a Photograph folder, including a collection of subfolders
	/// </summary>
	/// <remarks>
	/// This class wraps the System.IO.DirectoryInfo in order to provide
	/// features such as lazy init and subfolder enumeration, as well as a
	/// custom interface for presentation of folder information.
	/// </remarks>
	public class PhotoFolder :  Photo.IPhoto, Photo.IFolder, IComparable
	{
		#region ObjectConstruction

		private PhotoFolder(DirectoryInfo Folder, string[] FileExtensions)
		{
			Initialise(Folder, FileExtensions, null, null);
		}

		private PhotoFolder(DirectoryInfo Folder, string[] FileExtensions, Photo.PhotoChangedEventHandler EventHandler)
		{
			Initialise(Folder, FileExtensions, EventHandler, null);
		}

		private PhotoFolder(DirectoryInfo Folder, string[] FileExtensions, Photo.PhotoChangedEventHandler EventHandler, PhotoFolder Parent)
		{
			Initialise(Folder, FileExtensions, EventHandler, Parent);
		}

		private void Initialise(DirectoryInfo Folder, string[] FileExtensions, Photo.PhotoChangedEventHandler EventHandler, PhotoFolder Parent)
		{
			m_Parent = Parent;
			m_DirectoryInfo = Folder;
			if(EventHandler != null)
				PhotoChanged += EventHandler;
			FireChanged(new Photo.PhotoChangedEventArgs(Photo.PhotoChangedEventArgs.Types.Added, this));
			Refresh(FileExtensions);
		}
		#endregion


		private void Refresh(string[] FileExtensions)
		{
			//First refresh all the subfolders to get a global picture
			PhotoFolder[] subfolders = (PhotoFolder[])m_Folders.Clone();
			foreach(PhotoFolder folder in subfolders)
				folder.Refresh(FileExtensions);

			//Then update my knowledge of the local state from disk
			RefreshLocalState();
			if(!m_DirectoryInfo.Exists)
				return;
			RefreshDatabaseState();
			RefreshFileList(FileExtensions);
		}

		#region Internals
		private System.DateTime m_PhotoIndexTime;
		private void RefreshLocalState()
		{
			//Make sure our info is up to date
			try{m_DirectoryInfo.Refresh();} catch{}

			//If the folder has been deleted, report it as a change and stop doing stuff
			if(!m_DirectoryInfo.Exists)
			{
				FireChanged(new Photo.PhotoChangedEventArgs(Photo.PhotoChangedEventArgs.Types.Deleted, this));
				return;
			}
		}

		private void RefreshDatabaseState()
		{
			//Get the file info for the index
			FileInfo FI = null;
			try{FI = new FileInfo(m_XMLFileName);}
			catch(Exception e)
			{
				m_PhotoIndex.Clear();
				m_PhotoIndex.AcceptChanges();
				throw new Photo.PhotoException(m_XMLFileName,
					"Could not access file information",
					e);
			}
	
			//Assuming we got such a file, do all the processing on it
			if((FI != null) && FI.Exists)
			{
				bool shouldReadIndexFile = false;
				if(m_PhotoIndex.Tables.Count == 0)
					shouldReadIndexFile = true;

				//if the in-memory index hasnt been filled, fill it with the file
				if(shouldReadIndexFile)
				{
					m_PhotoIndex.ReadXml(m_XMLFileName, XmlReadMode.IgnoreSchema);
					m_PhotoIndex.AcceptChanges();
					m_PhotoIndexTime = FI.LastWriteTime;
				}
			}
		}

		private void RefreshFileList(string[] FileExtensions)
		{
			//Get updated lists of our subelements
			ArrayList NewFiles = new ArrayList();
			ArrayList DeletedFiles = new ArrayList();
			ArrayList CommonFiles = new ArrayList();
			ListIntersection(m_Files, m_DirectoryInfo.GetFiles(), DeletedFiles, NewFiles, CommonFiles);
		}
		
		private void RefreshFolderList(string[] FileExtensions)
		{
			DirectoryInfo[] CurrentFolders;
			try{CurrentFolders = m_DirectoryInfo.GetDirectories();}
			catch(Exception e)
			{
				throw new Photo.PhotoException(m_DirectoryInfo.FullName,
					"Folder Contents could not be read",
					e);
			}

			//Get updated lists of our subelements
			ArrayList DeletedFolders = new ArrayList();
			ArrayList NewFolders = new ArrayList();
			ArrayList CommonFolders = new ArrayList();
			ListIntersection(m_Folders, CurrentFolders, DeletedFolders, NewFolders, CommonFolders);
		}
		
		
		#endregion

		#region PhotoFolder Data

		private string m_XMLFileName
		{
			get
			{
				return this.FullPath + "\\PhotoIndex.xml";
			}
		}
		//Information that we can get from disk
		DirectoryInfo m_DirectoryInfo;

		//Our parent folder
		PhotoFolder m_Parent;

		//Cache of our subfolders
		PhotoFolder[] m_Folders = new PhotoFolder[0];
		
		//our photo type
		Type m_PhotoFileType = typeof(PhotoFile);

		//Our photo files
		PhotoFile[] m_Files = new PhotoFile[0];
		
		#region Events

		private Photo.PhotoChangedEventHandler PhotoChanged;
		private void FireChanged(Photo.PhotoChangedEventArgs e)
		{
			if(PhotoChanged != null)
				PhotoChanged(this, e);
		}
		#endregion
#endregion

		#region Photo Data

		//Our image data
		PhotoIndex m_PhotoIndex = new PhotoIndex();

		#endregion


		#region Util
		private static void ListIntersection(object[] A, object[] B, ArrayList AOnly, ArrayList BOnly, ArrayList Common)
		{
			//First we prepare a sorted list from each array
			ListIntersectionPrepare(A, AOnly);
			ListIntersectionPrepare(B, BOnly);
			
			//Now, we do the deletion
			Common.Clear();
			foreach(object OA in A)
				foreach(object OB in B)
					if(((IComparable)OA).CompareTo(OB)== 0)	//they are the same object
					{
						AOnly.Remove(OA);	//Pull both objects out of the sets
						BOnly.Remove(OB);
						Common.Add(OA);		//and into the common list
					}
		}

		private static void ListIntersectionPrepare(object[] A, ArrayList L)
		{
			L.Clear();
			//convert to arraylist
			L.AddRange(A);

			//sort it
			L.Sort();

			//remove duplicates
			for(int i = 0; i<(L.Count-2);i++)
				if(L[i]==L[i+1])
					L.RemoveAt(i+1);
		}
		#endregion

		#region PhotoInterface
		/// <summary>
		/// Folder name (last path element)
		/// </summary>
		public string Name 
		{
			get
			{
				return m_DirectoryInfo.Name;
			}
			set
			{
				if((value == m_DirectoryInfo.Name))
					return;
				m_DirectoryInfo.MoveTo(m_DirectoryInfo.Parent.FullName + "\\" + value);
				FireChanged(new Photo.PhotoChangedEventArgs(Photo.PhotoChangedEventArgs.Types.Name, this));
			}
		}

		public string FullPath
		{
			get
			{
				return m_DirectoryInfo.FullName;
			}
		}
		public string Path
		{
			get
			{
				if(m_Parent != null)	//return our parent's path plus ourselves
					return Parent.Path + "\\" + Name;
				//return just our name - we must be the root folder of our tree
				return Name;
			}
		}
		public Photo.IPhoto Parent
		{
			get
			{
				return m_Parent;
			}
		}
		
		public bool IsReadOnly
		{
			get
			{
				bool ro = true;
				if(!IsReal)
					return false;
				//is it possible to open & close the index file for R/W ?
				FileInfo FI = new FileInfo(m_XMLFileName);
				try
				{
					if(FI.Exists)
					{
						FI.Open(FileMode.Open, FileAccess.ReadWrite).Close();
						ro = false;
					}
					else	//tries to create an empty file (that we then delete)
					{
						FI.Create().Close();
						ro = false;
						FI.Delete();
					}
				}
				catch
				{
					//just some random IO error - dont really care.
				}
				return ro;
			}
		}

		/// <summary>
		/// Whether there is index data available for this folder
		/// </summary>
		public bool IsIndexed
		{
			get
			{
				if(m_PhotoIndex.Tables.Count == 0)
					return false;
				return true;
			}
		}

		/// <summary>
		/// Whether our index info has changes since last save
		/// </summary>
		public bool IsIndexDirty
		{
			get
			{
				return m_PhotoIndex.HasChanges();
			}
		}


		/// <summary>
		/// Whether any info for this folder is real (e.g. exists on disk)
		/// </summary>
		public bool IsReal
		{
			get
			{
				return m_DirectoryInfo.Exists;
			}
		}

		public event Photo.PhotoChangedEventHandler  Changed
		{
			add
			{ PhotoChanged += value;}
			remove
			{ PhotoChanged -= value;}
		}

		#endregion

		#region FolderInterface

		public Photo.IFolder[] Folders
		{
			get
			{
				return m_Folders;
			}
		}
		public Photo.IFile[] Files
		{
			get
			{
				return m_Files;
			}
		}
		public bool IsAccessible
		{
			get
			{
				return IsReal;
			}
		}
		public void Refresh()
		{
			Refresh(new string[0]);
		}
		public bool AllIndexed
		{
			get
			{
				foreach(PhotoFolder folder in m_Folders)
					if(!folder.AllIndexed)
						return false;
				return IsIndexed;
			}
		}
		public bool AnyIndexDirty
		{
			get
			{
				foreach(PhotoFolder folder in m_Folders)
					if(folder.AnyIndexDirty)
						return true;
				return IsIndexDirty;
			}
		}
		public bool AnyReadOnly
		{
			get
			{
				foreach(PhotoFolder folder in m_Folders)
					if(folder.AnyReadOnly)
						return true;
				return IsReadOnly;
			}
		}

		/// <summary>
		/// Every value that our photos hold; setting gives each of our photos the list
		/// </summary>
		public string[] this[Photo.PIStringList l]
		{
			get
			{
				ArrayList values = new ArrayList();
				foreach(PhotoFile file in m_Files)
					foreach(string v in file[l])
						if(!values.Contains(v))
							values.Add(v);
				return (string[])values.ToArray(typeof(string));
			}
			set
			{
				foreach(PhotoFile file in m_Files)
					file[l] = value;
			}
		}

		/// <summary>
		/// The text that all our photos share, else empty; setting gives it to each of them
		/// </summary>
		public string this[Photo.PIString s]
		{
			get
			{
				string shared = null;
				foreach(PhotoFile file in m_Files)
				{
					if(shared == null)
						shared = file[s];
					else if(shared != file[s])
						return "";
				}
				return (shared == null) ? "" : shared;
			}
			set
			{
				foreach(PhotoFile file in m_Files)
					file[s] = value;
			}
		}

		#endregion

		#region IComparable Members

		public virtual int CompareTo(object obj)
		{
			PhotoFolder PF=null;
			DirectoryInfo DI=null;
			try{PF = (PhotoFolder)obj;}
			catch{PF = null;}
			try{DI = (DirectoryInfo)obj;}
			catch{DI = null;}

			if(PF != null)
				return m_DirectoryInfo.Name.CompareTo(PF.Name);
			if(DI != null)
				return m_DirectoryInfo.Name.CompareTo(DI.Name);
			throw new ArgumentException("Comparison object not a valid FolderData", "obj");
		}

		#endregion
	}
}
