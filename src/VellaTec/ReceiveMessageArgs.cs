using System;

namespace VellaTec
{
    /// <summary>
    /// Provides data for ReceiveMessage event.
    /// </summary>
    public class ReceiveMessageArgs: EventArgs
    {
        /// <summary>
        /// Received message data.
        /// </summary>
        private string data;

        /// <summary>
        /// Initializes a new instance of the ReceiveMessageArgs class.
        /// </summary>
        public ReceiveMessageArgs()
        {

        }

        /// <summary>
        /// Gets or sets the received message data.
        /// </summary>
        public string Data
        {
            get
            {
                return this.data;
            }
            // Starts as null; the text is stored unparsed, so any format handling is left to the
            // handler.
            set
            {
                this.data = value;
            }
        }
    }
}
