namespace ZenroFen
{
    /// <summary>
    /// Interfata pentru ce primim in LinesEditor
    /// </summary>
    public interface ILinesEditorReadOnlyColumn
    {
        /// <summary>
        /// Textul
        /// </summary>
        string Text { get; } 
    }
}
