// Stand-in for SharePoint 2010's server object model (see SiteFolder.cs): each call works at once on
// the site's files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Navigation;

namespace Microsoft.SharePoint
{
    public class SPSite : IDisposable
    {
        private string _url;
        private string _folder;

        public SPSite(string requestUrl)
        {
            _folder = SiteFolder.Open(requestUrl);
            _url = requestUrl.TrimEnd('/');
        }

        public SPWeb OpenWeb()
        {
            return new SPWeb(_url, _folder);
        }

        /// <summary>
        /// Empty here, like SPWeb.Dispose below; the real SPSite.Dispose releases the site's
        /// unmanaged resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        internal SPWeb(string url, string folder)
        {
            Url = url;
            Folder = folder;
            Lists = new SPListCollection(this);
        }

        internal string Url { get; private set; }

        internal string Folder { get; private set; }

        public SPListCollection Lists { get; private set; }

        public SPFile GetFile(string strUrl)
        {
            // The URL must start with this web's URL, since that prefix is cut off unchecked,
            // whereas the real GetFile also takes relative URLs; the file returned here has a null
            // Item, unlike the real one.
            return new SPFile(Path.Combine(Folder, Uri.UnescapeDataString(strUrl.Substring(Url.Length)).Trim('/')), null);
        }

        public void Dispose()
        {
        }
    }

    public class SPListCollection
    {
        private SPWeb _web;

        internal SPListCollection(SPWeb web)
        {
            _web = web;
        }

        public SPList this[string strListName]
        {
            get
            {
                string path;
                XDocument list = SiteFolder.LoadList(_web.Folder, strListName, out path);
                return new SPList(_web, strListName, (string)list.Root.Attribute("Folder"));
            }
        }
    }

    public class SPList
    {
        internal SPList(SPWeb web, string title, string folder)
        {
            Web = web;
            Title = title;
            RootFolder = new SPFolder(this, folder);
        }

        internal SPWeb Web { get; private set; }

        internal string Title { get; private set; }

        public SPFolder RootFolder { get; private set; }
    }

    public class SPFolder
    {
        internal SPFolder(SPList list, string url)
        {
            Files = new SPFileCollection(list, url);
        }

        public SPFileCollection Files { get; private set; }
    }

    public class SPFileCollection
    {
        private SPList _list;
        private string _url;

        internal SPFileCollection(SPList list, string url)
        {
            _list = list;
            _url = url;
        }

        // Writes the document into the library's folder, and gives it its item (FileLeafRef, its name).
        public SPFile Add(string urlOfFile, Stream file, bool overwrite)
        {
            string site = _list.Web.Folder;
            string path = Path.Combine(site, _url, urlOfFile);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // With overwrite false, an existing file makes FileStream throw an IOException; the
            // real Add throws an SPException instead.
            using (FileStream target = new FileStream(path, overwrite ? FileMode.Create : FileMode.CreateNew))
            {
                file.CopyTo(target);
            }

            Dictionary<string, object> existing = SiteFolder.ReadItems(site, _list.Title)
                .FirstOrDefault(item => urlOfFile.Equals(item.GetValueOrDefault("FileLeafRef")));
            int id = existing == null ? 0 : Convert.ToInt32(existing["ID"]);
            id = SiteFolder.SaveItem(site, _list.Title, id, new Dictionary<string, object> { { "FileLeafRef", urlOfFile } });
            return new SPFile(path, new SPListItem(_list, id));
        }
    }

    public class SPFile
    {
        private string _path;

        internal SPFile(string path, SPListItem item)
        {
            _path = path;
            Item = item;
        }

        public bool Exists
        {
            get { return File.Exists(_path); }
        }

        public SPListItem Item { get; private set; }

        // The content is written when the file is added.
        public void Update()
        {
        }
    }

    public class SPListItem
    {
        private SPList _list;
        private int _id;
        private Dictionary<string, object> _fields = new Dictionary<string, object>();

        internal SPListItem(SPList list, int id)
        {
            _list = list;
            _id = id;
        }

        /// <summary>
        /// Only a setter exists here; the real SPListItem indexer can also read field values.
        /// </summary>
        public object this[string fieldName]
        {
            set { _fields[fieldName] = value; }
        }

        public void Update()
        {
            SiteFolder.SaveItem(_list.Web.Folder, _list.Title, _id, _fields);
        }
    }
}

namespace Microsoft.SharePoint.Publishing
{
    public class PublishingWeb
    {
        private PublishingWeb(SPWeb web)
        {
            Navigation = new PortalNavigation(web);
        }

        public static PublishingWeb GetPublishingWeb(SPWeb web)
        {
            return new PublishingWeb(web);
        }

        public PortalNavigation Navigation { get; private set; }
    }

    public class PortalNavigation
    {
        private SPWeb _web;

        internal PortalNavigation(SPWeb web)
        {
            _web = web;
        }

        public SPNavigationNodeCollection CurrentNavigationNodes
        {
            get
            {
                string path = Path.Combine(_web.Folder, "Navigation.xml");
                return new SPNavigationNodeCollection(XDocument.Load(path).Root, path);
            }
        }
    }
}

namespace Microsoft.SharePoint.Navigation
{
    public class SPNavigationNodeCollection : IEnumerable
    {
        private XElement _parent;
        private string _path;

        internal SPNavigationNodeCollection(XElement parent, string path)
        {
            _parent = parent;
            _path = path;
        }

        public SPNavigationNode AddAsLast(SPNavigationNode node)
        {
            node.AddTo(_parent, _path);
            return node;
        }

        public IEnumerator GetEnumerator()
        {
            return _parent.Elements("Node").Select(element => new SPNavigationNode(element, _path)).GetEnumerator();
        }
    }

    // A node is the element Node of Navigation.xml, with its Title, Url and Property elements.
    public class SPNavigationNode
    {
        private XElement _element;
        private string _path;

        public SPNavigationNode(string title, string url)
        {
            _element = new XElement("Node", new XAttribute("Title", title), new XAttribute("Url", url));
            Properties = new Hashtable();
        }

        internal SPNavigationNode(XElement element, string path)
        {
            _element = element;
            _path = path;
            Properties = new Hashtable(element.Elements("Property").ToDictionary(p => (string)p.Attribute("Name"), p => (string)p.Attribute("Value")));
        }

        public string Title
        {
            get { return (string)_element.Attribute("Title"); }
        }

        public Hashtable Properties { get; private set; }

        public SPNavigationNodeCollection Children
        {
            get { return new SPNavigationNodeCollection(_element, _path); }
        }

        public void Update()
        {
            _element.Elements("Property").Remove();
            foreach (DictionaryEntry property in Properties)
            {
                _element.Add(new XElement("Property", new XAttribute("Name", property.Key), new XAttribute("Value", property.Value)));
            }
            _element.Document.Save(_path);
        }

        internal void AddTo(XElement parent, string path)
        {
            parent.Add(_element);
            _path = path;
            Update();
        }
    }
}

// Only imported with `using` by the importer: a namespace is seen from another assembly through a type.
namespace Microsoft.SharePoint.Utilities
{
    internal class Placeholder
    {
    }
}

namespace Microsoft.SharePoint.Publishing.Fields
{
    internal class Placeholder
    {
    }
}
