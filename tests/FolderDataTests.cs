/*
 * The photo index jobs through FolderData and FileData as MainForm joins them, on temporary folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using PhotoIndex;

namespace PhotoIndex.Tests
{
	/// <summary>
	/// Each test builds a throwaway tree with TestFolder, which is disposed when the test ends. It
	/// loads the tree into a FolderData with t.Load(), changes it through FileData and FolderData,
	/// then checks the objects in memory and, after another Load, what reached the disk.
	/// </summary>
	public class FolderDataTests
	{
		#region Comment, lists, save and reload

		/// <summary>
		/// Only a.jpg gets values. b.jpg is checked after the reload as well, so saving one photo's
		/// info must leave the other photos of the folder unindexed.
		/// </summary>
		[Fact]
		public void SavedIndexIsReadBackByANewFolderData()
		{
			using (TestFolder t = new TestFolder("a.jpg", "b.jpg"))
			{
				FolderData Folder = t.Load();
				TestFolder.FileOf(Folder, "a.jpg").Comment = "Beach";
				TestFolder.FileOf(Folder, "a.jpg").People = new string[] { "Ann", "Bob" };
				Folder.IndexSave();

				// A second t.Load() builds a new FolderData, so these checks see only what
				// IndexSave wrote to PhotoIndex.xml and nothing left in memory.
				FileData Again = TestFolder.FileOf(t.Load(), "a.jpg");
				Assert.True(Again.IsIndexed);
				Assert.Equal("Beach", Again.Comment);
				Assert.Equal(new string[] { "Ann", "Bob" }, Again.People);
				Assert.False(TestFolder.FileOf(t.Load(), "b.jpg").IsIndexed);
			}
		}

		/// <summary>
		/// The comment goes on a photo in Sub only. Sub turns IndexDirty, while the root reports
		/// IndexOrSubIndexDirty but not IndexDirty, so dirtiness is kept per folder and only summed
		/// up the tree.
		/// </summary>
		[Fact]
		public void CommentIndexesAPhotoAndSaveWritesEachDirtyFolder()
		{
			using (TestFolder t = new TestFolder("a.jpg", "Sub/c.jpg"))
			{
				FolderData Root = t.Load();
				FileData c = TestFolder.FileOf(Root.SubFolders[0], "c.jpg");
				c.Comment = "Hill";
				Assert.True(c.IsIndexed);
				Assert.True(Root.SubFolders[0].IndexDirty);
				Assert.True(Root.IndexOrSubIndexDirty);
				Assert.False(Root.IndexDirty);

				Root.IndexAndSubIndexSave();
				Assert.False(Root.IndexOrSubIndexDirty);
				// Nothing in the root itself changed, so IndexAndSubIndexSave writes no index file
				// there while it does write Sub's.
				Assert.False(File.Exists(t.PathOf("PhotoIndex.xml")));
				Assert.Equal("Hill", TestFolder.FileOf(t.Load().SubFolders[0], "c.jpg").Comment);
			}
		}

		/// <summary>
		/// An empty comment and empty lists on a photo that has no info must not count as a change.
		/// The photo stays unindexed, the folder stays clean, and a save creates no file.
		/// </summary>
		[Fact]
		public void EmptyValuesLeaveAnUnindexedPhotoUnindexed()
		{
			using (TestFolder t = new TestFolder("a.jpg"))
			{
				FolderData Folder = t.Load();
				FileData a = TestFolder.FileOf(Folder, "a.jpg");
				a.Comment = "";
				a.People = new string[0];
				a.Places = new string[0];
				a.Categories = new string[0];

				Assert.False(a.IsIndexed);
				Assert.False(Folder.IndexDirty);
				Folder.IndexAndSubIndexSave();
				Assert.False(File.Exists(t.PathOf("PhotoIndex.xml")));
			}
		}

		/// <summary>
		/// The second People assignment must replace the first rather than add to it, so Ann is
		/// gone both in memory and after the reload. b.jpg also gets people, so a.jpg's list is
		/// read out of a table that holds another photo's rows.
		/// </summary>
		[Fact]
		public void SettingAListReplacesItAlsoAfterReload()
		{
			using (TestFolder t = new TestFolder("a.jpg", "b.jpg"))
			{
				FolderData Folder = t.Load();
				FileData a = TestFolder.FileOf(Folder, "a.jpg");
				a.People = new string[] { "Ann", "Bob" };
				a.People = new string[] { "Bob", "Cid" };
				a.Places = new string[] { "Rome" };
				a.Categories = new string[] { "Trip" };
				TestFolder.FileOf(Folder, "b.jpg").People = new string[] { "Dan" };
				// The lists are compared after sorting because these checks do not depend on the
				// order in which People comes back.
				Assert.Equal(new string[] { "Bob", "Cid" }, a.People.OrderBy(s => s));
				Folder.IndexSave();

				FileData Again = TestFolder.FileOf(t.Load(), "a.jpg");
				Assert.Equal(new string[] { "Bob", "Cid" }, Again.People.OrderBy(s => s));
				Assert.Equal(new string[] { "Rome" }, Again.Places);
				Assert.Equal(new string[] { "Trip" }, Again.Categories);
			}
		}

		/// <summary>
		/// b.jpg is indexed only after a.jpg's info has been saved and read back. The final load
		/// must still give each photo its own list, with b's value neither landing on a.jpg nor
		/// replacing Ann.
		/// </summary>
		[Fact]
		public void APhotoIndexedAfterALoadKeepsItsOwnValues()
		{
			using (TestFolder t = new TestFolder("a.jpg", "b.jpg"))
			{
				FolderData Folder = t.Load();
				TestFolder.FileOf(Folder, "a.jpg").People = new string[] { "Ann" };
				Folder.IndexSave();

				Folder = t.Load();
				TestFolder.FileOf(Folder, "b.jpg").People = new string[] { "Bob" };
				Folder.IndexSave();

				Folder = t.Load();
				Assert.Equal(new string[] { "Ann" }, TestFolder.FileOf(Folder, "a.jpg").People);
				Assert.Equal(new string[] { "Bob" }, TestFolder.FileOf(Folder, "b.jpg").People);
			}
		}

		/// <summary>
		/// Root holds a.jpg and Sub/c.jpg, and Other is a second, separate root. GetAllPeople on a
		/// folder includes its subfolders and returns each value once, sorted: {Cid, Ann} and {Ann,
		/// Bob} give Ann, Bob, Cid. The static overloads cover an array of roots.
		/// </summary>
		[Fact]
		public void GetAllValuesListEachOnceSortedAndFollowChanges()
		{
			using (TestFolder t = new TestFolder("a.jpg", "Sub/c.jpg"))
			using (TestFolder Other = new TestFolder("d.jpg"))
			{
				FolderData Root = t.Load();
				FolderData OtherRoot = Other.Load();
				TestFolder.FileOf(Root, "a.jpg").People = new string[] { "Cid", "Ann" };
				TestFolder.FileOf(Root.SubFolders[0], "c.jpg").People = new string[] { "Ann", "Bob" };
				TestFolder.FileOf(OtherRoot, "d.jpg").People = new string[] { "Eve" };
				TestFolder.FileOf(Root, "a.jpg").Places = new string[] { "Rome" };
				TestFolder.FileOf(Root, "a.jpg").Categories = new string[] { "Trip" };
				Assert.Equal(new string[] { "Ann", "Bob", "Cid" }, Root.GetAllPeople());
				Assert.Equal(new string[] { "Rome" }, Root.GetAllPlaces());
				Assert.Equal(new string[] { "Trip" }, FolderData.GetAllCategories(new FolderData[] { Root, OtherRoot }));

				// After c.jpg's people are replaced by Dan, no photo has Bob any more, so he drops
				// out: Ann, Cid, Dan. Across both roots the list also gains Eve.
				TestFolder.FileOf(Root.SubFolders[0], "c.jpg").People = new string[] { "Dan" };
				Assert.Equal(new string[] { "Ann", "Cid", "Dan" }, Root.GetAllPeople());
				Assert.Equal(new string[] { "Ann", "Cid", "Dan", "Eve" }, FolderData.GetAllPeople(new FolderData[] { Root, OtherRoot }));
			}
		}

		#endregion

		#region Delete info

		/// <summary>
		/// DeleteIndex on one photo unindexes it and empties its lists. The folder-wide people,
		/// places and categories lose its values, even through the parent root.
		/// </summary>
		[Fact]
		public void DeleteInfoOnAPhotoUnindexesItAndDropsItsValues()
		{
			using (TestFolder t = new TestFolder("a.jpg", "Sub/c.jpg"))
			{
				FolderData Root = t.Load();
				FileData c = TestFolder.FileOf(Root.SubFolders[0], "c.jpg");
				c.People = new string[] { "Ann" };
				c.Places = new string[] { "Rome" };
				c.Categories = new string[] { "Trip" };
				Assert.Equal(new string[] { "Ann" }, Root.GetAllPeople());

				c.DeleteIndex();
				Assert.False(c.IsIndexed);
				Assert.Empty(c.People);
				Assert.Empty(Root.GetAllPeople());
				Assert.Empty(Root.GetAllPlaces());
				Assert.Empty(FolderData.GetAllCategories(new FolderData[] { Root }));
			}
		}

		/// <summary>
		/// b.jpg is deleted from disk after its info was saved, so the reload keeps an entry for it
		/// whose Exists is false.
		/// </summary>
		[Fact]
		public void DeleteInfoOnAFolderDeletesItsIndexFile()
		{
			using (TestFolder t = new TestFolder("a.jpg", "b.jpg"))
			{
				FolderData Folder = t.Load();
				TestFolder.FileOf(Folder, "a.jpg").Comment = "One";
				TestFolder.FileOf(Folder, "b.jpg").Comment = "Two";
				Folder.IndexSave();
				File.Delete(t.PathOf("b.jpg"));

				Folder = t.Load();
				Assert.False(TestFolder.FileOf(Folder, "b.jpg").Exists);
				// Folder.DeleteIndex removes the index file and drops the entry for the missing
				// b.jpg. It leaves a.jpg listed but unindexed, and the folder clean.
				Folder.DeleteIndex();

				Assert.False(File.Exists(t.PathOf("PhotoIndex.xml")));
				Assert.Equal(new string[] { "a.jpg" }, Folder.Files.Select(f => f.Name));
				Assert.False(Folder.Files[0].IsIndexed);
				Assert.False(Folder.IndexDirty);
			}
		}

		#endregion

		#region Rename and sequence

		/// <summary>
		/// Setting Name renames the file on disk. The comment follows the file, and the folder
		/// turns dirty so the new name reaches the index on save.
		/// </summary>
		[Fact]
		public void RenamingAPhotoMovesTheFileAndItsInfo()
		{
			using (TestFolder t = new TestFolder("a.jpg"))
			{
				FolderData Folder = t.Load();
				FileData a = TestFolder.FileOf(Folder, "a.jpg");
				a.Comment = "Beach";
				a.Name = "beach.jpg";
				Assert.True(File.Exists(t.PathOf("beach.jpg")));
				Assert.False(File.Exists(t.PathOf("a.jpg")));
				Assert.True(Folder.IndexDirty);
				Folder.IndexSave();

				Assert.Equal("Beach", TestFolder.FileOf(t.Load(), "beach.jpg").Comment);
			}
		}

		/// <summary>
		/// Renaming a.jpg onto the existing b.jpg throws IOException. a.jpg keeps its name, its
		/// file and its comment, and b.jpg does not pick up a.jpg's info.
		/// </summary>
		[Fact]
		public void RenamingAPhotoOntoAnExistingNameFailsAndChangesNothing()
		{
			using (TestFolder t = new TestFolder("a.jpg", "b.jpg"))
			{
				FolderData Folder = t.Load();
				FileData a = TestFolder.FileOf(Folder, "a.jpg");
				a.Comment = "Beach";
				Assert.Throws<IOException>(() => a.Name = "b.jpg");

				Assert.Equal("a.jpg", a.Name);
				Assert.True(File.Exists(t.PathOf("a.jpg")));
				Folder.IndexSave();
				Assert.Equal("Beach", TestFolder.FileOf(t.Load(), "a.jpg").Comment);
				Assert.False(TestFolder.FileOf(t.Load(), "b.jpg").IsIndexed);
			}
		}

		/// <summary>
		/// Setting a FolderData's Name moves the directory. The same object then saves into the new
		/// place, and its subfolder Deep is reached at the new path as well.
		/// </summary>
		[Fact]
		public void RenamingAFolderMovesItAndItsIndex()
		{
			using (TestFolder t = new TestFolder("Sub/c.jpg", "Sub/Deep/d.jpg"))
			{
				FolderData Root = t.Load();
				FolderData Sub = Root.SubFolders[0];
				Sub.Name = "Moved";
				Assert.Equal("Moved", Sub.Name);
				Assert.True(Directory.Exists(t.PathOf("Moved")));
				Assert.False(Directory.Exists(t.PathOf("Sub")));

				TestFolder.FileOf(Sub, "c.jpg").Comment = "Hill";
				Sub.IndexSave();
				Assert.True(File.Exists(t.PathOf("Moved/PhotoIndex.xml")));
				Assert.Equal("Hill", TestFolder.FileOf(t.Load().SubFolders[0], "c.jpg").Comment);

				// Its subfolders moved with it
				FileData d = TestFolder.FileOf(Sub.SubFolders[0], "d.jpg");
				Assert.True(d.Exists);
				d.Comment = "Deep";
				Root.IndexAndSubIndexSave();
				Assert.True(File.Exists(t.PathOf("Moved/Deep/PhotoIndex.xml")));
			}
		}

		/// <summary>
		/// The files are created as b, a, c, but the renaming goes by name: a→Trip_0000.jpg,
		/// b→Trip_0001.jpg, c→Trip_0002.jpg. The prefix is followed by four digits and the old
		/// extension. a.jpg's comment and c.jpg's people move with their files, and b stays
		/// unindexed.
		/// </summary>
		[Fact]
		public void SequenceFilesRenamesInNameOrderAndInfoFollows()
		{
			using (TestFolder t = new TestFolder("b.jpg", "a.jpg", "c.jpg"))
			{
				FolderData Folder = t.Load();
				TestFolder.FileOf(Folder, "a.jpg").Comment = "first";
				TestFolder.FileOf(Folder, "c.jpg").People = new string[] { "Cid" };
				Folder.SequenceFiles("Trip_", false);

				Assert.Equal(new string[] { "Trip_0000.jpg", "Trip_0001.jpg", "Trip_0002.jpg" },
					Directory.GetFiles(t.Root).Select(Path.GetFileName).OrderBy(s => s));
				Folder.IndexSave();
				Folder = t.Load();
				Assert.Equal("first", TestFolder.FileOf(Folder, "Trip_0000.jpg").Comment);
				Assert.False(TestFolder.FileOf(Folder, "Trip_0001.jpg").IsIndexed);
				Assert.Equal(new string[] { "Cid" }, TestFolder.FileOf(Folder, "Trip_0002.jpg").People);
			}
		}

		#endregion

		#region Replace

		/// <summary>
		/// ReplacePerson returns the number of photos it changed, counting subfolders: Ann is on
		/// a.jpg and Sub/c.jpg, so 2. Once Trip is replaced, a second ReplaceCategory finds nothing
		/// and returns 0.
		/// </summary>
		[Fact]
		public void ReplaceChangesEveryIndexedPhotoAndCountsThem()
		{
			using (TestFolder t = new TestFolder("a.jpg", "b.jpg", "Sub/c.jpg"))
			{
				FolderData Root = t.Load();
				TestFolder.FileOf(Root, "a.jpg").People = new string[] { "Ann", "Bob" };
				TestFolder.FileOf(Root.SubFolders[0], "c.jpg").People = new string[] { "Ann" };
				TestFolder.FileOf(Root, "b.jpg").Places = new string[] { "Rome" };
				TestFolder.FileOf(Root, "b.jpg").Categories = new string[] { "Trip" };

				Assert.Equal(2, Root.ReplacePerson("Ann", "Anna"));
				Assert.Equal(new string[] { "Anna", "Bob" }, TestFolder.FileOf(Root, "a.jpg").People.OrderBy(s => s));
				Assert.Equal(new string[] { "Anna" }, TestFolder.FileOf(Root.SubFolders[0], "c.jpg").People);
				Assert.Equal(new string[] { "Anna", "Bob" }, Root.GetAllPeople());
				Assert.Equal(1, Root.ReplacePlace("Rome", "Roma"));
				Assert.Equal(new string[] { "Roma" }, TestFolder.FileOf(Root, "b.jpg").Places);
				Assert.Equal(1, Root.ReplaceCategory("Trip", "Tour"));
				Assert.Equal(0, Root.ReplaceCategory("Trip", "Tour"));
				Assert.Equal(new string[] { "Tour" }, TestFolder.FileOf(Root, "b.jpg").Categories);
			}
		}

		#endregion

		#region Refresh

		/// <summary>
		/// Loading with *.jpg and *.mov makes d.mov count while e.txt matches neither pattern and
		/// raises nothing. a.jpg had no info, so it goes with FileDeleted. b.jpg had a comment, so
		/// it stays, with Exists false and its comment kept, and raises no event. Old and New give
		/// FolderDeleted and FolderAdded.
		/// </summary>
		[Fact]
		public void RefreshFollowsTheDiskAndRaisesEvents()
		{
			using (TestFolder t = new TestFolder("a.jpg", "b.jpg", "Old/c.jpg"))
			{
				FolderData Root = t.Load("*.jpg", "*.mov");
				TestFolder.FileOf(Root, "b.jpg").Comment = "kept";
				List<string> Events = new List<string>();
				Root.DataChanged += delegate(object s, FolderData.FolderDataEventArgs e)
				{
					// Each event is written as its Change and then the file's name, or the
					// folder's name when File is null.
					Events.Add(e.Change + " " + (e.File != null ? e.File.Name : e.Folder.Name));
				};

				File.Delete(t.PathOf("a.jpg"));
				File.Delete(t.PathOf("b.jpg"));
				Directory.Delete(t.PathOf("Old"), true);
				t.Add("d.mov");
				t.Add("e.txt");
				t.Add("New/f.jpg");
				Root.Refresh(new string[] { "*.jpg", "*.mov" });

				// The events are sorted before the comparison, so their order is not part of what
				// is checked.
				Assert.Equal(new string[] { "FileAdded d.mov", "FileDeleted a.jpg", "FolderAdded New", "FolderDeleted Old" }, Events.OrderBy(s => s));
				Assert.Equal(new string[] { "b.jpg", "d.mov" }, Root.Files.Select(f => f.Name));
				Assert.False(TestFolder.FileOf(Root, "b.jpg").Exists);
				Assert.Equal("kept", TestFolder.FileOf(Root, "b.jpg").Comment);
				Assert.Equal(new string[] { "f.jpg" }, Root.SubFolders.Single().Files.Select(f => f.Name));
			}
		}

		#endregion

		#region Search rules

		/// <summary>
		/// Builds a blank Description, lets the caller set only the criteria under test, and asks
		/// the file whether it matches.
		/// </summary>
		private static bool Matches(FileData File, Action<FileData.Description> Set)
		{
			FileData.Description d = new FileData.Description();
			Set(d);
			return File.Matches(d);
		}

		/// <summary>
		/// The photo has a comment, two people and one place, and no categories. The category
		/// checks below rely on that empty list.
		/// </summary>
		private static void WithPhoto(Action<FileData> Test)
		{
			using (TestFolder t = new TestFolder("a.jpg"))
			{
				FileData a = TestFolder.FileOf(t.Load(), "a.jpg");
				a.Comment = "Sunny Beach";
				a.People = new string[] { "Ann", "Bob" };
				a.Places = new string[] { "Rome" };
				Test(a);
			}
		}

		/// <summary>
		/// With PeopleMatch left unset, every listed person must be on the photo, so Ann passes and
		/// Ann+Cid fails. Any needs one in common. Exact needs the same set in any order. The
		/// comparison is case-sensitive, so "ann" fails.
		/// </summary>
		[Fact]
		public void PeopleMatchAllAnyAndExact()
		{
			WithPhoto(a =>
			{
				Assert.True(Matches(a, d => d.People = new string[] { "Ann" }));
				Assert.False(Matches(a, d => d.People = new string[] { "Ann", "Cid" }));
				Assert.True(Matches(a, d => { d.People = new string[] { "Cid", "Bob" }; d.PeopleMatch = FileData.Description.MatchType.Any; }));
				Assert.False(Matches(a, d => { d.People = new string[] { "Cid" }; d.PeopleMatch = FileData.Description.MatchType.Any; }));
				Assert.True(Matches(a, d => { d.People = new string[] { "Bob", "Ann" }; d.PeopleMatch = FileData.Description.MatchType.Exact; }));
				Assert.False(Matches(a, d => { d.People = new string[] { "Ann" }; d.PeopleMatch = FileData.Description.MatchType.Exact; }));
				Assert.False(Matches(a, d => d.People = new string[] { "ann" }));
			});
		}

		[Fact]
		public void PlacesAndCategoriesMatchTheirOwnLists()
		{
			WithPhoto(a =>
			{
				Assert.True(Matches(a, d => { d.Places = new string[] { "Rome" }; d.PlacesMatch = FileData.Description.MatchType.Exact; }));
				Assert.False(Matches(a, d => { d.Places = new string[] { "Oslo" }; d.PlacesMatch = FileData.Description.MatchType.Any; }));
				Assert.False(Matches(a, d => d.Places = new string[] { "Rome", "Oslo" }));
				// With Categories left unset, Exact matches a photo that has none, while Any finds
				// nothing in common and fails.
				Assert.True(Matches(a, d => d.CategoriesMatch = FileData.Description.MatchType.Exact));
				Assert.False(Matches(a, d => d.Categories = new string[] { "Trip" }));
				Assert.False(Matches(a, d => d.CategoriesMatch = FileData.Description.MatchType.Any));
			});
		}

		/// <summary>
		/// CommentContains and AnyContains ignore case. AnyContains searches the comment, people,
		/// places and file name, as "a.j" shows. Criteria combine so that all must hold: "ann"
		/// matches, but "snow" in the comment does not, so the whole fails.
		/// </summary>
		[Fact]
		public void CommentAndAnyFieldContainIgnoreCase()
		{
			WithPhoto(a =>
			{
				Assert.True(Matches(a, d => d.CommentContains = "beach"));
				Assert.False(Matches(a, d => d.CommentContains = "snow"));
				Assert.True(Matches(a, d => d.AnyContains = "SUNNY"));
				Assert.True(Matches(a, d => d.AnyContains = "bo"));
				Assert.True(Matches(a, d => d.AnyContains = "rom"));
				Assert.True(Matches(a, d => d.AnyContains = "a.j"));
				Assert.False(Matches(a, d => d.AnyContains = "zzz"));
				Assert.False(Matches(a, d => { d.AnyContains = "ann"; d.CommentContains = "snow"; }));
			});
		}

		#endregion

		#region Read-only

		/// <summary>
		/// Only Locked's index file is made read-only after the save. On a fresh load that folder
		/// alone reports IsReadOnly; Indexed, with a writable file, and the root, with no file, do
		/// not.
		/// </summary>
		[Fact]
		public void AFolderIsReadOnlyWhenItsIndexFileCannotBeWritten()
		{
			using (TestFolder t = new TestFolder("a.jpg", "Indexed/b.jpg", "Locked/c.jpg"))
			{
				FolderData Root = t.Load();
				TestFolder.FileOf(Root.SubFolders[0], "b.jpg").Comment = "x";
				TestFolder.FileOf(Root.SubFolders[1], "c.jpg").Comment = "y";
				Root.IndexAndSubIndexSave();
				File.SetAttributes(t.PathOf("Locked/PhotoIndex.xml"), FileAttributes.ReadOnly);

				Root = t.Load();
				Assert.False(Root.IsReadOnly);
				Assert.False(Root.SubFolders[0].IsReadOnly);
				Assert.True(Root.SubFolders[1].IsReadOnly);
			}
		}

		#endregion
	}
}
