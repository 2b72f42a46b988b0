using System;

namespace VellaTec
{
    /// <summary>
    /// Provides data for the DownloadEnd event.
    /// </summary>
    public class DownloadEndArgs : EventArgs
    {
        /// <summary>
        /// File name to be downloaded.
        /// </summary>
        private string filename;

        /// <summary>
        /// Initializes a new instance of the DownloadEndArgs class.
        /// </summary>
        public DownloadEndArgs()
        {

        }

        /// <summary>
        /// Gets or sets the file name to be downloaded.
        /// </summary>
        public string Filename
        {
            get
            {
                return this.filename;
            }
            // Starts as null; any string, including an empty one, is stored as given.
            set
            {
                this.filename = value;
            }
        }
    }
}
