/*
 * The typed DataSet that holds one folder's index, saved as the folder's PhotoIndex.xml. Photo has
 * one row per indexed file, and Person, Place and Category each hold {value, Photo_Id} child rows
 * under the relations Photo_Person, Photo_Place and Photo_Category.
 */
using System;
using System.Collections;
using System.Data;

namespace PhotoIndex
{
	/// <summary>
	/// Index data of one photo folder.
	/// </summary>
	public class PhotoIndex : DataSet
	{
		private PhotoDataTable m_Photo;

		#region Construction

		public PhotoIndex()
		{
			DataSetName = "PhotoIndex";
			m_Photo = new PhotoDataTable();
			Tables.Add(m_Photo);

			// The child tables fill their columns in the order {value, Photo_Id}
			foreach(string Name in new string[] {"Person", "Place", "Category"})
			{
				DataTable Child = Tables.Add(Name);
				Child.Columns.Add(Name + "_Column", typeof(string));
				Child.Columns.Add("Photo_Id", typeof(int));
				Relations.Add("Photo_" + Name, m_Photo.Columns["Photo_Id"], Child.Columns["Photo_Id"]);
			}
		}

		#endregion

		public PhotoDataTable Photo
		{
			get
			{
				return m_Photo;
			}
		}

		#region Photo table

		public class PhotoDataTable : DataTable, IEnumerable
		{
			public PhotoDataTable() : base("Photo")
			{
				DataColumn Id = Columns.Add("Photo_Id", typeof(int));
				Id.AutoIncrement = true;
				Id.Unique = true;
				Columns.Add("File", typeof(string));
				Columns.Add("Comment", typeof(string));
			}

			public int Count
			{
				get
				{
					return Rows.Count;
				}
			}

			public IEnumerator GetEnumerator()
			{
				return Rows.GetEnumerator();
			}

			public PhotoRow AddPhotoRow(string File, string Comment)
			{
				PhotoRow r = (PhotoRow)NewRow();
				r.File = File;
				r.Comment = Comment;
				Rows.Add(r);
				return r;
			}

			public void RemovePhotoRow(PhotoRow row)
			{
				// The child rows go for good, so no deleted row stays behind in them
				foreach(DataRelation Relation in ChildRelations)
					foreach(DataRow Child in row.GetChildRows(Relation))
						Child.Table.Rows.Remove(Child);
				Rows.Remove(row);
			}

			protected override Type GetRowType()
			{
				return typeof(PhotoRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new PhotoRow(builder);
			}
		}

		public class PhotoRow : DataRow
		{
			internal PhotoRow(DataRowBuilder rb) : base(rb)
			{
			}

			public string File
			{
				get
				{
					return this["File"].ToString();
				}
				set
				{
					this["File"] = value;
				}
			}

			public string Comment
			{
				get
				{
					return this["Comment"].ToString();
				}
				set
				{
					this["Comment"] = value;
				}
			}
		}

		#endregion
	}
}
