using System;
using System.IO;

namespace PhotoIndex
{
	/// <summary>
	/// Data about a Photograph file
	/// </summary>
	/// <remarks>
	/// This class wraps the System.IO.FileInfo in order to provide a custom interface
	/// for presentation of file information
	/// </remarks>
	public class PhotoFile :  Photo.IPhoto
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
			set
			{
			}
		}

		public string FullPath
		{
			get
			{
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
	}
}
