/*
 * Fetches entries from the "Content Library" SharePoint list with the client object model and
 * delivers them as ContentItem lists through DataLoadedEvent. Each list query runs CAML; its
 * callback maps fields to ContentItem and raises the event via the Dispatcher, so handlers run on
 * the UI thread, receiving an empty list when nothing matches. Favorites differ: the user's login
 * is loaded once, a browser function returns favorites XML for it, and the parsed items are sorted
 * by title. The pending result lives in _listItems, so an instance handles one list query at a
 * time.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using Microsoft.SharePoint.Client;

namespace Microsoft.ProductivityHub.SilverlightBookshelf
{
    public partial class SharePointData : UserControl
    {
        private const string _docLibName = "Content Library";

        /// <summary>
        /// Set by QueryListItems and read by the success callbacks; a newer query replaces it even
        /// if an older one has not completed.
        /// </summary>
        private ListItemCollection _listItems = null;

        /// <summary>
        /// Filled by CurrentWebUrl. The URL helpers read this field directly, which works because
        /// every list query reads CurrentWebUrl before its callback runs.
        /// </summary>
        private string _currentWebUrl = null;

        /// <summary>
        /// Cached once requested, so later favorites queries reuse it without another server round
        /// trip.
        /// </summary>
        private User _currentUser = null;

        /// <summary>
        /// Returns the top 20 items averaging above 3, best rated first, with ties ordered by
        /// title.
        /// </summary>
        private string _topRatedItemsCamlQuery =
              @"<View>
                <Query>
                    <OrderBy>
                    <FieldRef Name='AverageRating' Ascending='FALSE'/>
                    <FieldRef Name='Title' Ascending='TRUE'/>
                    </OrderBy>
                  <Where>
                       <Gt><FieldRef Name='AverageRating'/><Value Type='Counter'>3</Value></Gt>
                  </Where>
                </Query>
                <RowLimit>20</RowLimit>
              </View>";

        /// <summary>
        /// Returns up to 100 items flagged as featured content, ordered by title.
        /// </summary>
        private const string _featuredContentItemsCamlQuery =
      @"<View>
                <Query>
                  <OrderBy><FieldRef Name='Title' Ascending='TRUE'/></OrderBy>
                  <Where>
                       <Eq><FieldRef Name='IsFeaturedContent'/><Value Type='Boolean'>1</Value></Eq>
                  </Where>
                </Query>
                <RowLimit>100</RowLimit>
              </View>";

        /// <summary>
        /// Returns videos flagged for the rotator, newest modified first, up to 900; one of them is
        /// later picked at random.
        /// </summary>
        private string _featuredVideoItemsCamlQuery =
              @"<View>
                <Query>
                  <OrderBy><FieldRef Name='Modified' Ascending='FALSE'/></OrderBy>
                  <Where>
                    <And>
                       <Eq><FieldRef Name='IsVideoContent'/><Value Type='Boolean'>1</Value></Eq>
                       <Eq><FieldRef Name='AppearsInRotator'/><Value Type='Boolean'>1</Value></Eq>
                    </And>
                  </Where>
                </Query>
                <RowLimit>900</RowLimit>
              </View>";

        public delegate void DataLoaded(List<ContentItem> contentItems);
        public event DataLoaded DataLoadedEvent;

        private delegate void UserLoaded(User currentUser);
        private event UserLoaded UserLoadedEvent;

        /// <summary>
        /// Read from the application context on first use, and read again for as long as it stays
        /// empty.
        /// </summary>
        public string CurrentWebUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_currentWebUrl))
                {
                    _currentWebUrl = ApplicationContext.Current.Url;
                }
                return _currentWebUrl;
            }
        }

        public void QueryFeaturedContentItems()
        {
            QueryItems(_featuredContentItemsCamlQuery);
        }

        private string GetAbsoluteUrlForIcon(string docIcon)
        {
            // Trailing slashes are trimmed so the format adds exactly one separator; an empty icon
            // name falls back to the generic icon.
            string webUrl = this._currentWebUrl.TrimEnd(new char[] { '/' });

            if (string.IsNullOrEmpty(docIcon))
            {
                return string.Format("{0}/_layouts/images/icgen.gif", webUrl);
            }

            return string.Format("{0}/_layouts/images/ic{1}.gif", webUrl, docIcon);
        }

        private string GetLocalUrlForIcon(string docIcon)
        {
            // An icon maps to a bundled image only when its upper-cased name is in
            // App.SupportedIconNames. For example, "docx" gives ../Images/Icons/icdocx.png if
            // listed, and anything else falls back to icgen.png. The original case of the name is
            // kept in the path.
            if (!string.IsNullOrEmpty(docIcon) && App.SupportedIconNames.Contains(docIcon.ToUpper()))
            {
                return string.Format("../Images/Icons/ic{0}.png", docIcon);
            }
            else
            {
                return "../Images/Icons/icgen.png";
            }
        }

        private string GetAbsoluteUrlForContent(string filename)
        {
            // A missing file name becomes notfound.html, so DocUrl is always a path under
            // ContentLibrary in the current web.
            if (string.IsNullOrEmpty(filename))
            {
                filename = "notfound.html";
            }

            string strCurrentWebUrl = this._currentWebUrl.TrimEnd(new char[] { '/' });

            return string.Format("{0}/ContentLibrary/{1}", strCurrentWebUrl, filename);
        }

        private void OnFailed(object sender, ClientRequestFailedEventArgs e)
        {
            // Runs in the request's failure callback, so the exception surfaces there rather than
            // in the catch block of QueryListItems.
            throw new Exception(e.Message + " " + e.ErrorDetails);
        }

        private void OnSucceeded(object sender, ClientRequestSucceededEventArgs e)
        {

            if (_listItems != null && _listItems.Count > 0)
            {
                // The capacity matches the item count; one ContentItem is built per row, in query
                // order.
                List<ContentItem> resultContents = new List<ContentItem>(_listItems.Count);
                foreach (ListItem item in _listItems)
                {
                    ContentItem content = new ContentItem();
                    content.DocId = item["ID"].ToString();
                    content.Abstract = (string)item["Abstract"];
                    content.Difficulty = (string)item["Difficulty"];
                    content.Title = (string)item["Title"];
                    // Product is a lookup field, so its display text comes from the
                    // FieldLookupValue; an item with no product gets an empty string.
                    content.Product = item["Product"] != null ? ((FieldLookupValue)item["Product"]).LookupValue : string.Empty;
                    content.DocUrl = GetAbsoluteUrlForContent((string)item["FileLeafRef"]);
                    // List results use bundled local icons, whereas the featured video path uses
                    // the site's _layouts icon images.
                    content.IconUrl = GetLocalUrlForIcon((string)item["DocIcon"]);
                    if (item["RatingCount"] != null)
                    {
                        content.NumberOfRatings = Int32.Parse(item["RatingCount"].ToString());
                    }
                    else
                    {
                        content.NumberOfRatings = 0;
                    }
                    if (item["AverageRating"] != null)
                    {
                        // AverageRating is on a five-point scale: 4.5 becomes 0.9, which the
                        // RatingValue setter keeps as is because it is not above 1.
                        Double starRating = Double.Parse(item["AverageRating"].ToString());
                        content.RatingValue = starRating / 5.0d;
                    }
                    else
                    {
                        content.RatingValue = 0.0d;
                    }
                    resultContents.Add(content);
                }
                // Dispatching moves the event onto the UI thread, where handlers set ItemsSource.
                this.Dispatcher.BeginInvoke(DataLoadedEvent, resultContents);
            }
            else
            {
                this.Dispatcher.BeginInvoke(DataLoadedEvent, new List<ContentItem>());
            }
        }

        private void OnFeaturedVideoSucceeded(object sender, ClientRequestSucceededEventArgs e)
        {
            if (_listItems != null && _listItems.Count > 0)
            {
                Random rand = new Random();
                // Next(count) returns a value from 0 to count-1, so any row can be chosen; a new
                // Random is created on each call.
                int randomIndex = rand.Next(_listItems.Count);
                List<ContentItem> resultContents = new List<ContentItem>(1);
                ListItem item = _listItems[randomIndex];
                ContentItem content = new ContentItem();
                content.DocId = item["ID"].ToString();
                content.Abstract = (string)item["Abstract"];
                content.Difficulty = (string)item["Difficulty"];
                content.Title = (string)item["Title"];
                content.Product = item["Product"] != null ? ((FieldLookupValue)item["Product"]).LookupValue : string.Empty;
                content.DocUrl = GetAbsoluteUrlForContent((string)item["FileLeafRef"]);
                content.IconUrl = GetAbsoluteUrlForIcon((string)item["DocIcon"]);
                if (item["RatingCount"] != null)
                {
                    content.NumberOfRatings = Int32.Parse(item["RatingCount"].ToString());
                }
                else
                {
                    content.NumberOfRatings = 0;
                }
                if (item["AverageRating"] != null)
                {
                    Double starRating = Double.Parse(item["AverageRating"].ToString());
                    content.RatingValue = starRating / 5.0d;
                }
                else
                {
                    content.RatingValue = 0.0d;
                }
                resultContents.Add(content);
                this.Dispatcher.BeginInvoke(DataLoadedEvent, resultContents);
            }
            else
            {
                this.Dispatcher.BeginInvoke(DataLoadedEvent, new List<ContentItem>());
            }
        }

        public void QueryTopRatedItems()
        {
            QueryItems(_topRatedItemsCamlQuery);
        }

        public void QueryFeaturedVideo()
        {
            // Uses its own success callback so that only one randomly chosen row is delivered, not
            // the whole result.
            QueryListItems(_featuredVideoItemsCamlQuery, new ClientRequestSucceededEventHandler(OnFeaturedVideoSucceeded));
        }

        private void QueryItems(string camlQuery)
        {
            QueryListItems(camlQuery, new ClientRequestSucceededEventHandler(OnSucceeded));
        }

        private void QueryListItems(string camlQuery, ClientRequestSucceededEventHandler onSucceeded)
        {
            try
            {
                ClientRequestFailedEventHandler onFail = new ClientRequestFailedEventHandler(OnFailed);
                // Creates a new ClientContext for each query. Reading CurrentWebUrl here is what
                // fills _currentWebUrl for the URL helpers called later in the callback.
                ClientContext context = new ClientContext(CurrentWebUrl);
                CamlQuery query = new CamlQuery();
                query.ViewXml = camlQuery;
                _listItems = context.Web.Lists.GetByTitle(_docLibName).GetItems(query);
                context.Load(_listItems);
                // Returns at once, and results arrive in onSucceeded or onFail. The catch block
                // only covers errors raised while building the request.
                context.ExecuteQueryAsync(onSucceeded, onFail);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + " " + e.StackTrace);
            }
        }

        /* ----------------- User ----------------- */
        private void OnGetUserSuccess(object sender, ClientRequestSucceededEventArgs e)
        {
            this.Dispatcher.BeginInvoke(this.UserLoadedEvent, _currentUser);
        }

        private void QueryCurrentUser()
        {
            try
            {
                // Only the first call loads the user, and LoginName is the only property requested
                // because the favorites lookup needs nothing else.
                if (_currentUser == null)
                {
                    ClientRequestSucceededEventHandler onUserSuccess = new ClientRequestSucceededEventHandler(OnGetUserSuccess);
                    ClientRequestFailedEventHandler onFail = new ClientRequestFailedEventHandler(OnFailed);
                    ClientContext context = new ClientContext(CurrentWebUrl);
                    _currentUser = context.Web.CurrentUser;
                    context.Load(_currentUser, ccuser => ccuser.LoginName);
                    context.ExecuteQueryAsync(onUserSuccess, onFail);
                }
                else
                {
                    this.Dispatcher.BeginInvoke(this.UserLoadedEvent, _currentUser);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + " " + e.StackTrace);
            }
        }

        private void SharePointData_UserLoadedEvent(User currentUser)
        {
            if (currentUser != null)
            {
                string hubFunctionName = @"hub2010_FetchFavoritesXmlForSilverlight";
                // A host page function returns the favorites for this login as an XML string; each
                // Favorite element becomes one ContentItem.
                string js = (string)HtmlPage.Window.Invoke(hubFunctionName, currentUser.LoginName);
                var XmlString = new StringReader(js);
                XmlReader reader = XmlReader.Create(XmlString);
                List<ContentItem> resultContents = new List<ContentItem>();

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "Favorite")
                        {
                            resultContents.Add(ParseFavoriteItem(reader.ReadSubtree()));
                        }
                    }
                }
                // Sorted by Title through ContentItem.CompareTo before delivery.
                resultContents.Sort();
                this.Dispatcher.BeginInvoke(DataLoadedEvent, resultContents);
            }
        }

        public void QueryFavorites()
        {
            // Removing the handler before adding it keeps a single subscription, because delegates
            // to the same method on the same target compare equal. Repeated calls therefore do not
            // run the handler more than once per user load.
            this.UserLoadedEvent -= new UserLoaded(SharePointData_UserLoadedEvent);
            this.UserLoadedEvent += new UserLoaded(SharePointData_UserLoadedEvent);
            QueryCurrentUser();
        }

        /// <summary>
        /// Reads the Url and Title elements inside one Favorite; every other field keeps the
        /// ContentItem defaults, such as the 0.5 rating.
        /// </summary>
        private ContentItem ParseFavoriteItem(XmlReader subtree)
        {
            ContentItem item = new ContentItem();
            if (subtree != null)
            {
                while (subtree.Read())
                {
                    if (subtree.Name == "Url")
                    {
                        item.DocUrl = subtree.ReadInnerXml();
                    }
                    if (subtree.Name == "Title")
                    {
                        item.Title = subtree.ReadInnerXml();
                    }
                }
            }
            return item;
        }
    }
}
