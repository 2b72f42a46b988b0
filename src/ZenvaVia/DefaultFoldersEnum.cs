namespace ZenvaVia
{
    #region Definition

    public enum DefaultFoldersEnum
    {
        /// <summary>
        /// Folder <b>[6866C8B0]</b> "Deleted Items".
        /// </summary>
        FolderDeletedItems = 3,

        /// <summary>
        /// Folder <b>[40B5BF70]</b> "Outbox".
        /// </summary>
        FolderOutbox = 4,

        /// <summary>
        /// Folder <b>[50DDE2BB]</b> "Sent Items".
        /// </summary>
        FolderSentMail = 5,

        /// <summary>
        /// Folder <b>[9074EB6D]</b> "Inbox".
        /// </summary>
        FolderInbox = 6,

        /// <summary>
        /// Folder <b>[A9A8AF61]</b> "Calendar".
        /// </summary>
        FolderCalendar = 9,

        /// <summary>
        /// Folder <b>[7E4AA11F]</b> "Contacts".
        /// </summary>
        FolderContacts = 10,

        /// <summary>
        /// Folder <b>[7932C7F8]</b> "Journal".
        /// </summary>
        FolderJournal = 11,

        /// <summary>
        /// Folder <b>[3493FF5]</b> "Notes".
        /// </summary>
        FolderNotes = 12,

        /// <summary>
        /// Folder <b>[ADE667D1]</b> "Tasks".
        /// </summary>
        FolderTasks = 13,

        /// <summary>
        /// Folder <b>[C356DA2B]</b> "Drafts".
        /// </summary>
        FolderDrafts = 16,

        /// <summary>
        /// The root for all public folders (IPF.Note)
        /// </summary>
        PublicFoldersAllPublicFolders = 18,

        /// <summary>
        /// Folder <b>[38791521]</b> "Conflicts".
        /// </summary>
        FolderConflicts = 19,

        /// <summary>
        /// Folder <b>[5577FCE2]</b> "Sync Issues".
        /// </summary>
        FolderSyncIssues = 20,

        /// <summary>
        /// Folder <b>[2FC8AF82]</b> "Local Failures".
        /// </summary>
        FolderLocalFailures = 21,

        /// <summary>
        /// Folder <b>[58FDE18F]</b> "Server Failures".
        /// </summary>
        FolderServerFailures = 22,

        /// <summary>
        /// Folder <b>[C89CD8BF]</b> "Junk Email".
        /// </summary>
        FolderJunk = 23,

        /// <summary>
        /// Folder <b>[E71A52FD]</b> "RSS Feeds".
        /// </summary>
        FolderRssFeeds = 25,

        /// <summary>
        /// Folder <b>[53F5ADD1]</b> "To Do".
        /// </summary>
        FolderToDo = 28,

        /// <summary>
        /// Folder <b>[5F525559]</b> "Managed Email".
        /// </summary>
        FolderManagedEmail = 29
    }

    #endregion
}
