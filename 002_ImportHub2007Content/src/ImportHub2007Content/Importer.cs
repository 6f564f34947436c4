using System;
using System.Net;

using Microsoft.SharePoint.Client;
using Microsoft.SharePoint;
using System.Collections.Generic;

namespace ImportHub2007Content{
    partial class Importer
    {
        /// <summary>
        /// Verifies that a site answers at the target URL. returns true if it does
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool IsTargetValid(string url)
        {
            // Opening the site and web only tests that they exist. Any exception means the target
            // is invalid; it is logged, printed and answered with false.
            try
            {
                using (SPSite site = new SPSite(url))
                {
                    using (SPWeb web = site.OpenWeb())
                    {
                        Log("IsTargetValid: Found target site " + url);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Log("IsTargetValid: Failed with message : " + ex.Message);
                Console.WriteLine("IsTargetValid: Failed with message : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Imports the Products list, and adds each new product to the navigation
        /// </summary>
        /// <param name="products"></param>
        private void ImportProductList(List<Product> products)
        {
            ClientContext ctx = new ClientContext(TargetUrl);
            // Requests run as the Windows identity of the process.
            ctx.Credentials = CredentialCache.DefaultCredentials;
            List productList = ctx.Web.Lists.GetByTitle("Products");
            ListItemCreationInformation itemCreateInfo = new ListItemCreationInformation();

            // Products already in the target keep their IDs
            ListItemCollection targetItems = productList.GetItems(CamlQuery.CreateAllItemsQuery());
            ctx.Load(targetItems);
            ctx.ExecuteQuery();

            // Existing titles are mapped to IDs first, so a rerun adds no product twice. If a
            // title appears twice in the target, the last ID read wins.
            _availableProductsInTarget = new Dictionary<string, string>();
            foreach (ListItem targetItem in targetItems)
            {
                _availableProductsInTarget[(string)targetItem["Title"]] = targetItem.Id.ToString();
            }

            foreach (Product item in products)
            {
                // A failure on one product is logged and the loop goes on with the next.
                try
                {
                    if (_availableProductsInTarget.ContainsKey(item.Title))
                    {
                        Log("ImportProductList: Product already in target: " + item.Title);
                        continue;
                    }

                    // create destination item.
                    ListItem destinationItem = productList.AddItem(itemCreateInfo);
                    destinationItem["Title"] = item.Title;
                    destinationItem.Update();
                    // Executing per item makes destinationItem.Id known before it is stored. The
                    // ContainsKey check above keeps the Add below from meeting a duplicate title.
                    ctx.ExecuteQuery();

                    _availableProductsInTarget.Add(item.Title, destinationItem.Id.ToString());
                    AddProductToNavigation(item.Title);

                    Log("ImportProductList: Created listitem for Product " + item.Title);
                }
                catch (Exception ex)
                {
                    Log("Unexpected error occurred processing Products:");
                    Log(ex.Message + ex.StackTrace);
                }
            }

            Log("ImportProductList: Done importing Products list");
            Console.WriteLine("ImportProductList: Done importing Products list");
        }

        /// <summary>
        /// Finds a product in the target. returns true, with its ID in the target, if it is there;
        /// else false, with 999
        /// </summary>
        /// <param name="productTitle"></param>
        /// <param name="targetProductId"></param>
        /// <returns></returns>
        private bool IsProductValid(string productTitle, out string targetProductId)
        {
            // Needs ImportProductList to have filled _availableProductsInTarget first. Title
            // matching is case-sensitive.
            if (_availableProductsInTarget.TryGetValue(productTitle, out targetProductId))
            {
                return true;
            }

            targetProductId = "999";
            return false;
        }
    }
}
