// Stand-in for Windows' System.DirectoryServices (ADSI), with only the members that DomainUserGroups calls.
// LDAP:// paths and searches go to the directory server on this machine (localhost, port 389) through Mono's
// Novell.Directory.Ldap client; WinNT://<machine>,Computer lists this machine's groups and users from
// /etc/group and /etc/passwd.
using System.Collections.Generic;
using System.IO;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
    public class DirectoryEntry
    {
        private readonly string path;
        private PropertyCollection properties;

        public DirectoryEntry(string path)
        {
            this.path = path;
        }

        public string SchemaClassName { get; private set; }

        /// <summary>An LDAP:// entry's attributes, read from the directory when first asked for.</summary>
        public PropertyCollection Properties
        {
            get
            {
                if (properties == null)
                {
                    properties = new PropertyCollection();
                    foreach (LdapEntry entry in DirectoryServer.Search(path.Substring("LDAP://".Length), LdapConnection.SCOPE_BASE, "(objectClass=*)"))
                    {
                        properties.Add(entry);
                    }
                }
                return properties;
            }
        }

        /// <summary>The local accounts of this machine, for its WinNT://machine,Computer entry.</summary>
        public List<DirectoryEntry> Children
        {
            get
            {
                if (path != "WinNT://" + Environment.MachineName + ",Computer")
                {
                    throw new NotSupportedException("Children of " + path);
                }
                List<DirectoryEntry> children = new List<DirectoryEntry>();
                AddAccounts(children, "/etc/group", "Group");
                AddAccounts(children, "/etc/passwd", "User");
                return children;
            }
        }

        private void AddAccounts(List<DirectoryEntry> children, string file, string schemaClassName)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                string name = line.Split(':')[0];
                if (name.Length > 0 && !name.StartsWith("#"))
                {
                    DirectoryEntry account = new DirectoryEntry(path.Replace(",Computer", "/" + name));
                    account.SchemaClassName = schemaClassName;
                    account.properties = new PropertyCollection();
                    account.properties.Add("Name", name);
                    children.Add(account);
                }
            }
        }
    }

    public class DirectorySearcher : IDisposable
    {
        public DirectorySearcher(string filter)
        {
            Filter = filter;
        }

        public string Filter { get; set; }

        /// <summary>
        /// Searches the whole domain: the empty base, which the server maps to its domain as Windows binds to
        /// the machine's domain. A filter without parentheses is accepted, as on Windows.
        /// </summary>
        public SearchResultCollection FindAll()
        {
            SearchResultCollection results = new SearchResultCollection();
            foreach (LdapEntry entry in DirectoryServer.Search("", LdapConnection.SCOPE_SUB, Filter.StartsWith("(") ? Filter : "(" + Filter + ")"))
            {
                SearchResult result = new SearchResult();
                result.Properties.Add(entry);
                results.Add(result);
            }
            return results;
        }

        /// <summary>Nothing to release: each search closes its own connection.</summary>
        public void Dispose()
        {
        }
    }

    public class SearchResultCollection : List<SearchResult>, IDisposable
    {
        /// <summary>Nothing to release: the results are read whole before the search's connection closes.</summary>
        public void Dispose()
        {
        }
    }

    public class SearchResult
    {
        public readonly ResultPropertyCollection Properties = new ResultPropertyCollection();
    }

    public class ResultPropertyCollection : PropertyCollection
    {
    }

    /// <summary>Values by property name, the name matched in any case; a missing property has no values.</summary>
    public class PropertyCollection
    {
        private readonly Dictionary<string, PropertyValueCollection> values = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

        public PropertyValueCollection this[string name]
        {
            get
            {
                PropertyValueCollection found;
                return values.TryGetValue(name, out found) ? found : new PropertyValueCollection();
            }
        }

        internal void Add(string name, object value)
        {
            if (!values.ContainsKey(name))
            {
                values[name] = new PropertyValueCollection();
            }
            values[name].Add(value);
        }

        /// <summary>An entry's attributes, and its DN as distinguishedName, which every directory object has.</summary>
        internal void Add(LdapEntry entry)
        {
            Add("distinguishedName", entry.DN);
            foreach (LdapAttribute attribute in entry.getAttributeSet())
            {
                foreach (string value in attribute.StringValueArray)
                {
                    Add(attribute.Name, value);
                }
            }
        }
    }

    public class PropertyValueCollection : List<object>
    {
        /// <summary>Null for no value, the value itself for one, all of them as an array for more.</summary>
        public object Value
        {
            get { return Count == 0 ? null : Count == 1 ? this[0] : ToArray(); }
        }
    }

    /// <summary>The directory server that stands in for the domain controller.</summary>
    internal static class DirectoryServer
    {
        internal static List<LdapEntry> Search(string baseDn, int scope, string filter)
        {
            List<LdapEntry> entries = new List<LdapEntry>();
            LdapConnection connection = new LdapConnection();
            connection.Connect("localhost", 389);
            try
            {
                LdapSearchResults results = connection.Search(baseDn, scope, filter, null, false);
                while (results.hasMore())
                {
                    entries.Add(results.next());
                }
            }
            finally
            {
                connection.Disconnect();
            }
            return entries;
        }
    }
}
