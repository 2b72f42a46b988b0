using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ZalvoVex.PlatformMaui
{
    public class RefreshableObservableCollection<T> : ObservableCollection<T>
    {
        public RefreshableObservableCollection() : base()
        {
        }

        public void Refresh()
        {
            // Donaat alle luisteraars mee dat de hele collectie is gewijzigd.
            // Dit dwingt CollectionView om de DataTemplates opnieuw toe te passen.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
