/*
 * Shows one featured video. At construction it asks its own SharePointData for the rotator videos,
 * binds the single returned item to the template and loads that item's DocUrl into the media
 * player without starting it. Clicks on the player toggle between play and pause, tracked in
 * _isPlaying, which PauseVideo also reads so a host can stop playback. Other clicks navigate the
 * browser to product or video pages under the current site URL, or add the video to favorites
 * through a browser window function and then raise OnFavoritesUpdated.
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
    public partial class FeaturedVideoControl : UserControl
    {
        public event Bookshelf.FavoritesUpdated OnFavoritesUpdated;

        /// <summary>
        /// True only between a Play and the next Pause; it decides which action a player click
        /// takes and which tooltip text is shown.
        /// </summary>
        private bool _isPlaying = false;
        private SharePointData sd = new SharePointData();
        public FeaturedVideoControl()
        {
            InitializeComponent();
            sd.DataLoadedEvent += new SharePointData.DataLoaded(sd_DataLoadedEvent);
            sd.QueryFeaturedVideo();
        }

        private void sd_DataLoadedEvent(System.Collections.Generic.List<ContentItem> contentItems)
        {
            videoContentControl.ItemsSource = contentItems;

            // An empty or null list leaves the player without a source and without the click
            // handler, so playback cannot be toggled.
            if ((contentItems != null) && (contentItems.Count > 0))
            {
                MyPlayer.AutoPlay = false;
                MyPlayer.Source = new Uri(contentItems[0].DocUrl);

                MyPlayer.MouseLeftButtonDown += new MouseButtonEventHandler(MyPlayer_MouseLeftButtonDown);
            }

        }

        public void PauseVideo()
        {
            if (_isPlaying)
            {
                MyPlayer.Pause();
                MyPlayerTooltip.Text = "Click to play video";
                _isPlaying = false;
            }
        }

        private void MyPlayer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_isPlaying)
            {
                MyPlayer.Pause();
                MyPlayerTooltip.Text = "Click to play video";
                _isPlaying = false;
            }
            else
            {
                MyPlayer.Play();
                MyPlayerTooltip.Text = "Click to pause video";
                _isPlaying = true;
            }
        }

        private void Product_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string url = ApplicationContext.Current.Url;
            string productUrlName = ((TextBlock)sender).Text;
            if (!string.IsNullOrEmpty(url))
            {
                // The clicked TextBlock's text becomes the Product query value appended to the
                // site URL.
                string productUrl = url + string.Format(@"/Pages/Product.aspx?Product={0}", productUrlName);
                HtmlPage.Window.Navigate(new Uri(productUrl));
            }
        }

        private void Explore_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string url = ApplicationContext.Current.Url;
            if (!string.IsNullOrEmpty(url))
            {
                string exploreUrl = url + @"/Pages/Videos.aspx";
                HtmlPage.Window.Navigate(new Uri(exploreUrl));
            }
        }

        private void TagFavorite_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string docUrl = (sender as TextBlock).Tag as string;
            string url = ApplicationContext.Current.Url;
            if (!string.IsNullOrEmpty(url))
            {
                HtmlPage.Window.Invoke("hub10_AddFavorite", docUrl);
                // Raised through the dispatcher with this control as the argument, so subscribers
                // run after the current click handling finishes.
                this.Dispatcher.BeginInvoke(this.OnFavoritesUpdated, this);
            }
        }
    }
}
