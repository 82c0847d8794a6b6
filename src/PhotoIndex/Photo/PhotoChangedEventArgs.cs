/*
 * Carries a change notice for a photo file or folder. The Types value names the kind of change,
 * and each constructor fills the Folder, File or both that it is given, leaving the rest null. The
 * text variants also hold the changed string or string list; otherwise these keep their Empty
 * defaults. Every constructor calls Validate last, after all of its fields are set.
 */
using System;

namespace PhotoIndex.Photo
{
    public class PhotoChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Public and writable, so a handler can change it after Validate has already run on the
        /// original value.
        /// </summary>
        public Types Type;
        public IFolder Folder = null;
        public IFile File = null;
        private PIString ChangedString = PIString.Empty;
        private PIStringList ChangedStringList = PIStringList.Empty;

        public enum Types
        {
            Added,
            Deleted,
            IndexAdded,
            IndexDeleted,
            Name,
            DataString,
            DataStringList
        };

        public PhotoChangedEventArgs(Types t, IFolder fo)
        {
            Type = t;
            Folder = fo;
            Validate();
        }
        public PhotoChangedEventArgs(Types t, IFile fi)
        {
            Type = t;
            File = fi;
            Validate();
        }
        /// <summary>
        /// Sets only ChangedString; ChangedStringList keeps its Empty default in this case.
        /// </summary>
        public PhotoChangedEventArgs(Types t, IFile fi, PIString s)
        {
            Type = t;
            File = fi;
            ChangedString = s;
            Validate();
        }
        public PhotoChangedEventArgs(Types t, IFile fi, PIStringList sl)
        {
            Type = t;
            File = fi;
            ChangedStringList = sl;
            Validate();
        }
        /// <summary>
        /// The only constructor that sets both Folder and File; each of the others leaves one of
        /// them null.
        /// </summary>
        public PhotoChangedEventArgs(Types t, IFolder fo, IFile fi)
        {
            Type = t;
            Folder = fo;
            File = fi;
            Validate();
        }

        private void Validate()
        {
            switch (Type)
            {
                case Types.Added:
                case Types.Deleted:
                    break;
                case Types.IndexAdded:
                case Types.IndexDeleted:
                    break;
                case Types.Name:
                    break;
                case Types.DataString:
                case Types.DataStringList:
                    break;
            }
        }
    }
}
