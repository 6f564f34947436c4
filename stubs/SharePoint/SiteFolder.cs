// Stand-in for SharePoint 2010, which is a server and host program and is not rebuilt here.
// A site at http://HOST/PATH is the folder HOST/PATH under the folder that the environment variable
// SHAREPOINT_ROOT names, and holds a folder Lists. Each list is the file Lists/<title>.xml, one Item
// element an item, with its ID and fields as attributes; a library names the folder of its documents
// in the attribute Folder. The site's users are in Users.xml and its current navigation in
// Navigation.xml. Every call reads and writes these files: nothing is kept between calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    internal static class SiteFolder
    {
        // Folder of the site at url; fails when no site answers there.
        internal static string Open(string url)
        {
            string root = Environment.GetEnvironmentVariable("SHAREPOINT_ROOT");
            if (string.IsNullOrEmpty(root))
            {
                throw new InvalidOperationException("SHAREPOINT_ROOT names no folder of sites");
            }

            Uri uri = new Uri(url);
            string folder = Path.Combine(root, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).Trim('/'));
            if (!Directory.Exists(Path.Combine(folder, "Lists")))
            {
                throw new FileNotFoundException("The Web application at " + url + " could not be found.");
            }
            return folder;
        }

        internal static XDocument LoadList(string site, string title, out string path)
        {
            path = Path.Combine(site, "Lists", title + ".xml");
            if (!File.Exists(path))
            {
                throw new ArgumentException("List '" + title + "' does not exist at site " + site);
            }
            return XDocument.Load(path);
        }

        // Fields of each item of the list, ID among them.
        internal static List<Dictionary<string, object>> ReadItems(string site, string title)
        {
            string path;
            return LoadList(site, title, out path).Root.Elements("Item")
                .Select(item => item.Attributes().ToDictionary(a => a.Name.LocalName, a => (object)a.Value))
                .ToList();
        }

        // Writes the fields to the item with this ID, or to a new item when there is none; returns its ID.
        internal static int SaveItem(string site, string title, int id, IDictionary<string, object> fields)
        {
            string path;
            XDocument list = LoadList(site, title, out path);
            XElement item = list.Root.Elements("Item").FirstOrDefault(i => (int)i.Attribute("ID") == id);
            if (item == null)
            {
                id = list.Root.Elements("Item").Select(i => (int)i.Attribute("ID")).DefaultIfEmpty(0).Max() + 1;
                item = new XElement("Item", new XAttribute("ID", id));
                list.Root.Add(item);
            }
            foreach (KeyValuePair<string, object> field in fields)
            {
                item.SetAttributeValue(field.Key, field.Value);
            }
            list.Save(path);
            return id;
        }

        // The lasting ID of a login, given to it the first time that it is met.
        internal static int EnsureUser(string site, string logonName)
        {
            string path = Path.Combine(site, "Users.xml");
            XDocument users = XDocument.Load(path);
            XElement user = users.Root.Elements("User")
                .FirstOrDefault(u => string.Equals((string)u.Attribute("Login"), logonName, StringComparison.OrdinalIgnoreCase));
            // This stub adds any login it is given, unlike SharePoint's SPWeb.EnsureUser, which
            // throws when the login resolves to no user.
            if (user == null)
            {
                int id = users.Root.Elements("User").Select(u => (int)u.Attribute("ID")).DefaultIfEmpty(0).Max() + 1;
                user = new XElement("User", new XAttribute("ID", id), new XAttribute("Login", logonName));
                users.Root.Add(user);
                users.Save(path);
            }
            return (int)user.Attribute("ID");
        }
    }
}
