using System.Collections;
using System.DirectoryServices;

namespace IxmeRix.AuthAnvil
{
    internal class DomainUserGroups
    {
        /// <summary>
        /// Gets a list of the domains connected to the current computer.
        /// </summary>
        /// <returns>An ArrayList containing the domains.</returns>
        public ArrayList GetVisibleDomains()
        {
            return GetDomainList();
        }

        /// <summary>
        /// Gets a list of the security domain groups in Active Directory.
        /// </summary>
        /// <returns>A list of security groups on the local computer.</returns>
        public ArrayList GetDomainSecurityGroupsList()
        {
            return GetSecurityDomainGroups();
        }

        /// <summary>
        /// Gets list of domains
        /// </summary>
        /// <returns>An ArrayList containing a list of domains on the local network.</returns>
        private ArrayList GetDomainList()
        {
            // Create variables
            ArrayList lstReturnList = new ArrayList();
            // Any directory error is swallowed here. The list then holds the names found before
            // the error, or none.
            try
            {
                // Connect to the root of the directory
                DirectoryEntry root = new DirectoryEntry("LDAP://");
                // Perform the directory search
                using (DirectorySearcher search = new DirectorySearcher("objectCategory=Domain"))
                // Get the values
                using (SearchResultCollection results = search.FindAll())
                {
                    // allow the storage of the domains
                    string lstDomain;
                    foreach (SearchResult result in results)
                    {
                        ResultPropertyCollection fields = result.Properties;
                        // Every value of "name" is added, and duplicates are kept.
                        foreach (object sField in fields["name"])
                        {
                            lstDomain = sField.ToString();
                            lstReturnList.Add(lstDomain);
                        }
                    }
                }
            }
            catch
            { }

            return lstReturnList;
        }

        public ArrayList getLocalGroups()
        {
            ArrayList tempGroups = new ArrayList();
            DirectoryEntry localMachine = new DirectoryEntry("WinNT://" + System.Environment.MachineName + ",Computer");
            // Unlike the domain search, errors here are not caught and reach the caller.
            foreach (DirectoryEntry obj in localMachine.Children)
            {
                // Children also include users and other objects, and only groups are kept.
                if (obj.SchemaClassName == "Group")
                {
                    tempGroups.Add(obj.Properties["Name"][0].ToString());
                }
            }

            return tempGroups;
        }

        /// <summary>
        /// Returns a list of group names from AD
        /// </summary>
        /// <returns>A list of AD groups</returns>
        private ArrayList GetSecurityDomainGroups()
        {
            ArrayList groupNamesList = new ArrayList();

            DirectorySearcher groupSearcher = new DirectorySearcher("(objectCategory=group)");

            //only return groups with a security gtype
            int securityGroupTypeFlag = int.MinValue; //set first bit

            // The matching rule 1.2.840.113556.1.4.804 is a bitwise OR test, so a group matches
            // when any bit of the value is set in its groupType, whatever its scope bits.
            string filter = "(&(objectCategory=group)(groupType:1.2.840.113556.1.4.804:=" + securityGroupTypeFlag.ToString() + "))";
            groupSearcher.Filter = filter;

            // loop results
            foreach (SearchResult group in groupSearcher.FindAll())
            {
                // loop group properties
                foreach (object obj in group.Properties["distinguishedname"])
                {
                    // create a 'real' DirectoryEntry
                    DirectoryEntry de = new DirectoryEntry("LDAP://" + obj);

                    // get the group properties
                    PropertyCollection props = de.Properties;

                    // get the NT style username (ie: mydomaingroup1)
                    object groupNTName = props["sAMAccountName"].Value;

                    // A group without sAMAccountName yields null and is left out.
                    if (groupNTName != null)
                    {
                        groupNamesList.Add(groupNTName.ToString());
                    }
                }
            }
            return groupNamesList;
        }
    }
}
