/*
 * Presents one photo file as a photo item whose path, read-only and dirty state come from its
 * parent folder, and whose text and list values live in a shared PhotoIndex data set. Values are
 * found by scanning the index's Photo table for the row whose File matches this file's name. Reads
 * give empty results when there is no such row, while writes create the row first and then raise
 * Changed.
 */
using System;
using System.IO;
using System.Data;

namespace PhotoIndex
{
	/// <summary>
	/// Data about a Photograph file
	/// </summary>
	/// <remarks>
	/// This class wraps the System.IO.FileInfo in order to provide a custom interface
	/// for presentation of file information
	/// </remarks>
	public class PhotoFile :  Photo.IPhoto, Photo.IFile
	{
		private FileInfo m_FileInfo;
		private Photo.IPhoto m_Parent;
		private PhotoIndex m_PhotoIndex;

		#region ClassConstruction

		public PhotoFile(FileInfo file, Photo.IPhoto Parent, PhotoIndex Index, Photo.PhotoChangedEventHandler EventHandler)
		{
			m_FileInfo = file;
			m_Parent = Parent;
			m_PhotoIndex = Index;
			// The handler is subscribed before the Added event below, so it sees this file's
			// creation.
			Changed += EventHandler;
			FireChanged(new Photo.PhotoChangedEventArgs(Photo.PhotoChangedEventArgs.Types.Added, this));
		}

		#endregion

		#region Events

		private Photo.PhotoChangedEventHandler PhotoChanged;
		private void FireChanged(Photo.PhotoChangedEventArgs e)
		{
			if(PhotoChanged != null)
				PhotoChanged(this, e);
		}

		#endregion



		#region PhotoInterface

		public string Name
		{
			get
			{
				return m_FileInfo.Name;
			}
			// The setter ignores the value; the name always comes from the FileInfo.
			set
			{
			}
		}

		public string FullPath
		{
			get
			{
				// For example, parent "C:\Pics" and name "a.jpg" give "C:\Pics\a.jpg".
				return m_Parent.FullPath + "\\" + Name;
			}
		}
		public string Path
		{
			get
			{
				return m_Parent.Path + "\\" + Name;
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
				return m_Parent.IsReadOnly;
			}
		}
		public bool IsIndexed
		{
			get
			{
				return false;
			}
		}
		public bool IsIndexDirty
		{
			get
			{
				return m_Parent.IsIndexDirty;
			}
		}
		public bool IsReal
		{
			get
			{
				return m_FileInfo.Exists;
			}
		}

		public event Photo.PhotoChangedEventHandler  Changed
		{
			add
			{PhotoChanged += value;}
			remove
			{PhotoChanged -= value;}
		}
		#endregion

		#region FileInterface

		//Our row in the index, or null while we are not indexed
		private PhotoIndex.PhotoRow Row
		{
			get
			{
				// Linear scan on name only; the first matching row wins.
				foreach(PhotoIndex.PhotoRow r in m_PhotoIndex.Photo)
					if(r.File == Name)
						return r;
				return null;
			}
		}

		private PhotoIndex.PhotoRow EnsureRow()
		{
			PhotoIndex.PhotoRow r = Row;
			// A new row gets this file's name and an empty second value.
			return (r != null) ? r : m_PhotoIndex.Photo.AddPhotoRow(Name, "");
		}

		public string this[Photo.PIString s]
		{
			get
			{
				PhotoIndex.PhotoRow r = Row;
				// The column name is the enum member's name, so a member Caption reads column
				// "Caption".
				return (r == null) ? "" : r[s.ToString()].ToString();
			}
			set
			{
				EnsureRow()[s.ToString()] = value;
				FireChanged(new Photo.PhotoChangedEventArgs(Photo.PhotoChangedEventArgs.Types.DataString, this, s));
			}
		}

		public string[] this[Photo.PIStringList l]
		{
			get
			{
				PhotoIndex.PhotoRow r = Row;
				if(r == null)
					return new string[0];
				// Children come through relation "Photo_" plus the list name, each holding its
				// value in column list name plus "_Column".
				DataRow[] rows = r.GetChildRows("Photo_" + l);
				string[] values = new string[rows.Length];
				for(int i = 0; i < rows.Length; i++)
					values[i] = rows[i][l + "_Column"].ToString();
				return values;
			}
			set
			{
				PhotoIndex.PhotoRow r = EnsureRow();
				// Old children are removed first, so setting replaces the list instead of
				// appending to it.
				foreach(DataRow child in r.GetChildRows("Photo_" + l))
					child.Table.Rows.Remove(child);
				foreach(string v in value)
					m_PhotoIndex.Tables[l.ToString()].Rows.Add(new object[] {v, r["Photo_Id"]});
				FireChanged(new Photo.PhotoChangedEventArgs(Photo.PhotoChangedEventArgs.Types.DataStringList, this, l));
			}
		}
		#endregion
	}
}
