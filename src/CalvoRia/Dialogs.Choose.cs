/*
 * Shows a modal list of the items in a collection and returns the item the user taps, or
 * default(T) if they cancel with the button or the back button. A TaskCompletionSource links the
 * UI event handlers to the awaiting caller. The page is pushed without awaiting the push, and the
 * method then awaits the source's task. Each handler sets that result only after the modal has
 * been popped.
 */
using MercatorApi;
using CalvoRia.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Media;
using static MercatorApi.Api;

namespace CalvoRia;

public static partial class Dialogs
{
    /// <summary>
    /// valuemember is a binding path resolved against each item. value preselects a row only when
    /// the collection contains it, using Contains equality.
    /// </summary>
    static public async Task<T> Choose<T>(Page parentpage, string text, IEnumerable<T> collection, string valuemember, T value = default)
    {
        var taskCompletionSource = new TaskCompletionSource<T>();

        #region Style
        DataTemplate itemTemplate = new DataTemplate(() =>
        {
            Label lblItem = new()
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 0, 5, 5),
                TextColor = Colors.White
            };

            lblItem.SetBinding(Label.TextProperty, valuemember);

            BoxView boxview = new BoxView
            {
                HeightRequest = 2,
                BackgroundColor = Color.FromArgb("363638"),
                Margin = new Thickness(5, 0, 0, 5)
            };

            VerticalStackLayout vsl = new VerticalStackLayout
            {
                Spacing = 3,
                Margin = new Thickness(0, 0, 0, 3)
            };

            vsl.Add(lblItem);
            vsl.Add(boxview);

            return vsl;
        });

        Label lblText = new Label
        {
            Text = text,
            HorizontalOptions = LayoutOptions.Center,
            FontSize = 16,
            Margin = new Thickness(0, 0, 0, 15),
        };

        CollectionView collectionView = new()
        {
            SelectionMode = SelectionMode.Single,
            HorizontalOptions = LayoutOptions.Fill,
            ItemsSource = collection,
            ItemTemplate = itemTemplate,
            Margin = new Thickness(0, 10, 0, 0)
        };

        // This preselection runs before the SelectionChanged handler is attached, so it cannot
        // close the dialog right away. Cast<object> lets Contains compare against value for any T.
        if (value != null && collection.Cast<object>().Contains(value)) //Permet de checker la value définie dans les paramètres
            collectionView.SelectedItem = value;

        var btnCancel = new Controls.Button
        {
            Text = Iif_langue(ApiLangue, IifLangueEnum.Cancel),
            VerticalOptions = LayoutOptions.End,
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, 10, 0, 10),
            TextColor = Colors.White,
            WidthRequest = 120,
            BackgroundColor = BaseCustomPage.ThemeColor
        };

        EventHandler CancelChoose = async (s, e) =>
        {
            // Disabling both controls blocks a second cancel or selection while the pop is
            // awaited. A second SetResult on the same source would throw.
            btnCancel.IsEnabled = false;
            collectionView.IsEnabled = false;

            await parentpage.Navigation.PopModalAsync();
            taskCompletionSource.SetResult(default);
        };

        btnCancel.Clicked += CancelChoose;

        collectionView.SelectionChanged += async (s, e) =>
        {
            // A cleared selection gives an empty CurrentSelection, which is ignored here.
            if (e.CurrentSelection?.FirstOrDefault() is not null)
            {
                btnCancel.IsEnabled = false;
                collectionView.IsEnabled = false;
                // CurrentSelection holds objects, so the tapped item is converted back to T before
                // it completes the task.
                var retour = (T)Convert.ChangeType(e.CurrentSelection?.FirstOrDefault(), typeof(T));
                await parentpage.Navigation.PopModalAsync();
                taskCompletionSource.SetResult(retour);
            }
        };

        // The prompt and the cancel button size to their content, while the list takes the
        // remaining height between them.
        Grid grid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Auto }
            },
            RowSpacing = 6,
            Padding = new Thickness(25, 10, 25, 0)
        };

        grid.Add(lblText, row: 0, column: 0);
        grid.Add(collectionView, row: 1, column: 0);
        grid.Add(btnCancel, row: 2, column: 0);
        BackButtonPage backButtonPage = new BackButtonPage();
        backButtonPage.Content = grid;
        // Sending the back button to CancelChoose also completes the task with default, so the
        // caller is not left waiting.
        backButtonPage.BackButtonPressed += CancelChoose;

        _ = parentpage.Navigation.PushModalAsync(backButtonPage);
        #endregion

        return await taskCompletionSource.Task;
    }
}
