/*
 * Defines contracts for photo items. IPhoto gives name, location and index state plus a Changed
 * event. IFolder and IFile read and write metadata through indexers keyed by enum: a single string
 * for PIString and a string array for PIStringList. IFolder also lists child folders and files and
 * summarizes their index state.
 */
namespace PhotoIndex.Photo
{
    public enum PIString
    {
        Empty,
        Comment
    }

    public enum PIStringList
    {
        Empty,
        Person,
        Place,
        Category
    }

    public interface IPhoto
    {
        string Name { get; set; }
        string FullPath { get; }
        string Path { get; }
        IPhoto Parent { get; }
        bool IsReadOnly { get; }
        bool IsIndexed { get; }
        bool IsIndexDirty { get; }
        bool IsReal { get; }
        event PhotoChangedEventHandler Changed;
    }

    /// <summary>
    /// Handlers return bool; with several subscribers, invoking the event yields only the last
    /// handler's result.
    /// </summary>
    public delegate bool PhotoChangedEventHandler(object sender, PhotoChangedEventArgs e);

    public interface IFolder
    {
        IFolder[] Folders { get; }
        IFile[] Files { get; }
        bool IsAccessible { get; }
        void Refresh();
        bool AllIndexed { get; }
        bool AnyIndexDirty { get; }
        bool AnyReadOnly { get; }

        string[] this[PIStringList l] { get; set; }
        string this[PIString s] { get; set; }
    }

    public interface IFile
    {
        string[] this[PIStringList l] { get; set; }
        string this[PIString s] { get; set; }
    }

}
