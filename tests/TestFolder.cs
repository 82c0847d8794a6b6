/*
 * A temporary root folder of small photo files for the tests; it is deleted on Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using PhotoIndex;

namespace PhotoIndex.Tests
{
	public sealed class TestFolder : IDisposable
	{
		public readonly string Root;

		public TestFolder(params string[] Files)
		{
			Root = Path.Combine(Path.GetTempPath(), "PhotoIndexTest" + Guid.NewGuid().ToString("N"), "Root");
			Directory.CreateDirectory(Root);
			foreach (string f in Files)
				Add(f);
		}

		// Writes a small JPEG, or a few plain bytes for any other file type
		public string Add(string RelativeFile)
		{
			string p = Path.Combine(Root, RelativeFile);
			Directory.CreateDirectory(Path.GetDirectoryName(p));
			if (p.EndsWith(".jpg"))
				using (Bitmap b = new Bitmap(40, 30))
					b.Save(p, ImageFormat.Jpeg);
			else
				File.WriteAllBytes(p, new byte[] { 1, 2, 3 });
			return p;
		}

		public string PathOf(string RelativeFile)
		{
			return Path.Combine(Root, RelativeFile);
		}

		public FolderData Load(params string[] Extensions)
		{
			return new FolderData(Root, Extensions.Length == 0 ? new string[] { "*.jpg" } : Extensions, null);
		}

		public static FileData FileOf(FolderData Folder, string Name)
		{
			return Folder.Files.Single(f => f.Name == Name);
		}

		public void Dispose()
		{
			foreach (string f in Directory.GetFiles(Path.GetDirectoryName(Root), "*", SearchOption.AllDirectories))
				File.SetAttributes(f, FileAttributes.Normal);
			Directory.Delete(Path.GetDirectoryName(Root), true);
		}
	}
}
