// Stand-in for SharePoint 2010's client object model (see SiteFolder.cs): the calls below queue their
// requests, and ExecuteQuery carries them out in order on the site's files.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Microsoft.SharePoint.Client
{
    public class ClientContext
    {
        private List<Action<string>> _requests = new List<Action<string>>();

        public ClientContext(string webFullUrl)
        {
            Url = webFullUrl;
            Web = new Web(this);
        }

        public string Url { get; private set; }

        /// <summary>
        /// This stub keeps the credentials but never uses them; the real ClientContext sends them
        /// with each request to the server.
        /// </summary>
        public ICredentials Credentials { get; set; }

        public Web Web { get; private set; }

        // The queued request fetches what it returns: nothing is left to load.
        public void Load<T>(T clientObject)
        {
        }

        public void ExecuteQuery()
        {
            List<Action<string>> requests = _requests;
            _requests = new List<Action<string>>();

            string site = SiteFolder.Open(Url);
            foreach (Action<string> request in requests)
            {
                request(site);
            }
        }

        internal void Enqueue(Action<string> request)
        {
            _requests.Add(request);
        }
    }

    public class Web
    {
        private ClientContext _context;

        internal Web(ClientContext context)
        {
            _context = context;
            Lists = new ListCollection(context);
        }

        public ListCollection Lists { get; private set; }

        public User EnsureUser(string logonName)
        {
            User user = new User();
            _context.Enqueue(site => user.Id = SiteFolder.EnsureUser(site, logonName));
            return user;
        }
    }

    public class User
    {
        public int Id { get; internal set; }
    }

    public class ListCollection
    {
        private ClientContext _context;

        internal ListCollection(ClientContext context)
        {
            _context = context;
        }

        public List GetByTitle(string title)
        {
            return new List(_context, title);
        }
    }

    public class List
    {
        internal List(ClientContext context, string title)
        {
            Context = context;
            Title = title;
        }

        internal ClientContext Context { get; private set; }

        internal string Title { get; private set; }

        /// <summary>
        /// The creation information is ignored here; the real AddItem uses it, for instance its
        /// folder URL.
        /// </summary>
        public ListItem AddItem(ListItemCreationInformation parameters)
        {
            return new ListItem(this, new Dictionary<string, object>());
        }

        /// <summary>
        /// The query is ignored and every item of the list is returned, whereas the real GetItems
        /// applies the query's view XML.
        /// </summary>
        public ListItemCollection GetItems(CamlQuery query)
        {
            ListItemCollection items = new ListItemCollection();
            Context.Enqueue(site => items.AddRange(SiteFolder.ReadItems(site, Title).Select(fields => new ListItem(this, fields))));
            return items;
        }
    }

    public class ListItemCreationInformation
    {
    }

    // The importer asks for all items alone.
    public class CamlQuery
    {
        public static CamlQuery CreateAllItemsQuery()
        {
            return new CamlQuery();
        }
    }

    public class ListItemCollection : List<ListItem>
    {
    }

    public class ListItem
    {
        private Dictionary<string, object> _fields;

        internal ListItem(List list, Dictionary<string, object> fields)
        {
            List = list;
            _fields = fields;
            Id = fields.ContainsKey("ID") ? Convert.ToInt32(fields["ID"]) : 0;
        }

        /// <summary>
        /// For a new item this reads 0 before ExecuteQuery has run, whereas the real ListItem
        /// throws until the property has been loaded.
        /// </summary>
        public int Id { get; private set; }

        internal List List { get; private set; }

        // The discussion item that this reply answers.
        internal ListItem Parent { get; set; }

        public object this[string fieldName]
        {
            get { return _fields.GetValueOrDefault(fieldName); }
            set { _fields[fieldName] = value; }
        }

        public void Update()
        {
            List.Context.Enqueue(site =>
            {
                if (Parent != null)
                {
                    _fields["ParentItemID"] = Parent.Id;
                }
                Id = SiteFolder.SaveItem(site, List.Title, Id, _fields);
            });
        }
    }
}

namespace Microsoft.SharePoint.Client.Utilities
{
    public static class Utility
    {
        public static ListItem CreateNewDiscussion(ClientContext context, List list, string title)
        {
            ListItem discussion = list.AddItem(new ListItemCreationInformation());
            discussion["Title"] = title;
            discussion.Update();
            return discussion;
        }

        public static ListItem CreateNewDiscussionReply(ClientContext context, ListItem parent)
        {
            ListItem reply = parent.List.AddItem(new ListItemCreationInformation());
            reply.Parent = parent;
            reply.Update();
            return reply;
        }
    }
}
