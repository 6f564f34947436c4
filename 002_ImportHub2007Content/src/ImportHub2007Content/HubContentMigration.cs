using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;

using Microsoft.SharePoint.Client;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Publishing;
using Microsoft.SharePoint.Publishing.Fields;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Client.Utilities;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace ImportHub2007Content{
    partial class Importer
    {
        private Dictionary<string, string> _availableProductsInTarget;
        private StreamWriter _logFile;

        // URL to SPFarm that contains the Productivity Hub site.
        private string _targetUrl = "";

        // Constructor
        public Importer(StreamWriter logFile)
        {
            if (logFile == null)
            {
                throw new ArgumentNullException("logFile");
            }

            _logFile = logFile;
        }

        public string TargetUrl
        {
            get { return _targetUrl; }
            set { _targetUrl = value; }
        }

        /// <summary>
        /// 1. Load Products from file and verify validity agains target (ensure that needed products are imported)
        /// </summary>
        private void LoadFiles()
        {
            // Resolved against the current working directory, not the executable's folder.
            string exportedPath = Path.Combine(Directory.GetCurrentDirectory(), @"Hub2007Exported/");
            FileStream fs = null;
            XmlSerializer xmlSerializer = null;

            // Each file has its own try block. A products failure returns early, so forums,
            // coaches and content are skipped. Any other failure is only logged, and the next file
            // is still loaded.
            try
            {
                Log("Loading products data from file...");

                string productsFile = exportedPath + @"ProductsList/ProductsListMetadata.xml";
                fs = new FileStream(productsFile, FileMode.Open);
                xmlSerializer = new XmlSerializer(typeof(List<Product>));
                List<Product> productItems = (xmlSerializer.Deserialize(fs)) as List<Product>;
                fs.Close();

                Log("Products File loaded. Starting products import...");

                // Perform the product import
                ImportProductList(productItems);
            }
            catch (Exception ex)
            {
                Log("Unexpected error processing Product metadata xml" + ex.Message + ex.StackTrace);
                return;
            }

            try
            {
                Log("Loading forums data from file...");
                Console.WriteLine("Loading forums data from file...");

                string forumsFile = exportedPath + @"Forums/ForumsMetadata.xml";
                fs = new FileStream(forumsFile, FileMode.Open);
                xmlSerializer = new XmlSerializer(typeof(List<ForumDiscussionItem>));
                List<ForumDiscussionItem> forumsItems = (xmlSerializer.Deserialize(fs)) as List<ForumDiscussionItem>;
                fs.Close();

                Log("Forums File loaded. Starting forums import...");
                Console.WriteLine("Forums File loaded. Starting forums import...");

                // Perform the forums import
                ImportForums(forumsItems);
            }
            catch (Exception ex)
            {
                Log("Unexpected error processing Forums metadata xml" + ex.Message + ex.StackTrace);
            }

            try
            {
                
                string coachesFile = exportedPath + @"CoachesList/CoachesListMetadata.xml";
                fs = new FileStream(coachesFile, FileMode.Open);
                xmlSerializer = new XmlSerializer(typeof(List<Coach>));
                List<Coach> coachesItems = (xmlSerializer.Deserialize(fs)) as List<Coach>;
                fs.Close();

                Log("Coaches File loaded. Starting coaches import...");
                Console.WriteLine("Coaches File loaded. Starting coaches import...");
                // Perform the coaches import
                ImportCoaches(coachesItems);
            }
            catch (Exception ex)
            {
                Log("Unexpected error processing Coaches metadata xml" + ex.Message + ex.StackTrace);
            }

            try
            {
                string contentLibFile = exportedPath + @"ContentLibrary/ContentLibraryMetadata.xml";
                fs = new FileStream(contentLibFile, FileMode.Open);
                xmlSerializer = new XmlSerializer(typeof(List<ContentLibraryItem>));
                List<ContentLibraryItem> contentItems = (xmlSerializer.Deserialize(fs)) as List<ContentLibraryItem>;
                fs.Close();

                Log("Content Library File loaded. Starting content library import...");

                // Perform the content library import
                ImportContentLibrary(contentItems);
            }
            catch (Exception ex)
            {
                Log("Unexpected error processing Content Library metadata xml" + ex.Message + ex.StackTrace);
            }
        }


        /// <summary>
        /// Recursive. The reply is committed before its own replies are created, because they need
        /// it to exist as their parent. An exception propagates to ImportForums, which abandons the
        /// rest of that thread's replies.
        /// </summary>
        private void ImportDiscussionReplies(ClientContext ctx, ListItem parentDiscussionItem, ForumDiscussionItem item)
        {
            ListItem newDiscussionItem = null;

            // create new discussion
            newDiscussionItem = Microsoft.SharePoint.Client.Utilities.Utility.CreateNewDiscussionReply(ctx, parentDiscussionItem);
            newDiscussionItem["Body"] = item.Body;
            newDiscussionItem["TrimmedBody"] = item.TrimmedBody;
            newDiscussionItem["ThreadIndex"] = item.ThreadIndex;
            newDiscussionItem["Author"] = GetUserIdFromLogon(item.Author);
            newDiscussionItem["Editor"] = GetUserIdFromLogon(item.Editor);

            // Set the Product metadata
            string targetProductId = "999";
            string productString = "ImportedProductNotFound";
            // ";#Excel;#" becomes "Excel". Split always returns at least one element, so an empty
            // Product gives "" rather than the fallback. A null Product throws.
            string trimmedProductString = item.Product.Replace(";#", ";").Trim(';');
            string[] productValues = trimmedProductString.Split(';');

            if (productValues.Length > 0)
            {
                productString = productValues[0];
            }

            if (IsProductValid(productString, out targetProductId))
            {
                newDiscussionItem["Product"] = string.Format("{0};#{1}", targetProductId, productString);
            }
            else
            {
                Log("ImportForum: Could not associate product to the forum item : " + item.Title);
                newDiscussionItem["Product"] = string.Format("{0};#{1}", targetProductId, productString);
            }

            Log("ImportForum: Creating reply: " + item.Title);
            newDiscussionItem.Update();
            ctx.ExecuteQuery();

            // If this discussion has replies, call this method to create each one
            if (item.Replies != null && item.Replies.Count > 0)
            {
                foreach (ForumDiscussionItem reply in item.Replies)
                {
                    ImportDiscussionReplies(ctx, newDiscussionItem, reply);
                }
            }

        }
        /// <summary>
        /// Imports the Forums list
        /// </summary>
        /// <param name="forumItems"></param>
        private void ImportForums(List<ForumDiscussionItem> forumItems)
        {
            // One client context is shared by every thread and reply.
            ClientContext ctx = new ClientContext(TargetUrl);
            ctx.Credentials = CredentialCache.DefaultCredentials;
            List forumList = ctx.Web.Lists.GetByTitle("Forums");
            ListItem newDiscussionItem = null;
            

            // A failure skips only the current thread and any of its replies not yet written. A
            // null list throws here, and LoadFiles logs it.
            foreach (ForumDiscussionItem item in forumItems)
            {
                try
                {
                    // create new discussion
                    newDiscussionItem =  Microsoft.SharePoint.Client.Utilities.Utility.CreateNewDiscussion(ctx, forumList, item.Title);
                    newDiscussionItem["Title"] = item.Title;
                    newDiscussionItem["Body"] = item.Body;
                    newDiscussionItem["ThreadIndex"] = item.ThreadIndex;
                    newDiscussionItem["TrimmedBody"] = item.TrimmedBody;
                    newDiscussionItem["Author"] = GetUserIdFromLogon(item.Author);
                    newDiscussionItem["Editor"] = GetUserIdFromLogon(item.Editor);
                
                    // Set the Product metadata
                    string targetProductId = "999"; 
                    string productString = "ImportedProductNotFound";
                    string trimmedProductString = item.Product.Replace(";#", ";").Trim(';');
                    string[] productValues = trimmedProductString.Split(';');
                
                    if (productValues.Length > 0)
                    {
                        productString = productValues[0];
                    }

                    if (IsProductValid(productString, out targetProductId))
                    {
                        newDiscussionItem["Product"] = string.Format("{0};#{1}", targetProductId, productString);
                    }
                    else
                    {
                        Log("ImportForum: Could not associate a product to the forum item : " + item.Title);
                        newDiscussionItem["Product"] = string.Format("{0};#{1}", targetProductId, productString);
                    }
                    
                    newDiscussionItem.Update();
                    
                    Log("ImportForums: Creating thread: " + item.Title);
                    // The thread must be saved before its replies are attached to it.
                    ctx.ExecuteQuery();

                    // If this discussion has replies, call this method to create each one
                    if (item.Replies != null && item.Replies.Count > 0)
                    {
                        foreach (ForumDiscussionItem reply in item.Replies)
                        {
                            ImportDiscussionReplies(ctx, newDiscussionItem, reply);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log("Unexpected error occurred processing Forums:");
                    Log(ex.Message + ex.StackTrace);
                }
            }

            Log("ImportForums: Done importing Forums");
        }

        /// <summary>
        /// Imports the Coaches list
        /// </summary>
        /// <param name="coaches"></param>
        private void ImportCoaches(List<Coach> coaches)
        {
            ClientContext ctx = new ClientContext(TargetUrl);
            ctx.Credentials = CredentialCache.DefaultCredentials;
            List coachesList = ctx.Web.Lists.GetByTitle("Coaches");
            // A single creation-info object is reused for every item; it carries no per-item
            // settings.
            ListItemCreationInformation itemCreateInfo = new ListItemCreationInformation();

            foreach (Coach item in coaches)
            {
                try
                {
                    // create destination item.
                    ListItem destinationItem = coachesList.AddItem(itemCreateInfo);

                    // Set the appropriate field values
                    destinationItem["Title"] = item.Title;
                    destinationItem["PreferredName"] = item.Title;
                    destinationItem["Availability"] = item.Availability;
                    destinationItem["ContactMethod"] = item.ContactMethod;

                    // Coach is a user field, we need to get the user id in this target farm
                    // for this user. 
                    int userId = GetUserIdFromLogon(item.DomainUserName);
                    // The user field is written as "id;#logon". The id is 0 when the lookup
                    // failed.
                    destinationItem["CoachName"] = userId + ";#" + item.DomainUserName;

                    destinationItem["Feature"] = item.Features;
                    destinationItem["Group"] = item.Group;
                    destinationItem["Picture"] = item.PictureUrl;

                    // Product is a multi lookup
                    string targetProductId = "999";
                    // Not trimmed, unlike the single-lookup fields. Every token, including empty
                    // ones, is tested on its own. Matches "5;#Word" and "7;#Excel" join to
                    // "5;#Word;#7;#Excel".
                    string trimmedProductString = item.Products.Replace(";#", ";");
                    string[] productValues = trimmedProductString.Split(';');
                    List<string> lookups = new List<string>();
                    foreach (string productVal in productValues )
                    {
                        if (IsProductValid(productVal, out targetProductId) )
                        {
                            lookups.Add(targetProductId + ";#" + productVal);
                        }              
                    }
                    // Stored when no token matched a product in the target.
                    string productVals = "999;#MissingImportedProduct";
                    if (lookups.Count > 0)
                    {
                        productVals = string.Join(";#", lookups.ToArray());
                    }
                    destinationItem["Product"] = productVals;
                    
                    // Update item.
                    destinationItem.Update();
                    ctx.ExecuteQuery();

                    Log("ImportCoaches: Created listitem for Coach " + item.Title);
                }
                catch (Exception ex)
                {
                    Log("Unexpected error occurred processing Coaches:");
                    Log(ex.Message + ex.StackTrace);
                }
            }

            Log("ImportCoaches: Done importing Coaches list");
            Console.WriteLine("ImportCoaches: Done importing Coaches list");
        }

        /// <summary>
        /// Import the Content Library. Requires Products to be imported first.
        /// </summary>
        /// <param name="contentItems"></param>
        private void ImportContentLibrary(List<ContentLibraryItem> contentItems)
        {
            // The server object model is used here, so this step must run on a server in the
            // target farm.
            using (SPSite site = new SPSite(TargetUrl))
            {
                using (SPWeb web = site.OpenWeb())
                {
                    SPList contentLibrary = web.Lists["Content Library"];
                    // Once "A" is pressed this stays true for the remaining items, and no further
                    // prompts appear.
                    bool forceImportAll = false;

                    foreach (ContentLibraryItem item in contentItems)
                    {
                        try
                        {
                            bool processItem = false;
                            bool fileExists = false;

                            // The existence check uses TargetUrl/ContentLibrary/FileName, while
                            // the upload goes to the library's root folder.
                            string fileUrl = TargetUrl + @"/ContentLibrary/" + item.FileName;
                            SPFile file = web.GetFile(fileUrl);
                            if (file != null && file.Exists)
                            {
                                fileExists = true;
                            }

                            if (!forceImportAll)
                            {
                                if (fileExists)
                                {
                                    Console.WriteLine("A file named (" + item.FileName + ") already exists in the target site. Overwrite this file? [Y]es / [N]o / Overwrite [A]ll");
                                    // A single key press. "y" imports this file and "a" imports
                                    // this and all later files. Any other key skips it.
                                    string overwriteResponse = Console.ReadKey().KeyChar.ToString();
                                    if (overwriteResponse.ToLower() == "y") { processItem = true; }
                                    if (overwriteResponse.ToLower() == "a") { forceImportAll = true; }
                                }
                                else
                                {
                                    processItem = true;
                                }
                            }

                            // import the file
                            if (forceImportAll || processItem)
                            {
                                string source = Path.Combine(Directory.GetCurrentDirectory(), @"Hub2007Exported/ContentLibrary/" + item.FileName);
                                SPFile importedFile = null;

                                using (FileStream stream = new FileStream(source, FileMode.Open))
                                {
                                    // Overwrite is true, so an existing file is replaced.
                                    importedFile = contentLibrary.RootFolder.Files.Add(item.FileName, stream, true);
                                    importedFile.Update();
                                }
                                // obtain the list item
                                SPListItem fileListItem = importedFile.Item;
                                fileListItem["Title"] = item.Title;
                                fileListItem["Abstract"] = item.Abstract;
                                fileListItem["AppearsInRotator"] = item.AppearsInRotator;
                                fileListItem["Difficulty"] = item.Difficulty;
                                fileListItem["IsFeaturedContent"] = item.IsFeaturedContent;
                                fileListItem["IsVideoContent"] = item.IsVideoContent;
                                fileListItem["ThumbnailImageUrl"] = item.ScreenCaptureImage;

                                // Set the Product metadata
                                string targetProductId = "999"; 
                                string productString = "ImportedProductNotFound";
                                string trimmedProductString = item.Product.Replace(";#", ";").Trim(';');
                                string[] productValues = trimmedProductString.Split(';');

                                if (productValues.Length > 0)
                                {
                                    productString = productValues[0];
                                }
                                
                                if (IsProductValid(productString, out targetProductId))
                                {
                                    fileListItem["Product"] = string.Format("{0};#{1}", targetProductId, productString);
                                }
                                else
                                {
                                    // Unlike the forum import, this uses a fixed fallback and
                                    // ignores the id returned by IsProductValid.
                                    fileListItem["Product"] = "999;#ImportedProductNotFound";
                                }

                                fileListItem.Update();
                                Log("ImportContentLibrary: Imported content library item  " + item.Title);
                            }
                        }
                        catch (IOException ioix)
                        {
                            Log("IO Exception: The current file could not be imported. ");
                            Log(ioix.Message);
                        }
                        catch (Exception ex)
                        {
                            Log("Unexpected error occurred during file import:");
                            Log(ex.Message + ex.StackTrace);
                        }
                    }
                }
            }
            Log("ImportContentLibrary: Done importing content library");
        }

  
        /// <summary>
        /// Main entry point for program. returns true on success
        /// </summary>
        /// <returns></returns>
        public bool PerformImport()
        {
            // The constructor already rejects null; this guards the same rule at the entry point.
            if (_logFile == null)
            {
                throw new InvalidOperationException("LogFile was null");
            }

            // verify valid inputs, exit if not valid.
            if ( string.IsNullOrEmpty(TargetUrl)  )
            {
                throw new InvalidOperationException( "A required parameter is invalid");
            }

            bool success = false;

            try
            {
                System.Console.WriteLine("The Import procedure will modify the target site collection and its content. Are you sure you want to continue? [Y]es/[N]o");
                string enteredKey = System.Console.ReadKey().KeyChar.ToString();
                // Only "y" or "Y" proceeds; any other key aborts before anything is touched.
                if (enteredKey.ToLower() ==  "y")
                {
                    Log("ImportHubContent started with TARGETURL: (" + TargetUrl + ")");
                    Log("Attempting URI validation...");

                    bool isTarget = IsTargetValid(TargetUrl);

                    if (isTarget)
                    {
                        LoadFiles();
                    }

                    // True whenever the user confirmed, even if target validation failed or
                    // LoadFiles logged errors.
                    success = true;
                }
                else
                {
                    Log("ImportHubContent was aborted by user.");
                    success = false;
                }

            
            }
            catch (Exception ex)
            {
                Log("Unexpected error occurred:");
                Log(ex.Message + ex.StackTrace);
                success = false;
            }
            finally
            {
                // The log writer is closed here, so PerformImport can run only once per Importer.
                // Later Log calls would write to a closed stream.
                if (_logFile != null)
                {
                    _logFile.Flush();
                    _logFile.Close();
                }
            }

            return success;
        }

        public bool IsSourceValid(string directoryPath)
        {
            return false;
        }

        private void Log(string message)
        {
            // Callers that also call Console.WriteLine print the message twice.
            Console.WriteLine(message);

            if (_logFile != null)
            {
                _logFile.WriteLine(message);
            }
        }

        /// <summary>
        /// Appends a node under the first current-navigation node titled "Products" (any case).
        /// "Excel" links to Pages/Product.aspx?Product=Excel. Returns false when the web is not a
        /// publishing web, no such node exists, or an error is logged.
        /// </summary>
        private bool AddProductToNavigation(string productTitle)
        {
            bool success = false;

            try
            {
                using (SPSite site = new SPSite(_targetUrl))
                {
                    using (SPWeb web = site.OpenWeb())
                    {
                        PublishingWeb pubWeb = PublishingWeb.GetPublishingWeb(web);
                        
                        if (pubWeb != null )
                        {
                            SPNavigationNodeCollection nav = pubWeb.Navigation.CurrentNavigationNodes;
                            
                            foreach (SPNavigationNode node in nav)
                            {
                                if (node.Title.ToUpper() == "PRODUCTS")
                                {
                                    SPNavigationNode newProductNode = new SPNavigationNode(productTitle, "Pages/Product.aspx");
                                    // The node is added to the collection and saved before its
                                    // properties are set; the second Update persists the query
                                    // string.
                                    node.Children.AddAsLast(newProductNode);
                                    newProductNode.Update();

                                    newProductNode.Properties.Add("UrlQueryString", "Product=" + productTitle);
                                    newProductNode.Update();
                                    node.Update();

                                    success = true;

                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log("AddProductToNavigation: Failed with message : " + ex.Message);
                Console.WriteLine("AddProductToNavigation: Failed with message : " + ex.Message);
            }

            return success;
        }

        /// <summary>
        /// Opens a new context and makes a server round trip for every call. EnsureUser adds the
        /// logon to the site's users if it is absent. Returns 0 when the lookup fails, and callers
        /// store that 0 as-is.
        /// </summary>
        private int GetUserIdFromLogon(string logon)
        {
            int userId = 0;
            try
            {
                ClientContext clientContext = new ClientContext(TargetUrl);
                clientContext.Credentials = CredentialCache.DefaultCredentials;

                User user = clientContext.Web.EnsureUser(logon);
                clientContext.Load(user);
                clientContext.ExecuteQuery();                
                userId =  user.Id;
            }
            catch (Exception)
            {
                Log("Could not determine user id for user logon: " + logon);
                Console.WriteLine("Could not determine user id for user logon: " + logon);
            }

            return userId; 
        }
        
    }
}
