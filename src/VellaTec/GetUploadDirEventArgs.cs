using System;

namespace VellaTec
{
    /// <summary>
    /// Provides data for the GetUploadDir event.
    /// </summary>
    public class GetUploadDirEventArgs : EventArgs
    {
        /// <summary>
        /// Path to upload directory.
        /// </summary>
        private string directory;

        /// <summary>
        /// Flag which shows if the event was handled.
        /// </summary>
        private bool handled = false;

        /// <summary>
        /// Initializes a new instance of the GetUploadDirEventArgs class.
        /// </summary>
        public GetUploadDirEventArgs()
        {

        }

        /// <summary>
        /// Gets or sets the path to upload directory.
        /// </summary>
        public string Directory
        {
            get
            {
                return this.directory;
            }
            // Starts as null; no check is made that the path exists or is not empty.
            set
            {
                this.directory = value;
            }
        }

        /// <summary>
        /// Gets or sets the flag which shows if the event was handled.
        /// </summary>
        public bool Handled
        {
            get
            {
                return this.handled;
            }
            // Starts false; stays false unless a handler sets it.
            set
            {
                this.handled = value;
            }
        }
    }
}
