using System;

namespace VellaTec
{
    /// <summary>
    /// Provides data for the Close event
    /// </summary>
    public class CloseArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the CloseArgs class.
        /// </summary>
        public CloseArgs()
        {

        }
    }
}
