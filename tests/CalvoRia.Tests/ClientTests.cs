/*
 * Tests of the client built by the shared Client fixture, run against the server that the fixture
 * starts. They cover requests signed with the device key, RunSql round trips whose columns are
 * mapped by name, a stored file shown in a modal page, a report returned as a PDF, and the
 * target-sig lookup of an entry. Every class here joins the "client" collection, so all of them
 * share one app, one server and one database, and their tests don't run in parallel. Pages that a
 * test pushes are popped again, so the next test finds the main page on top.
 */
using System.Data;
using CalvoRia.Classes;
using Xunit;

namespace CalvoRia.Tests;

[Collection("client")]
public class ClientTests(Client client)
{
    [Fact]
    public async Task TheAppOpensOnItsMainPageAndItsRequestsAreSignedWithTheDeviceKey()
    {
        Assert.IsType<MainPage>(client.MainPage);
        // BaseCustomPage takes its base URL from App.ServerUrl, which the fixture sets before the
        // app is built. A null Error on select 1 shows the server accepted the request signed with
        // the fixture's device key.
        Assert.Equal(App.ServerUrl, BaseCustomPage.BaseUrl);
        Assert.Null((await BaseCustomPage.GetRunSqlDataSet("select 1")).Error);

        // A second client signed with a key the server doesn't know. The refusal comes back as an
        // error string containing 401, with a null result.
        using var stranger = CalvoRiaClient.GetHttpClient(out _, "another-key", "DEPOT1", "phone", "model");
        stranger.Url = App.ServerUrl + "/api/RunSql";
        var (result, error) = await stranger.PostDataAsync<RunSqlResult>(new StringContent("{\"ReqSql\":\"select 1\"}"));
        Assert.Null(result);
        Assert.Contains("401", error);
    }

    /// <summary>
    /// Target of GetRunSqlData. The select lists nom before id, so both members being filled shows
    /// that columns reach a property or a field by name.
    /// </summary>
    public class User
    {
        public string id { get; set; }
        public string nom; // a field: each column goes to the member of its name, not of its place
    }

    [Fact]
    public async Task ARunSqlRequestComesBackAsTablesOrAsTheServersError()
    {
        var written = await BaseCustomPage.GetRunSqlDataSet("insert into USERS (id, nom) values (@id, @nom)",
            [new("id", "U1"), new("nom", "Dupont")]);
        Assert.Null(written.Error);

        var users = await BaseCustomPage.GetRunSqlData<User>("select nom, id from USERS where id = @id", [new("id", "U1")]);
        Assert.Null(users.Error);
        Assert.Equal(("U1", "Dupont"), (Assert.Single(users.Result).id.Trim(), users.Result[0].nom));

        // Two statements give two tables. The typed call accepts only one, so it returns this
        // message instead of rows.
        var two = await BaseCustomPage.GetRunSqlData<User>("select id from USERS; select nom from USERS");
        Assert.Equal("The query should return one DataTable only!", two.Error);

        // A database error comes back as the Error text, which names the missing table, and Result
        // stays null.
        var wrong = await BaseCustomPage.GetRunSqlDataSet("select nom from NO_SUCH_TABLE");
        Assert.Null(wrong.Result);
        Assert.Contains("NO_SUCH_TABLE", wrong.Error, StringComparison.OrdinalIgnoreCase);
    }

    [Fact]
    public async Task AFileOfTheServerIsDownloadedAndShown()
    {
        // The row is written straight into FILES through SqlClient. filepath holds the folder and
        // filename the name, which together make the path passed to DownloadAndShowFile below.
        var bytes = System.Text.Encoding.UTF8.GetBytes("delivery note");
        using (var connection = new Microsoft.Data.SqlClient.SqlConnection(client.SqlConnectionString))
        using (var insert = new Microsoft.Data.SqlClient.SqlCommand("insert into FILES (filepath, filename, filecontent) values ('\\DOCS\\', 'note 1.txt', @c)", connection))
        {
            insert.Parameters.AddWithValue("@c", bytes);
            connection.Open();
            insert.ExecuteNonQuery();
        }

        // Not awaited here: the task finishes only when the shown page is closed, so the test
        // waits for the modal page first.
        var showing = Dialogs.DownloadAndShowFile(client.MainPage, null, null, "\\DOCS\\note 1.txt");
        Page shown = await client.Modal();
        // The local copy in the app folder has the space of the name replaced by an underscore.
        Assert.Equal("delivery note", File.ReadAllText(Path.Combine(client.AppFolder, "note_1.txt")));
        Assert.Equal("delivery note", Client.Find<Label>(shown).Text);
        ((IMenuItemController)shown.ToolbarItems.Last()).Activate();
        // Activating the last toolbar item closes the viewer, which completes the task with true
        // and empties the modal stack.
        Assert.True(await showing);
        Assert.Empty(client.MainPage.Navigation.ModalStack);
    }
}

/// <summary>
/// A report asked of the server by a page's button: the PDF comes back, is kept in the app's folder
/// and shown.
/// </summary>
[Collection("client")]
public class ReportTests(Client client)
{
    [Fact]
    public async Task AReportComesBackAsAPdfAndIsShown()
    {
        // A new button, so the test can see the dialog disable it while the report is open.
        var button = new Button();
        var descriptor = new ReportFromButtonDescriptor { ReportId = "DELIVERY", Parameters = [new() { Name = "id", Value = "V100" }] };
        Assert.True(await Dialogs.ReportFromButtonAsync(client.MainPage, button, null, descriptor));
        // The call has returned but the report page is still shown, and the button stays disabled.
        Assert.False(button.IsEnabled);

        Page shown = await client.Modal();
        Assert.Equal("DELIVERY", shown.Title);
        // The viewer's Uri is a file name relative to the app folder. Reading with Latin1 maps
        // each byte to one char, so the PDF's text operators can be searched.
        string file = Client.Find<Controls.SqlFileWebView>(shown).Uri;
        string pdf = File.ReadAllText(Path.Combine(client.AppFolder, file), System.Text.Encoding.Latin1);
        Assert.StartsWith("%PDF-", pdf);
        // The parameter's name and value appear in the PDF's text, which shows the parameters
        // reached the server.
        Assert.Contains("(id: V100) Tj", pdf);
        ((IMenuItemController)shown.ToolbarItems.Last()).Activate();
        // Waits for zero modal pages before checking the button, which is enabled again once the
        // viewer is gone.
        await client.Modal(0);
        Assert.True(button.IsEnabled);
    }
}

/// <summary>
/// An entry that finds its record on the server (the target-sig search), as an edit page wires it.
/// </summary>
[Collection("client")]
public class TargetSigTests(Client client)
{
    [Fact]
    public async Task AnItemIsLookedUpByItsKeyAndAnEmptyKeyIsNotSearched()
    {
        // Two keys start with T, so "Ta" matches several records, while A1 matches one.
        Assert.Null((await BaseCustomPage.GetRunSqlDataSet("insert into STOCK (s_id, lib) values ('A1', 'Chair'); insert into STOCK (s_id, lib) values ('T1', 'Table'); insert into STOCK (s_id, lib) values ('T2', 'Tabouret')")).Error);
        var label = new Label { Text = "before" };
        var entry = new Controls.Entry { targetSig = Enums.SigEnum.STOCK, TargetSigLabel = label, TargetSigNotFound = Controls.Entry.TargetSigNotFoundEnum.ToastShortBottom };
        var page = new ContentPage { Content = new VerticalStackLayout { entry, label } };
        await client.MainPage.Navigation.PushAsync(page);

        // An empty key clears the text and the label without a result from the server.
        await entry.OnEditEntryTargetSigCompleted(entry, EventArgs.Empty);
        Assert.Equal("", entry.Text);
        Assert.Equal("", label.Text);

        entry.Text = "A1";
        await entry.OnEditEntryTargetSigCompleted(entry, EventArgs.Empty);
        Assert.Equal(("A1", "Chair"), (entry.Text, label.Text));

        entry.Text = "Ta";
        // Several matches make the entry push a list page, and its task waits for a choice. It is
        // therefore awaited only after the selection below.
        var searching = entry.OnEditEntryTargetSigCompleted(entry, EventArgs.Empty);
        var list = Client.Find<CollectionView>(await client.Modal());
        // Setting SelectedItem on the CollectionView makes the choice. ItemsSource holds
        // RecordDescriptor values, and the one whose Lib is Tabouret is picked.
        list.SelectedItem = ((IEnumerable<Classes.TargetSigResult.RecordDescriptor>)list.ItemsSource).Single(r => r.Lib == "Tabouret");
        await searching;
        Assert.Equal(("T2", "Tabouret"), (entry.Text, label.Text));

        // the page's own condition and its second query, whose tables come back with the record
        entry.TargetSigComplWhere = "lib like 'Tabo%'";
        // The handler adds a second query and its parameters before the search.
        // AfterTargetSigSearch then gets that query's tables in Ds2.
        entry.BeforeTargetSigSearch += (_, e) => (e.ReqSql2, e.Params2) = ("select count(*) as n from STOCK where s_id like @p", new() { ["p"] = "T%" });
        DataSet ds2 = null;
        entry.AfterTargetSigSearch += (_, e) => ds2 = e.Ds2;
        entry.Text = "Ta";
        await entry.OnEditEntryTargetSigCompleted(entry, EventArgs.Empty);
        // With the extra condition only Tabouret matches "Ta", so the record is taken without a
        // list. The second query counts T1 and T2, which gives 2.
        Assert.Equal(("T2", "Tabouret"), (entry.Text, label.Text));
        Assert.Equal(2, Convert.ToInt32(ds2.Tables[0].Rows[0]["n"]));

        // No match clears both the entry and the label. With ToastShortBottom, MessageNotFound is
        // shown as a toast.
        entry.Text = "zz";
        await entry.OnEditEntryTargetSigCompleted(entry, EventArgs.Empty);
        Assert.Equal(("", ""), (entry.Text, label.Text));
        Assert.Equal(entry.MessageNotFound, CommunityToolkit.Maui.Alerts.Toast.Shown.Last());
        // Pops the page pushed above, so the main page is on top again.
        await client.MainPage.Navigation.PopAsync();
    }
}
