/*
 * Defines the exception raised for photo, file and index faults, carrying an internal path beside
 * the message so a handler can tell which item failed. Both constructors pass the message to
 * Exception, and the second also passes the wrapped cause. Both store the path, and Path returns
 * it unchanged.
 */
using System;

namespace PhotoIndex.Photo
{
    /// <summary>
    /// Errors and exceptions that are thrown related to the photo, the file, or the index.
    /// </summary>
    public class PhotoException : Exception
    {
        /// <summary>
        /// Starts as an empty string, but the constructors overwrite it with whatever is passed, so
        /// Path returns null if null was given.
        /// </summary>
        private string m_Path = "";

        /// <summary>
        /// Construct a PhotoException associated with a path.
        /// </summary>
        /// <param name="Path">An internal path.</param>
        /// <param name="Message">The reason for the Exception.</param>
        public PhotoException(string Path, string Message)
            : base(Message)
        {
            m_Path = Path;
        }
        /// <summary>
        /// Construct a PhotoException associated with a path that wraps an underlying
        /// exception.
        /// </summary>
        /// <param name="Path">An internal path.</param>
        /// <param name="Message">The reason for the Exception.</param>
        /// <param name="InnerException">The wrapped exception.</param>
        public PhotoException(string Path, string Message, Exception InnerException)
            : base(Message, InnerException)
        {
            m_Path = Path;
        }


        /// <summary>
        /// Gets the internal path
        /// </summary>
        public string Path { get { return m_Path; } }
    }
}
