/*
 * Models a payload whose value array lists folders, each carrying its id, display name and parent
 * folder id.
 */
using System.Collections.Generic;

namespace ZenvaVia
{
    public class Folder365Collection
    {
        public List<Value> value { get; set; }

        public class Value
        {
            public string parentFolderId { get; set; }
            public string displayName { get; set; }
            public string id { get; set; }
        }
    }
}
