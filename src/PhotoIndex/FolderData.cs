using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Text;

namespace PhotoIndex
{
	/// <summary>
	/// This class holds all the data for a folder.
	/// </summary>
	public class FolderData : IComparable
	{
		#region Public events

		#region Events

		public delegate void FolderDataChangedEventHandler(object sender, FolderDataEventArgs e);

		public class FolderDataEventArgs : System.EventArgs
		{
			public enum ChangeTypes {IndexAdded, IndexDeleted, PeopleCache, PlacesCache, CategoriesCache, FolderDeleted, FolderAdded, FileDeleted, FileAdded, FileName, FolderName}
			public ChangeTypes			Change;
			public FileData				File = null;
			public FolderData			Folder = null;
			public string				OldPath = null;
			public FolderDataEventArgs(ChangeTypes ParamChange)
			{
				Change = ParamChange;
			}
			public FolderDataEventArgs(ChangeTypes ParamChange, FileData ParamFile)
			{
				if ((ParamChange != ChangeTypes.FileAdded) && (ParamChange != ChangeTypes.FileDeleted))
					throw new Exception("Invalid Parameters");
				

				Change = ParamChange;
				File = ParamFile;
			}
			public FolderDataEventArgs(ChangeTypes ParamChange, FileData ParamFile, string ParamOldPath)
			{
				if (ParamChange != ChangeTypes.FileName)
					throw new Exception("Invalid Parameters");
				Change = ParamChange;
				File = ParamFile;
				OldPath = ParamOldPath;
			}
			public FolderDataEventArgs(ChangeTypes ParamChange, FolderData ParamFolder)
			{
				if ((ParamChange != ChangeTypes.FolderAdded) && (ParamChange != ChangeTypes.FolderDeleted))
					throw new Exception("Invalid Parameters");
				Change = ParamChange;
				Folder = ParamFolder;
			}
			public FolderDataEventArgs(ChangeTypes ParamChange, string ParamOldPath)
			{
				if (ParamChange != ChangeTypes.FolderName)
					throw new Exception("Invalid Parameters");
				Change = ParamChange;
				OldPath = ParamOldPath;
			}
		}

		public event FolderDataChangedEventHandler DataChanged;

		#endregion Events

		#endregion Public events

		#region Private data

		private string			m_XMLFile;				// Name of photoindex file
			private System.IO.DirectoryInfo	m_Folder;				// Name of the directory

			private FolderData		m_ParentFolder;			// Link to parent folder
			private FolderData[]	m_SubFolders = new FolderData[0];
			private FileData[]		m_Files = new FileData[0];

			
			private PhotoIndex		m_PhotoIndex = new PhotoIndex();
			private bool			m_IndexExists = false;
			private bool			m_IsDirty = false;
			private bool			m_ReadOnly = true;

		#endregion Private data

		#region Caching data

		// These entries hold copies of the information for the directory and for all files in the directory, so you
		// can easily compare list boxes

			// This is the stored people cache
			private string[] m_PeopleCache = null;

			// This is the stored category cache
			private string[] m_CategoriesCache = null;

			// This is the stored places cache
			private string[] m_PlacesCache = null;

		#endregion Caching data

		#region Constructors

		public FolderData(string FolderPath, string[] FileExtensions, FolderData Parent)
		{
			// Set the parent folder data
			m_ParentFolder = Parent;

			// Set the folder data
			m_Folder = new DirectoryInfo(FolderPath);

			// Set the XMLFile path
			m_XMLFile = m_Folder.FullName;
			if (m_XMLFile[m_XMLFile.Length - 1] != '\\')
				m_XMLFile += '\\';
			m_XMLFile += "PhotoIndex.xml";

			// Initialise the folder
			Refresh(FileExtensions);
		}
		#endregion Constructors

		#region Public properties

		#region Public properties for this class (some manipulated)

		public FolderData[] SubFolders {get {return m_SubFolders;}}
		public FileData[]	Files {get {return m_Files;}}


		// Access to folder name
		public string									Name
		{
			get
			{
				return m_Folder.Name;
			} // End of get
			set
			{
				if (value != m_Folder.Name)
				{
					string OldPath = RelativePath;
					m_Folder.MoveTo(m_Folder.Parent.FullName + // Parent
						@"\" +                                  // '\'
						value);									// Name + Extension

						// Then update the XML file
						m_XMLFile = m_Folder.FullName;
						if (m_XMLFile[m_XMLFile.Length - 1] != '\\')
							m_XMLFile += '\\';
						m_XMLFile += "PhotoIndex.xml";

						// The subfolders moved with it
						foreach(FolderData Folder in m_SubFolders)
							Folder.ParentMoved();
					if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.FolderName, OldPath));
				} // End of if

			} // End of set

		} // End of property

		// Points this folder and its subfolders at their place under the renamed parent
		private void ParentMoved()
		{
			m_Folder = new DirectoryInfo(m_ParentFolder.FullPath + Path.DirectorySeparatorChar + m_Folder.Name);
			m_XMLFile = m_Folder.FullName + '\\' + "PhotoIndex.xml";
			foreach(FolderData Folder in m_SubFolders)
				Folder.ParentMoved();
		}

		// Shows whether this folder's xml data file has been made
		public bool		IsIndexed
		{
			get {
				// Some light optimisation
				if (m_Files.Length == 0)
				{
					// If there are no subfolders, then this folder is always indexed
					foreach(FolderData Folder in m_SubFolders)
						if (!Folder.IsIndexed) return(false);

					return(true);
				} // End of if
				else
					return(m_IndexExists);
			} // End of get
		} // End of property

		// Shows whether this folder exists
		public bool		Exists
		{
			get {
				return(m_Folder.Exists);
			} // End of get
		} // End of property


		// Returns the full path for this folder
		public string					FullPath
		{
			get
			{
				return(m_Folder.FullName);
			} // End of get
		} // End of property
		
		// Returns the relative path for the folder
		public string					RelativePath
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				FolderData ThisFolder = this;
				while(ThisFolder != null)
				{
					if (sb.Length != 0) sb.Insert(0, "\\");
					sb.Insert(0, ThisFolder.Name);
					ThisFolder = ThisFolder.m_ParentFolder;
				} // End of while
				
				return(sb.ToString());
			} // End of get
		} // End of property

		// Returns if this folder is read only
		public bool		IsReadOnly
		{
			get {return(m_ReadOnly);}
		} // End of property

		#endregion Public properties for this class (some manipulated)
		#endregion Public properties

		#region Dirty properties

		// Shows if the folder has been refreshed and so the cache and index are dirty
		public bool		IndexOrSubIndexDirty
		{
			get
			{
				if (IndexDirty) return (true);
				foreach(FolderData Folder in m_SubFolders)
					if (Folder.IndexOrSubIndexDirty) return (true);
				return (false);
			} // End of get
		} // End of property

		// Index is dirty
		public bool		IndexDirty
		{
			get
			{
				return (m_IsDirty);
			} // End of get
		} // End of property

		#endregion Dirty properties

		#region Functions for maintaining index

		public void				Refresh(string[] FileExtensions)
		{
			bool WasValidFolder = m_Folder.Exists;
			m_Folder.Refresh();
			DirectoryInfo[] Folders = new DirectoryInfo[0];

			// If the folder exists
			if (m_Folder.Exists)
			{
				// If it was an invalid folder before
				if (!m_IndexExists)
				{
					// Check to see if the folder is still invalid
					FileInfo FIndex = new FileInfo(m_XMLFile);

					// If the index exists (weird, because IndexExists was false!)
					if (FIndex.Exists)
					{

						// Is it readonly?
						m_ReadOnly = !((FIndex.Attributes & FileAttributes.ReadOnly) == 0);

						// If not worked out, need to do a test...
						if (!m_ReadOnly)
						{
							try
							{
								FIndex.Open(FileMode.Open, FileAccess.Write).Close();
								m_ReadOnly = false;
							}
							catch
							{
								m_ReadOnly = true;

							} // End of writing test
						} // End of extra write test
					} // if index file exists
					else // index file exists
					{
						// Find out what the readonly status is
						try
						{
							FIndex.Create().Close();

							m_ReadOnly = false;

							// Delete the created file
							FIndex.Delete();
						}
						catch {m_ReadOnly = true;} // If error, assume readonly
					}

					

					try
					{
						// Try and read the index
						m_PhotoIndex.ReadXml(m_XMLFile, XmlReadMode.IgnoreSchema);
						m_IndexExists = true;
					}
					catch (FileNotFoundException)
					{
					} // End of try

				} // if index doesn't exist
			} // if folder exists
			else 
			{
				// Make the index not exist
				m_PhotoIndex = new PhotoIndex();
				m_IndexExists = false;
				m_ReadOnly = true;
			} // End of else

			// Split and work out subfolders

			// Assume no folders
			FolderData[] DeletedFolders = m_SubFolders;
			// OK if folder doesn't exist
			if (m_Folder.Exists)
			{
				Folders = m_Folder.GetDirectories();
				m_SubFolders = new FolderData[Folders.Length];


				// Go through each folder
				for (int Loop = 0; Loop < Folders.Length; Loop++)
				{
					// See if the folder already exists
					for (int Loop2 = 0; Loop2 < DeletedFolders.Length; Loop2++)
					{
						if ((DeletedFolders[Loop2] != null) && (DeletedFolders[Loop2].FullPath == Folders[Loop].FullName))
						{
							// Copy the folder over
							m_SubFolders[Loop] = DeletedFolders[Loop2];
							m_SubFolders[Loop].Refresh(FileExtensions);
							DeletedFolders[Loop2] = null;
						}
					}
					if (m_SubFolders[Loop] == null)
					{
						// Can't find the folder, so it must be a new one
						m_SubFolders[Loop] = new FolderData(Folders[Loop].FullName, FileExtensions, this);
						m_SubFolders[Loop].DataChanged += new FolderDataChangedEventHandler(FolderChanged);
						if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.FolderAdded,m_SubFolders[Loop]));
					} // End of if
				} // End of for

				Array.Sort(m_SubFolders);
			} // End of if
			else
			{
				// Make out no subfolders exist
				m_SubFolders = new FolderData[0];
			} // End of else

			// Then any folders left in the DeletedFolders array are deleted....
			foreach(FolderData fd in DeletedFolders)
				if (fd != null)
					if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.FolderDeleted, fd));

			// End of folders


			// Now do the same for pictures...
			FileData[] DeletedFiles = m_Files;
			if (m_Folder.Exists)
			{
				string[] PicturesNotDB = PicturesNotInDB(FileExtensions);
				m_Files = new FileData[PicturesNotDB.Length + m_PhotoIndex.Photo.Count];

				// Go through all these pictures, and create FileData entries
				int Pos = 0;
				foreach(string File in PicturesNotDB)
				{
					// Check for pictures from the DB
					for (int Loop = 0; Loop < DeletedFiles.Length; Loop++)
					{
						if ((DeletedFiles[Loop] != null) && (DeletedFiles[Loop].Name == File))
						{
							m_Files[Pos] = DeletedFiles[Loop];
							DeletedFiles[Loop] = null;
						} // End of if
					} // End of for

					// If it wasn't found, create a new FileData object
					if (m_Files[Pos] == null)
					{
						m_Files[Pos] = new FileData(this, m_PhotoIndex, File);
						m_Files[Pos].DataChanged +=new FileData.FileDataChangedEventHandler(FileChanged);
						if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.FileAdded, m_Files[Pos]));
					} // End of if

					// Increment the pictures
					Pos++;
				} // End of foreach(string)
				// Next go through all pictures that have been indexed already
				foreach(PhotoIndex.PhotoRow Photo in m_PhotoIndex.Photo)
				{
					// Check for if it's already been indexed
					for (int Loop = 0; Loop < DeletedFiles.Length; Loop++)
					{
						if ((DeletedFiles[Loop] != null) && (DeletedFiles[Loop].Name == Photo.File))
						{
							m_Files[Pos] = DeletedFiles[Loop];
							DeletedFiles[Loop] = null;
						} // End of if
					} // End of for

					// If it wasn't found, create a new FileData object
					if (m_Files[Pos] == null)
					{
						m_Files[Pos] = new FileData(this, m_PhotoIndex, Photo);
						m_Files[Pos].DataChanged +=new FileData.FileDataChangedEventHandler(FileChanged);
						if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.FileAdded, m_Files[Pos]));
					} // End of if

					// Increment position
					Pos++;
				}
				// Now sort the position
				Array.Sort(m_Files);
			} // End of if
			else
			{
				// No pictures exist anyway
				m_Files = new FileData[0];
			} // End of else

			// Then any pictures left into the DeletedFiles array are deleted
			foreach(FileData fd in DeletedFiles)
				if (fd != null)
					if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.FileDeleted, fd));

			// End of pictures

			// Update the parent of the exists has changed
			if (DataChanged != null)
			{
				if ((m_Folder.Exists) && !WasValidFolder)
					DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.FolderAdded, this));
				else if (!m_Folder.Exists)
					if (WasValidFolder)
						DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.FolderDeleted, this));	
					
			}						
		} // End of method

		// This looks at the pictures that are in the folder, and returns an array of all the ones that aren't
		// indexed.
		private string[] PicturesNotInDB(string[] Extensions)
		{
			ArrayList WantedFiles = new ArrayList();

			string[] WantedFilesStrings = null;
			foreach(string cur in Extensions)
			{
				FileInfo[] Files = m_Folder.GetFiles(cur);
				foreach(FileInfo NewFile in Files)
				{
					// Check if this entry exists in the DB
					bool WantedFile = true;
					foreach(PhotoIndex.PhotoRow Photo in m_PhotoIndex.Photo)
					{
						// Case-sensative-insensative filename checker
						if (Photo.File.ToLower() == NewFile.Name.ToLower())
							WantedFile = false;
					}
					if (WantedFile)
						WantedFiles.Add(NewFile.Name);
				}
			}
			WantedFilesStrings = (string[])WantedFiles.ToArray(typeof(string));
			Array.Sort(WantedFilesStrings);
			return(WantedFilesStrings);
		}

		#endregion Functions for maintaining index

		#region Finding folders and files by path

		// Finds the folder that holds the given relative path
		public FolderData GetMatchingFolder(string Path)
		{
			FolderData Found = null;
			if (Path.StartsWith(m_Folder.Name))
			{
				string Rest = Path.Substring(m_Folder.Name.Length, Path.Length - m_Folder.Name.Length);
				if ((Rest.Length != 0) && (Rest[0] == '\\'))
					Rest = Rest.Substring(1, Rest.Length - 1);

				if ((Rest.Length == 0) || (Rest.IndexOf('\\') == -1))
					Found = this;
				else
				{
					// Look through the subfolders
					foreach(FolderData Folder in m_SubFolders)
						if (Found == null)
							Found = Folder.GetMatchingFolder(Rest);
				}
			}
			return(Found);
		}

		// Finds the file for the given relative path
		public FileData GetMatchingFile(string Path)
		{
			FolderData Folder = GetMatchingFolder(Path);
			int Pos = Path.LastIndexOf('\\') + 1;
			string FileName = Path.Substring(Pos, Path.Length - Pos);

			if (Folder != null)
			{
				foreach(FileData File in Folder.m_Files)
					if (File.Name == FileName)
						return(File);
			}
			return(null);
		}

		#endregion Finding folders and files by path

		#region Maintain keywords caches for Advanced Search

		#region Functions

		private string[] GetCollateCache(string Name)
		{
			if (Name == "Person") return(m_PeopleCache);
			if (Name == "Place") return(m_PlacesCache);
			if (Name == "Category") return(m_CategoriesCache);

			return(null);
		}

		private void SetCollateCache(string Name, string[] value)
		{
			if (Name == "Person") m_PeopleCache = value;
			if (Name == "Place") m_PlacesCache = value;
			if (Name == "Category") m_CategoriesCache = value;
		}

		public string[] GetAllPeople()
		{
			return(GetAllItemsUsingCache("Person"));
		}

		public string[] GetAllPlaces()
		{
			return(GetAllItemsUsingCache("Place"));
		}

		public string[] GetAllCategories()
		{
			return(GetAllItemsUsingCache("Category"));
		}

		/// <summary>
		/// This does the same as GetAllPeople but for every folder in the FolderData array
		/// </summary>
		public static string[] GetAllPeople(FolderData[] folders)
		{
			ArrayList s = new ArrayList();
			foreach(FolderData f in folders)
				s.AddRange(f.GetAllPeople());
			return(SortNoDuplicates(s));
		}

		/// <summary>
		/// This does the same as GetAllPlaces but for every folder in the FolderData array
		/// </summary>
		public static string[] GetAllPlaces(FolderData[] folders)
		{
			ArrayList s = new ArrayList();
			foreach(FolderData f in folders)
				s.AddRange(f.GetAllPlaces());
			return(SortNoDuplicates(s));
		}

		/// <summary>
		/// This does the same as GetAllCategories but for every folder in the FolderData array
		/// </summary>
		public static string[] GetAllCategories(FolderData[] folders)
		{
			ArrayList s = new ArrayList();
			foreach(FolderData f in folders)
				s.AddRange(f.GetAllCategories());
			return(SortNoDuplicates(s));
		}

		private string[] GetAllItemsUsingCache(string ItemName)
		{
			if (GetCollateCache(ItemName) != null)
				return(GetCollateCache(ItemName));
			else
			{
				string[] value = GetAllItems(ItemName);
				SetCollateCache(ItemName, value);
				return(value);
			}
		}

		private string[] GetAllItems(string ItemName)
		{
			ArrayList Items = new ArrayList();
			foreach(DataRow Row in m_PhotoIndex.Tables[ItemName].Rows)
				Items.Add(Row[ItemName + "_Column"].ToString());
			foreach(FolderData Folder in m_SubFolders)
				Items.AddRange(Folder.GetAllItemsUsingCache(ItemName));
			return(SortNoDuplicates(Items));
		}

		private bool CacheChanged(string ItemName)
		{
			bool changed = false;
			// Get cache from dataset
			string[] thisCache = GetAllItems(ItemName);

			// Get cache from array
			string[] currentCache = GetCollateCache(ItemName);

			// Check to see if they are the same length
			if (currentCache == null || thisCache.Length != currentCache.Length)
				changed = true;
			else
			{
				// They are the same length, so check the contents
				for (int loop = 0; loop < thisCache.Length && !changed; loop++)
					if(thisCache[loop] != currentCache[loop])
						changed = true;
			}

			// If changed, update the array
			if (changed)
			{
				SetCollateCache(ItemName, thisCache);
				return(true);
			}
			return(false);
		}

		/// <summary>
		/// This sorts an ArrayList, then removes all duplicates in the list
		/// </summary>
		/// <param name="l">ArrayList to sort and remove duplicates from</param>
		/// <returns>A string array containing the contents of the ArrayList</returns>
		private static string[] SortNoDuplicates(ArrayList l)
		{
			// Sort the items
			l.Sort();

			// Now remove duplicates
			for (int loop = 0; loop < l.Count - 1; loop++)
				if (l[loop].ToString() == l[loop+1].ToString())
					l.RemoveAt(loop--);

			return((string[])l.ToArray(typeof(string)));
		}
		#endregion keyword-specific functions

		#endregion Maintain keywords caches for Advanced Search

		#region Check if a file of folder exists, seriously messing about with file names
		public bool			FileExists(string FileName)
		{
			if (!m_Folder.Exists)
				return(false);
			else
				return(m_Folder.GetFiles(FileName).Length != 0);
		}

		public void			SequenceFiles(string RootName, bool Reverse)
		{
			// This is the manual sorting
			Array.Sort(m_Files);
			// Make sure the the filenames don't conflact
			if (!Reverse)
			{
				for(int loop = 0; loop < m_Files.Length; loop++)
				{
					string Extension = m_Files[loop].Name.Substring(m_Files[loop].Name.LastIndexOf("."));
					Extension = Extension.ToLower();
					m_Files[loop].Name = "Temp____" + loop.ToString("0000") + Extension;
				} // End of For
			} // End of if
			else
			{
				for(int loop = 0; loop < m_Files.Length; loop++)
				{
					int LoopR = m_Files.Length - loop - 1;
					string Extension = m_Files[loop].Name.Substring(m_Files[loop].Name.LastIndexOf("."));
					m_Files[loop].Name = "Temp____" + LoopR.ToString("0000") + Extension;
				} // End of For
				// Then resort again
				Array.Sort(m_Files);
			} // End of else

			// Now give the sorted files there real names
			for (int loop = 0; loop < m_Files.Length; loop++)
			{
				string Extension = m_Files[loop].Name.Substring(m_Files[loop].Name.LastIndexOf("."));

				m_Files[loop].Name = RootName + loop.ToString("0000") + Extension;
			}
		}

		#endregion

		#region Bulk index operations

		#region Replacements
		public int ReplacePerson(string Original, string New)
		{
			// sum all the instances changed
			int sum = 0;
			// get subfolders to replace
			foreach(FolderData Folder in m_SubFolders)
			{
				sum += Folder.ReplacePerson(Original, New);
			}
			// and this folder
			foreach(FileData File in m_Files)
			{
				if (File.IsIndexed)
				{
					string[] People = File.People;
					for (int loop = 0; loop < People.Length; loop++)
						if (People[loop] == Original)
						{
							People[loop] = New;
							File.People = People;
							sum++;
						}
				}
			}
			return(sum);
		}
		public int ReplacePlace(string Original, string New)
		{
			// sum all the instances changed
			int sum = 0;
			// get subfolders to replace
			foreach(FolderData Folder in m_SubFolders)
			{
				sum += Folder.ReplacePlace(Original, New);
			}
			// and this folder
			foreach(FileData File in m_Files)
			{
				if (File.IsIndexed)
				{
					string[] Places = File.Places;
					for (int loop = 0; loop < Places.Length; loop++)
						if (Places[loop] == Original)
						{
							Places[loop] = New;
							File.Places = Places;
							sum++;
						}
				}
			}
			return(sum);
		}
		public int ReplaceCategory(string Original, string New)
		{
			// sum the instances changed
			int sum = 0;
			// get the subfolders to replace
			foreach(FolderData Folder in m_SubFolders)
			{
				sum += Folder.ReplaceCategory(Original, New);
			}

			// then this folder
			foreach(FileData File in m_Files)
			{
				if (File.IsIndexed)
				{
					string[] Categories = File.Categories;
					for (int loop = 0; loop < Categories.Length; loop++)
						if (Categories[loop] == Original)
						{
							Categories[loop] = New;
							File.Categories = Categories;
							sum++;
						}
				}
			}
			return(sum);
		}

		#endregion Replacements

		#endregion Bulk index operations

		#region Save to XML
		// Save just this folder XML
		public void	IndexSave()
		{
			if (m_IsDirty)
			{
				m_PhotoIndex.WriteXml(m_XMLFile, XmlWriteMode.IgnoreSchema);
				m_IsDirty = false;
			}
		}
		
		// Save this folder and subfolders
		public void	IndexAndSubIndexSave()
		{
			// Save this folder
			IndexSave();

			// Work through all subfolders saving
			foreach(FolderData Folder in m_SubFolders)
				Folder.IndexAndSubIndexSave();
		}
		#endregion Save to XML

		#region Delete Index

		// Deletes index and all subindexs for this folder
		public void	DeleteIndex()
		{
			// RIP in Peppers, photoindex file...
			File.Delete(m_XMLFile);

			// Make it invalid
			m_IndexExists = false;
			m_IsDirty = false;

			// Delete all files indexs
			foreach(FileData File in m_Files)
			{
				if (File.IsIndexed)
					File.DeleteIndex();
			}

			// Fire the event
			if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.IndexDeleted));
			m_IsDirty = false;
		}
			

		#endregion Delete Index

		#region Events

		#region Folder Changed Events
		private void FolderChanged(object sender, FolderDataEventArgs e)
		{
			switch(e.Change)
			{
				case FolderDataEventArgs.ChangeTypes.CategoriesCache:
				{
					// Check to see if this is a real change
					if (CacheChanged("Category"))
						// Fire as normal!
						if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.CategoriesCache));
					break;
				} // End of FolderDataEventArgs.ChangeTypes.CategoriesCache change

				case FolderDataEventArgs.ChangeTypes.PeopleCache:
				{
					// Check to see if this is a real change
					if (CacheChanged("Person"))
						// Fire as normal!
						if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.PeopleCache));
					break;
				}

				case FolderDataEventArgs.ChangeTypes.PlacesCache:
				{
					// Check to see if this is a real change
					if (CacheChanged("Place"))
						// Fire as normal!
						if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.PlacesCache));
					break;
				}
			}


		} // End of method
		#endregion Folder Changed Events

		#region File Changed Events

		private void FileChanged(object sender, FileData.FileDataEventArgs e)
		{
			// Coerse sender to a file object
			FileData Ref = (FileData)sender;

			// Switch events
			switch (e.Change)
			{
				case FileData.FileDataEventArgs.ChangeTypes.IndexDeleted:
				{
					// Dirty the index
					m_IsDirty = true;

					// Its people, places and categories may leave the caches
					if (CacheChanged("Person") && DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.PeopleCache));
					if (CacheChanged("Place") && DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.PlacesCache));
					if (CacheChanged("Category") && DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.CategoriesCache));

					// Check to see if the photo actually exists...
					if (!Ref.Exists)
					{
						// Copy and Replace array...
						FileData[] Photos = m_Files;
						m_Files = new FileData[Photos.Length - 1];

						// (shrug) just copy
						int Pos = 0;
						foreach(FileData Photo in Photos)
							if (Photo != Ref)
								m_Files[Pos++] = Photo;

						// Fire events
						if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.FileDeleted, Ref));
					} // End of if
				break;
				} // End of FileData.FileDataEventArgs.ChangeTypes.IndexDeleted changed

				case FileData.FileDataEventArgs.ChangeTypes.IndexAdded:
				{
					// Check to see if the index exists 'globally' in this folder
					if (!m_IndexExists)
					{
						// Indicate that an index now exists
						m_IndexExists = true;

						// Need to save the new index file
						m_IsDirty = true;

						// Fire events
						if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.IndexAdded));
					} // End of if
				break;
				} // End of FileData.FileDataEventArgs.ChangeTypes.IndexAdded changed
				
				case FileData.FileDataEventArgs.ChangeTypes.Comment:
				{
					// Need to save as the folder changed
					m_IsDirty = true;
				break;
				} // End of FileData.FileDataEventArgs.ChangeTypes.Comment changed

				case FileData.FileDataEventArgs.ChangeTypes.Categories:
				{
					// Test to see if the cache has changed
					if (CacheChanged("Category"))
						// Fire events
						if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.CategoriesCache));
					// Need to save as the folder changed
					m_IsDirty = true;
				break;
				}// End of FileData.FileDataEventArgs.ChangeTypes.Categories changed

				case FileData.FileDataEventArgs.ChangeTypes.People:
				{
					// Test to see if the cache has changed
					if (CacheChanged("Person"))
						// Fire events
						if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.PeopleCache));
					// Need to save as the folder changed
					m_IsDirty = true;
				break;
				}// End of FileData.FileDataEventArgs.ChangeTypes.People changed

				case FileData.FileDataEventArgs.ChangeTypes.Places:
				{
					// Test to see if the cache has changed
					if (CacheChanged("Place"))
						// Fire events
						if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.PlacesCache));
					// Need to save as the folder changed
					m_IsDirty = true;
				break;
				}// End of FileData.FileDataEventArgs.ChangeTypes.Places changed

				case FileData.FileDataEventArgs.ChangeTypes.Name:
				{
					if (DataChanged != null) DataChanged(this, new FolderDataEventArgs(FolderDataEventArgs.ChangeTypes.FileName, Ref, e.OldPath));
					// Indexed, need to save as the folder changed
					if (Ref.IsIndexed)
						m_IsDirty = true;
				break;
				}// End of FileData.FileDataEventArgs.ChangeTypes.Name changed
			} // End of switch

		} // End of Event File Changed

		#endregion File Changed Events

		#endregion Events

		// Implement IComparable interface
		public int CompareTo(object obj)
		{
			FolderData Comparer = null;

			try{Comparer = (FolderData)obj;}
			catch {throw new ArgumentException("Comparison object not a valid FolderData", "obj");}

			return (this.m_Folder.Name.CompareTo(Comparer.Name));
		}


	} // End of class
} // End of namespace
