using System;

namespace VellaTec
{
    /// <summary>
    /// Provides data for BrowserResize event.
    /// </summary>
    public class BrowserResizeEventArgs : EventArgs
    {
        /// <summary>
        /// Width.
        /// </summary>
        private int width = 0;

        /// <summary>
        /// Height.
        /// </summary>
        private int height = 0;

        /// <summary>
        /// For internal use only.
        /// </summary>
        private bool resizeMaximized = false;

        /// <summary>
        /// Initializes a new instance of the BrowserResizeEventArgs class.
        /// </summary>
        public BrowserResizeEventArgs()
        {

        }

        /// <summary>
        /// Gets or sets the new browser window width.
        /// </summary>
        public int Width
        {
            get
            {
                return this.width;
            }
            // Stored as given, with no range check; zero or negative values pass through
            // unchanged.
            set
            {
                this.width = value;
            }
        }

        /// <summary>
        /// Gets or sets the new browser window height.
        /// </summary>
        public int Height
        {
            get
            {
                return this.height;
            }
            // Stays 0 unless set; no check is made against Width or any screen size.
            set
            {
                this.height = value;
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether it is necessary to resize browser.
        /// </summary>
        /// <remarks>
        /// For internal use only.
        /// </remarks>
        public bool ResizeMaximized
        {
            get
            {
                return this.resizeMaximized;
            }
            // Starts false and changes only when something assigns it.
            set
            {
                this.resizeMaximized = value;
            }
        }
    }
}
