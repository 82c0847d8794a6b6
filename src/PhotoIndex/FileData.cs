/*
 * Wraps one photo file in a folder, together with its optional row in the photo index dataset. A
 * file built from a row is indexed. A file built from a bare name gets a row only when a comment,
 * person, place or category is first set, through EnsureRowExists. People, places and categories
 * are read from child rows through relations named "Photo_" plus the table name, and they stay
 * cached until they are set or the index is deleted. Each edit raises DataChanged with its kind of
 * change, and Matches and CompareTo let callers filter and sort files.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace PhotoIndex
{
	/// <summary>
	/// Summary description for FileData.
	/// </summary>
	public class FileData : IComparable
	{
		private PhotoIndex.PhotoRow m_PhotoRow = null;
		private string m_Name = "";
		private FolderData m_Parent = null;
		private PhotoIndex m_PhotoIndex = null;
		/// <summary>
		/// These caches are filled lazily by the getters. Null means not yet read, and an empty
		/// array means read with no values.
		/// </summary>
		private string [] m_People = null;
		private string [] m_Places = null;
		private string [] m_Categories = null;

		public FileData(FolderData Parent,PhotoIndex ParamPhotoIndex, PhotoIndex.PhotoRow r)
		{
			// Normal pre-indexed files
			m_PhotoRow = r;
			m_Parent = Parent;
			m_PhotoIndex = ParamPhotoIndex;
			m_Name = r.File;
		}

		public FileData(FolderData Parent,PhotoIndex ParamPhotoIndex, string FileName)
		{
			//  Files unknown by the index
			m_Name = FileName;
			m_PhotoIndex = ParamPhotoIndex;
			m_Parent = Parent;
		}

		public bool IsIndexed
		{
			get
			{
				// If theres a PhotoRow associated w/ this FileData instance that means its currently indexed
				return !(m_PhotoRow == null);
			}
		}

		public bool Exists
		{
			get
			{
				return m_Parent.FileExists(Name);
			}
		}

		public string Name
		{
			get
			{
				return m_Name;
			}
			set 
			{
				if (value == this.m_Name)
					// Same name -- do nothing
					return;

				// save relative path for change event
				string rel = RelativePath;

				// Rename the file
				FileInfo fi = new FileInfo(FilePath);
				// MoveTo throws if the target name already exists, and it does so before the row
				// and m_Name change, so both stay in step with the file on disk.
				fi.MoveTo(m_Parent.FullPath + @"\" + value);

				// update m_PhotoRow
				if (m_PhotoRow != null)
					m_PhotoRow.File = value;

				// Set the Name field for this instance
				m_Name = value;

				// Notify everyone in the change
				if (DataChanged != null)
					DataChanged(this,new FileDataEventArgs(FileData.FileDataEventArgs.ChangeTypes.Name,rel));

			}
		}

		public string [] People
		{
			get 
			{
				// The first read fetches the child rows of relation "Photo_Person". Later reads
				// return the same array until the setter or DeleteIndex clears it.
				if (m_People == null)
					m_People = this.GetOptionStringValues("Person");
				return m_People;
			}
			set 
			{
				// clear cache
				m_People = null;
				this.SetOptionStringValues("Person",value,FileData.FileDataEventArgs.ChangeTypes.People);
			}
		}

		public string [] Places
		{
			get 
			{
				if (m_Places == null)
					m_Places = this.GetOptionStringValues("Place");
				return m_Places;
			}
			set 
			{
				// clear cache
				m_Places = null;
				this.SetOptionStringValues("Place",value,FileData.FileDataEventArgs.ChangeTypes.Places);
			}
		}

		public string [] Categories
		{
			get 
			{
				if (m_Categories == null)
					m_Categories = this.GetOptionStringValues("Category");
				return m_Categories;
			}
			set 
			{
				// clear cache
				m_Categories = null;
				this.SetOptionStringValues("Category",value,FileData.FileDataEventArgs.ChangeTypes.Categories);
			}
		}

		public string Comment
		{
			get 
			{
				if (this.m_PhotoRow != null)
					return this.m_PhotoRow.Comment;
				else
					return "";
			}
			set 
			{
				// An unindexed file given an empty comment stays unindexed. Any other value
				// creates the row first, which raises IndexAdded before Comment.
				if (m_PhotoRow == null && value.Length == 0)
					// Not a row, so exit
					return;

				// Make sure there is a row to work with
				this.EnsureRowExists();

				// Only do something if the comments are different
				if (m_PhotoRow.Comment != value)
				{
					m_PhotoRow.Comment = value;

					// inform everyone of the change
					if (this.DataChanged != null)
						DataChanged(this,new FileDataEventArgs(FileData.FileDataEventArgs.ChangeTypes.Comment));
				}
			}
		}

		public string FilePath
		{
			get
			{
				return m_Parent.FullPath + Path.DirectorySeparatorChar + Name;
			}
		}

		public string RelativePath 
		{
			get
			{
				return m_Parent.RelativePath + @"\" + Name;
			}
		}

		public System.Drawing.Image GetImage()
		{
			// Image.FromFile keeps the file open until the returned image is disposed, so renaming
			// this file fails while a caller still holds the image.
			return Image.FromFile(FilePath);
		}

		/// <summary>
		/// Only the index row and the cached values are removed. The file on disk stays, and
		/// IsIndexed becomes false.
		/// </summary>
		public void DeleteIndex()
		{
			// Remove the PhotoIndex row
			this.m_PhotoIndex.Photo.RemovePhotoRow(this.m_PhotoRow);

			// Clear the local reference
			this.m_PhotoRow = null;

			// Clear cache
			this.m_People = null;
			this.m_Places = null;
			this.m_Categories = null;

			// Notify everyone of the change
			if (this.DataChanged != null)
				DataChanged(this,new FileDataEventArgs(FileData.FileDataEventArgs.ChangeTypes.IndexDeleted));
		}

		/// <summary>
		/// Search criteria for Matches. Each list has its own MatchType, and the two text fields
		/// are ignored while they are empty.
		/// </summary>
		public class Description 
		{
			public enum MatchType
			{
				All,
				Any,
				Exact
			}
			public string [] People = new string[0];
			public Description.MatchType PeopleMatch = Description.MatchType.All;
			public string [] Places = new string[0];
			public Description.MatchType PlacesMatch = Description.MatchType.All;
			public string [] Categories = new string[0];
			public Description.MatchType CategoriesMatch = Description.MatchType.All;
			public string CommentContains = "";
			public string AnyContains = "";

			public Description() {}
		}

		/// <summary>
		/// For people, places and categories in turn, counts how many of the file's values equal a
		/// criteria value, using a case-sensitive test, then applies that list's MatchType. The
		/// first group that fails returns false.
		/// </summary>
		public bool Matches(Description d)
		{
			// Make sure the file described by d matches us.

			// Find out if we need to match "contains" fields
			int AnyMatches = 0;
			int found =0 ;

			// match people
			found =0 ;
			foreach (string p in this.People)
			{
				foreach (string dp in d.People)
				{
					if (dp == p)
						found++;
				}
				// check against "contains"
				if (d.AnyContains.Length > 0 && p.ToLower().IndexOf(d.AnyContains.ToLower())!= -1)
					AnyMatches ++;
			}
			// Example with criteria {Ann, Bob} and a file with {Ann}: found is 1, so Any passes,
			// All fails because 1 < 2, and Exact fails. With an empty criteria list, All always
			// passes, Any always fails, and Exact passes only for a file with no values.
			switch (d.PeopleMatch)
			{
				case Description.MatchType.Any:
					if (found == 0)
						return false;
					break;
				case Description.MatchType.All:
					if (found < d.People.Length)
						return false;
					break;
				case Description.MatchType.Exact:
					if ((found != d.People.Length) || (found != this.People.Length))
						return false;
					break;
			}
			// match place
			found=0;
			foreach (string p in this.Places)
			{
				foreach (string dp in d.Places)
				{
					if (dp == p)
						found++;
				}
				// check against "contains"
				if (d.AnyContains.Length > 0 && p.ToLower().IndexOf(d.AnyContains.ToLower())!= -1)
					AnyMatches ++;
			}
			switch (d.PlacesMatch)
			{
				case Description.MatchType.Any:
					if (found == 0)
						return false;
					break;
				case Description.MatchType.All:
					if (found < d.Places.Length)
						return false;
					break;
				case Description.MatchType.Exact:
					if ((found != d.Places.Length) || (found !=this.Places.Length))
						return false;
					break;
			}
			// match category
			found =0;
			foreach (string p in this.Categories)
			{
				foreach (string dp in d.Categories)
				{
					if (dp == p)
						found++;
				}
				// check against "contains"
				if (d.AnyContains.Length > 0 && p.ToLower().IndexOf(d.AnyContains.ToLower())!= -1)
					AnyMatches ++;
			}
			switch (d.CategoriesMatch)
			{
				case Description.MatchType.Any:
					if (found == 0)
						return false;
					break;
				case Description.MatchType.All:
					if (found < d.Categories.Length)
						return false;
					break;
				case Description.MatchType.Exact:
					if ((found != d.Categories.Length) || (found != this.Categories.Length))
						return false;
					break;
			}
			// match comment
			if (d.CommentContains != "" && this.Comment.ToLower().IndexOf(d.CommentContains.ToLower()) == -1)
				return false;
			// AnyContains is a case-insensitive substring test over every person, place and
			// category, the comment and the name. One hit anywhere is enough.
			if (d.AnyContains.Length > 0 && this.Comment.ToLower().IndexOf(d.AnyContains.ToLower()) != -1)
				AnyMatches ++;

			// match file name
			if (d.AnyContains.Length > 0 && this.Name.ToLower().IndexOf(d.AnyContains.ToLower()) != -1)
				AnyMatches ++;

			// If any Contains search fails, fail
			if (d.AnyContains.Length> 0 && AnyMatches==0)
				return false;

			return true;
		}

		/// <summary>
		/// Raised after each change is applied, so handlers see the new state. For a rename,
		/// OldPath holds the previous relative path.
		/// </summary>
		public event FileDataChangedEventHandler DataChanged;

		#region "Private Methods"
		private void EnsureRowExists()
		{
			// Create a row if one does not already exist
			if (this.m_PhotoRow == null)
			{
				// The new row has this file name and an empty comment.
				m_PhotoRow = m_PhotoIndex.Photo.AddPhotoRow(this.m_Name,"");

				if (DataChanged != null)
					DataChanged(this,new FileDataEventArgs(FileData.FileDataEventArgs.ChangeTypes.IndexAdded));
			}
		}

		/// <summary>
		/// Name is the child table name. For example, "Place" reads relation "Photo_Place" and
		/// column "Place_Column", in child-row order.
		/// </summary>
		private string [] GetOptionStringValues(string Name)
		{
			string [] ret = null;

			// if m_PhotoRow is null, there are no option strings 
			if (m_PhotoRow == null)
				ret = new string[0];
			else
			{
				// get the child rows associated w/ the PhotoRow

				DataRow [] rows = m_PhotoRow.GetChildRows("Photo_" + Name);
				ret = new string[rows.Length];
				for (int i=0;i<rows.Length;i++)
				{
					ret[i] = rows[i][Name+"_Column"].ToString();
				}
			}
			return ret;
		}

		/// <summary>
		/// Brings the child rows in line with values in two passes: it removes rows whose value is
		/// missing from values, then adds each value that has no row. Example: old {A, B} and new
		/// {B, C} removes A, adds C and raises one EvChange event, while identical lists raise
		/// none.
		/// </summary>
		private void SetOptionStringValues(string Name, string [] values, FileData.FileDataEventArgs.ChangeTypes EvChange)
		{
			bool HadChanges = false;
			if (m_PhotoRow == null && values.Length == 0)
				// Not a row, so exit
				return;

			// Make sure the row exists
			this.EnsureRowExists();

			// Get the Child Rows
			DataRow [] rows = m_PhotoRow.GetChildRows("Photo_" + Name);

			// search to see if the old values are found in the new values
			bool found = false;
			foreach (DataRow r in rows)
			{
				found = false;
				foreach (string v in values)
				{
					if (v == r[Name+"_Column"].ToString())
						found = true;
				}
				if (!found)
				{
					this.m_PhotoIndex.Tables[Name].Rows.Remove(r);
					HadChanges = true;
				}
			}

			// Get the Child Rows again, because the collection may have changed
			rows = m_PhotoRow.GetChildRows("Photo_" + Name);

			// search to see if the new values are found in the old values, and add them in if needed
			found = false;
			// rows is not refreshed inside this loop, so a value repeated in values gets one new
			// row for each repetition.
			foreach (string v in values)
			{
				found = false;
				foreach (DataRow r in rows)
				{
					if (v == r[Name+"_Column"].ToString())
						found = true;
				}
				if (!found)
				{
					// The item array fills the child table's columns in order: the value first,
					// then the parent's Photo_Id as the link.
					this.m_PhotoIndex.Tables[Name].Rows.Add(new object [] {v,m_PhotoRow["Photo_Id"]});
					HadChanges = true;
				}
			}

			// Notify everyone of the change, if needed
			if (HadChanges && this.DataChanged != null)
				DataChanged(this,new FileDataEventArgs(EvChange));
		}
		#endregion

		#region IComparable Members
		/// <summary>
		/// Orders files by name with the culture-sensitive string CompareTo, so sorting FileData
		/// objects sorts them by file name. An argument that is not a FileData raises
		/// ArgumentException.
		/// </summary>
		public int CompareTo(object obj)
		{
			FileData OtherObject=null;
			try 
			{
				OtherObject = (FileData) obj;
			}
			catch
			{
				throw new ArgumentException("Comparison object not a valid FileData","obj");
			}
			return m_Name.CompareTo(OtherObject.m_Name);
		}

		#endregion

		#region "FileData Event Classes"
		public class FileDataEventArgs : EventArgs
		{
			public enum ChangeTypes
			{
				IndexAdded,
				IndexDeleted,
				Comment,
				People,
				Places,
				Categories,
				Name
			}
			public ChangeTypes Change;
			public string OldPath = null;

			public FileDataEventArgs(ChangeTypes ParamChange)
			{
				this.Change = ParamChange;
			}
			/// <summary>
			/// Only Name changes carry an old path, and any other change type passed here throws.
			/// </summary>
			public FileDataEventArgs(ChangeTypes ParamChange, string ParamOldPath)
			{
				// Make sure we aren't allowing bad event args
				if (ParamChange != ChangeTypes.Name)
					throw(new Exception("Invalid Parameters"));

				this.OldPath = ParamOldPath;
				this.Change = ParamChange;
			}
		}

		public delegate void FileDataChangedEventHandler(object sender,FileDataEventArgs e);
		#endregion
	}
}
