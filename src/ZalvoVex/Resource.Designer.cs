namespace ZalvoVex
{

    /// <summary>
    /// This overrides android resource designer class
    /// </summary>
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
        public Resource() : base() { }
    }
}
