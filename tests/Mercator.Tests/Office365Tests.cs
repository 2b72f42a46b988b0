/*
 * Checks the ZenvaVia Office 365 classes against the Microsoft Graph server that the
 * GraphStandInTests base class provides. The constructor puts client credentials into the static
 * OutlookStatic.Office365GraphParams, which every call below reads. Contacts and events are saved
 * and found again by a Mercator id given to Save. To-do tasks are found by their Graph id.
 * OneDrive365 calls take a drive id plus either a path or an item id, and they report failure
 * through a null or false result with the reason in an out string.
 */
using System;
using System.Linq;
using DravaNix;
using Xunit;
using ZenvaVia;

namespace Mercator.Tests
{
    /// <summary>
    /// ZenvaVia's Microsoft Graph side against stubs/Graph.
    /// </summary>
    public sealed class Office365Tests : GraphStandInTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with these credentials;
        /// the refused-token test then replaces them.
        /// </summary>
        public Office365Tests()
        {
            OutlookStatic.Office365GraphParams = new Smtp.SendMailOffice365GraphParameters("client-1", "secret-1", "tenant.example", "shop@example.org");
        }

        [Fact]
        public void A_contact_is_created_updated_found_by_its_mercator_id_and_listed()
        {
            // The first Save with a Mercator id creates the contact, and the second Save with the
            // same id must update that same item, as the equal ids show.
            Contact365 created = new Contact365 { givenName = "Anne", surname = "Dupont" }.Save("CLI-0042");
            Assert.NotNull(created);
            created.companyName = "Dupont SA";
            Contact365 updated = created.Save("CLI-0042");
            Assert.Equal(created.id, updated.id);
            Contact365 found = Contact365.FindByMercatorId("CLI-0042", out string error);
            Assert.Null(error);
            Assert.Equal("Dupont SA", found.companyName);
            // An id with no contact gives null and not an exception.
            Assert.Null(Contact365.FindByMercatorId("CLI-9999", out error));
            Assert.NotNull(Contact365.ListFolders(out error));
            Assert.Null(error);
        }

        [Fact]
        public void An_event_and_a_task_are_saved_and_read_back()
        {
            // Both times are built from UTC values.
            Event365 saved = new Event365 { subject = "Delivery", start = new DateTimeTimeZone365(new DateTime(2026, 12, 21, 9, 0, 0, DateTimeKind.Utc)), end = new DateTimeTimeZone365(new DateTime(2026, 12, 21, 10, 0, 0, DateTimeKind.Utc)) }.Save("ORD-7");
            Assert.NotNull(saved);
            saved.subject = "Delivery (moved)";
            Assert.NotNull(saved.Save("ORD-7"));
            Assert.Equal("Delivery (moved)", Event365.FindByMercatorId("ORD-7", out string error).subject);
            // After two saves of the same event only one event exists, so the second Save updated
            // it rather than adding another.
            Assert.Single(Event365.ListEvents(out error).value);

            // Tasks are saved without a Mercator id and are read back by the id that Graph gave
            // them.
            TodoTask365 task = new TodoTask365 { title = "Call Anne" }.Save();
            Assert.NotNull(task);
            task.title = "Call Anne back";
            Assert.NotNull(task.Save());
            Assert.Equal("Call Anne back", TodoTask365.FindById(task.id, out error).title);
            Assert.Equal(new[] { task.id }, TodoTask365.ListTodoTasks(out error).value.Select(t => t.id).ToArray());
        }

        [Fact]
        public void A_file_goes_up_to_onedrive_and_comes_back()
        {
            byte[] content = { 1, 2, 3, 0xFF };
            // The upload path has no leading slash and the download path has one, and both must
            // reach the same file.
            var uploaded = OneDrive365.UploadFile("drive-1", "Invoices/2026/42.pdf", content, out string error);
            Assert.Null(error);
            Assert.Equal("42.pdf", uploaded.name);
            Assert.Equal(content, OneDrive365.DownloadFile("drive-1", "/Invoices/2026/42.pdf", out error));
            // A missing file gives null content with the reason in error.
            Assert.Null(OneDrive365.DownloadFile("drive-1", "/Invoices/none.pdf", out error));
            Assert.NotNull(error);
        }

        /// <summary>
        /// The listing must gather every page of results, and "sub/e.pdf" makes a sub folder that
        /// shows up as one entry.
        /// </summary>
        [Fact]
        public void A_folder_listing_follows_every_page_and_filters_by_mask()
        {
            foreach (string name in new[] { "a.pdf", "b.txt", "c.pdf", "d.PDF", "sub/e.pdf" })
                Assert.NotNull(OneDrive365.UploadFile("drive-2", "Docs/" + name, new byte[] { 1 }, out string uploadError));
            var all = OneDrive365.GetFolderContent("drive-2", "Docs", out string error);
            Assert.Null(error);
            Assert.Equal(new[] { "a.pdf", "b.txt", "c.pdf", "d.PDF", "sub" }, all.value.Select(v => v.name).ToArray());
            // The mask matches without regard to case (d.PDF is kept), and the sub folder stays
            // whatever the mask.
            Assert.Equal(new[] { "a.pdf", "c.pdf", "d.PDF", "sub" }, OneDrive365.GetFolderContent("drive-2", "Docs", "*.pdf", out error).value.Select(v => v.name).ToArray());
            // The boolean overload keeps only folders.
            Assert.Equal(new[] { "sub" }, OneDrive365.GetFolderContent("drive-2", "Docs", true, out error).value.Select(v => v.name).ToArray());
        }

        [Fact]
        public void Onedrive_folders_are_made_and_a_file_renamed_moved_copied_and_deleted()
        {
            // CreateNestedFolders makes each missing level and returns the deepest one, here "12".
            var month = OneDrive365.CreateNestedFolders("drive-3", "Archive/2026/12", out string error);
            Assert.True(month != null, error);
            Assert.Equal("12", month.name);
            var inbox = OneDrive365.CreateFolderAtRoot("drive-3", "Inbox", out error);
            Assert.NotNull(OneDrive365.UploadFile("drive-3", "Inbox/scan.pdf", new byte[] { 1, 2 }, out error));
            var scan = OneDrive365.FileInfo("drive-3", "Inbox/scan.pdf", out error);
            // A file uploaded by path lands in the folder that CreateFolderAtRoot made.
            Assert.Equal(inbox.id, scan.parentReference.id);
            // Renaming, moving and replacing the content all use the same item id, and the
            // download by the new path proves that all three took effect.
            Assert.True(OneDrive365.RenameItem("drive-3", scan.id, "invoice-42.pdf", out error), error);
            Assert.True(OneDrive365.ChangeParentFolder("drive-3", scan.id, month.id, out error), error);
            Assert.True(OneDrive365.UpdateFileContent("drive-3", scan.id, new byte[] { 3 }, out error), error);
            Assert.Equal(new byte[] { 3 }, OneDrive365.DownloadFile("drive-3", "Archive/2026/12/invoice-42.pdf", out error));
            // The copy goes to Inbox under a new name, and Inbox then holds only the copy because
            // the original was moved out.
            Assert.True(OneDrive365.CopyItem("drive-3", scan.id, new OneDrive365.ChangeRequest(inbox.id) { name = "copy.pdf" }, out error), error);
            Assert.Equal(new[] { "copy.pdf" }, OneDrive365.GetFolderContent("drive-3", "Inbox", out error).value.Select(v => v.name).ToArray());
            // Deleting the month folder also removes the file inside it, but its parent 2026
            // stays, and later calls on the deleted id return false.
            Assert.True(OneDrive365.DeleteItem("drive-3", month.id, out error), error);
            Assert.Null(OneDrive365.FileInfo("drive-3", "Archive/2026/12/invoice-42.pdf", out error));
            Assert.NotNull(OneDrive365.FileInfo("drive-3", "Archive/2026", out error));
            Assert.False(OneDrive365.RenameItem("drive-3", month.id, "gone", out error));
            // the site's libraries are the drives in use
            Assert.Equal("drive-3", OneDrive365.ListDrives(OneDrive365.ListSites(out error).Single().id, out error).Single().id);
        }

        [Fact]
        public void Outlook_over_com_reports_that_it_is_not_there()
        {
            // Web mode is set only for this test and cleared in finally; building
            // OutlookApplication records why the Outlook link could not be made in Api.LastError.
            MercatorApi.Api.IsWeb = true;
            try
            {
                using (var outlook = new OutlookApplication(MercatorApi.ApiLangues.E))
                    Assert.StartsWith("Link with Outlook : Outlook.Application.", MercatorApi.Api.LastError);
            }
            finally
            {
                MercatorApi.Api.IsWeb = false;
            }
        }

        [Fact]
        public void A_refused_token_stops_the_call_with_its_reason()
        {
            // With a wrong secret, Save returns null and the contact's LastError carries the
            // invalid_client code from the token request.
            OutlookStatic.Office365GraphParams = new Smtp.SendMailOffice365GraphParameters("client-3", "wrong", "tenant.example", "shop@example.org");
            Contact365 contact = new Contact365 { givenName = "Nobody" };
            Assert.Null(contact.Save());
            Assert.Contains("invalid_client", contact.LastError);
        }
    }
}
