using System.Collections.Generic;
using System.Collections.Specialized;

namespace ZALLELOR.GUI.Control
{
    /// <summary>
    /// Auto scroll for list boxes: while it is on, the last item is scrolled into view whenever
    /// items are added.
    /// </summary>
    public static class ListBox
    {
        private static readonly Dictionary<System.Windows.Controls.ListBox, NotifyCollectionChangedEventHandler> Handlers =
            new Dictionary<System.Windows.Controls.ListBox, NotifyCollectionChangedEventHandler>();

        public static void SetAutoScroll(System.Windows.Controls.ListBox oListBox, bool bAutoScroll)
        {
            INotifyCollectionChanged oItems = oListBox.Items;
            NotifyCollectionChangedEventHandler oHandler;
            if (Handlers.TryGetValue(oListBox, out oHandler))
            {
                oItems.CollectionChanged -= oHandler;
                Handlers.Remove(oListBox);
            }
            if (bAutoScroll)
            {
                oHandler = (s, e) =>
                {
                    if (e.Action == NotifyCollectionChangedAction.Add && oListBox.Items.Count > 0)
                        oListBox.ScrollIntoView(oListBox.Items[oListBox.Items.Count - 1]);
                };
                oItems.CollectionChanged += oHandler;
                Handlers.Add(oListBox, oHandler);
            }
        }
    }
}
