namespace DotRas
{
    /// <summary>
    /// Specifies the behavior that should be taken when the dialog is opened.
    /// </summary>
    public enum RasDialogStyle : int
    {
        /// <summary>
        /// A new entry is being created.
        /// </summary>
        Create = 0,

        /// <summary>
        /// An existing entry is being edited.
        /// </summary>
        Edit = 1
    }
}
