/*
 * Shows featured content items from SharePoint in a scrollable list and lets the user open an item
 * or tag it as a favorite. The constructor starts a query on a SharePointData instance, and the
 * loaded items become the list's source when its DataLoadedEvent fires. The click handlers read
 * the document URL from the clicked TextBlock's Tag, and they act only when ApplicationContext
 * holds a site URL.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.SharePoint.Client;

namespace Microsoft.ProductivityHub.SilverlightBookshelf
{
    public partial class FeaturedContentControl : UserControl
    {
        public event Bookshelf.FavoritesUpdated OnFavoritesUpdated;

        private SharePointData sd = null;
        public FeaturedContentControl()
        {
            InitializeComponent();
            sd = new SharePointData();
            // The handler is subscribed before the query starts, so it is in place when the items
            // arrive.
            sd.DataLoadedEvent += new SharePointData.DataLoaded(sd_DataLoadedEvent);
            sd.QueryFeaturedContentItems();
        }

        private void sd_DataLoadedEvent(System.Collections.Generic.List<ContentItem> contentItems)
        {
            // The handler detaches after its first delivery, so a later load on sd does not
            // replace these items.
            sd.DataLoadedEvent -= sd_DataLoadedEvent;

            // Populate the featured content control:
            featuredContentControl.ItemsSource = contentItems;
        }

        private void ScrollViewer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel delta is scaled down by integer division: a notch of 120 moves 40 pixels,
            // toward the top when the delta is positive. The branches below keep the result within
            // 0 to ExtentHeight.
            double topOffset = scrollView.VerticalOffset - (e.Delta / 3);
            if (topOffset < 0)
            {
                scrollView.ScrollToVerticalOffset(0);
            }
            else if (topOffset > scrollView.ExtentHeight)
            {
                scrollView.ScrollToVerticalOffset(scrollView.ExtentHeight);
            }
            else
            {
                scrollView.ScrollToVerticalOffset(topOffset);
            }
            // Marking the event handled stops it from going any further up the element tree.
            e.Handled = true;
        }

        private void Title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string docUrl = (sender as TextBlock).Tag as string;
            if (!string.IsNullOrEmpty(docUrl))
            {
                string url = ApplicationContext.Current.Url;
                if (!string.IsNullOrEmpty(url))
                {
                    HtmlPage.Window.Navigate(new Uri(docUrl));
                }
            }
        }

        private void TagFavorite_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string docUrl = (sender as TextBlock).Tag as string;
            string url = ApplicationContext.Current.Url;
            if (!string.IsNullOrEmpty(url))
            {
                // Calls the hosting page's script function, then raises OnFavoritesUpdated later
                // on the UI thread with this control as its argument.
                HtmlPage.Window.Invoke("hub10_AddFavorite", docUrl);
                this.Dispatcher.BeginInvoke(this.OnFavoritesUpdated,this);
            }
        }
    }
}
