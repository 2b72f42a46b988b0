/*
 * Shows a list of files on a modal page where the user can read each one, delete one, or delete
 * all of them. The array passed in is copied into an observable collection bound to the collection
 * view, so removing an entry after its file is deleted updates the list at once. The toolbar item
 * and the back button both pop the modal.
 */
using MercatorApi;
using CalvoRia;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Text;

namespace ZalvoVex.PlatformMaui.Views;

public partial class ErrorsPage : BackButtonPage
{
    private readonly ObservableCollection<FileInfo> data;

    public ErrorsPage(FileInfo[] fileInfos)
    {
        InitializeComponent();

        Title = MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Fehler", "Errors", "Fouten", "Erreurs");
        btnDeleteAll.Text = MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Alle löschen", "Delete all", "Alles verwijderen", "Tout supprimer");

        // Deletions change only this collection, not the caller's array.
        data = new(fileInfos);
        collectionView.ItemsSource = data;

        ToolbarItem tlbDelete = new() { IconImageSource = "clear.png" };
        tlbDelete.Clicked += OnCloseClicked;

        BackButtonPressed += OnCloseClicked;
        ToolbarItems.Add(tlbDelete);
    }

    private async void OnCloseClicked(object? s, EventArgs a)
    {
        await Navigation.PopModalAsync();
    }

    private async void OnDeleteAllClicked(object? sender, EventArgs e)
    {
        // Disabled first so a second run can't start while the confirmation or deletions are
        // awaited; the finally block re-enables it on every exit, including the early returns.
        btnDeleteAll.IsEnabled = false;

        try
        {
            if (data.Count == 0) return;

            var ok = await Dialogs.AnswerYesNo(this, MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Möchten Sie wirklich alle Fehler löschen?", "Do you really want to delete all errors?", "Wilt U zeker alle fouten verwijderen?", "Voulez-vous vraiment supprimer toutes les erreurs ?"));
            if (!ok) return;

            // Iterates a snapshot because removing from the collection while enumerating it would
            // throw. A file that fails to delete stays listed, its error is shown, and the loop
            // goes on.
            var arr = data.ToArray();
            foreach (var fi in arr)
            {
                try
                {
                    fi.Delete();
                    data.Remove(fi);
                }
                catch (Exception ex)
                {
                    await Dialogs.Stop(this, ex.Message);
                }
            }
        }
        finally
        {
            btnDeleteAll.IsEnabled = true;
        }
    }

    private void OnImageTapped(object sender, EventArgs e)
    {
        var img = (Image)sender;
        // The tapped image's binding context is its row's file, so only that one file is removed.
        if (img.BindingContext is FileInfo fi)
        {
            try
            {
                fi.Delete();
                data.Remove(fi);
            }
            catch (Exception ex)
            {
                Dialogs.Stop(this, ex.Message);
            }
        }
    }

    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var selectedItem = e.CurrentSelection?.FirstOrDefault();
        if (selectedItem is not null)
        {
            var fi = (FileInfo)e.CurrentSelection!.FirstOrDefault()!;
            await Dialogs.ShowLargeString(this, fi.Name, MercatorApi.Api.FileToStr(fi.FullName, Encoding.UTF8), false, true);

            // Clearing the selection lets the same file be tapped again to reopen it.
            collectionView.SelectedItem = null; // optional: Auswahl zurücksetzen
        }
    }
}
