using System;

namespace VellaTec
{
    /// <summary>
    /// Provides data for RecorderChanged event.
    /// </summary>
    public class RecorderChangedArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the RecorderChangedArgs class.
        /// </summary>
        public RecorderChangedArgs()
        {

        }
    }
}
