/*
 * Picks one action from a single command word, either a registration helper or a DomainUserGroups
 * lookup, and then prints whatever names were collected. Commands that return a bool turn it into
 * an exit code, and lookups fill the shared names list that the loop after the switch writes out.
 */
using System;
using System.Collections;

namespace IxmeRix.AuthAnvil
{
    class Program
    {
        /// <summary>
        /// Usage: one command. register and unregister report their outcome through the exit code;
        /// uninstallpwd, domains, groups and localgroups print what they find, one name a line.
        /// </summary>
        static int Main(string[] args)
        {
            int retCode = 0;
            ArrayList names = new ArrayList();
            DomainUserGroups domainUserGroups = new DomainUserGroups();

            // Any argument count other than one becomes the empty string and falls to default, so
            // both "" and "register extra" print usage and return 1.
            switch (args.Length == 1 ? args[0] : string.Empty)
            {
                case "register":
                    retCode = ControlPanel.RegisterWithControlPanel() ? 0 : 1;
                    break;
                case "unregister":
                    retCode = RegistryOperations.UnregisterFromControlPanel() ? 0 : 1;
                    break;
                case "uninstallpwd":
                    // The single value returned is added as one entry and printed on one line.
                    names.Add(RegistryOperations.GetAuthAnvilUninstallPwd());
                    break;
                case "domains":
                    names = domainUserGroups.GetVisibleDomains();
                    break;
                case "groups":
                    names = domainUserGroups.GetDomainSecurityGroupsList();
                    break;
                case "localgroups":
                    names = domainUserGroups.getLocalGroups();
                    break;
                default:
                    Console.WriteLine("Invalid args. Usage: IxmeRixAuthAnvil register|unregister|uninstallpwd|domains|groups|localgroups");
                    return 1;
            }

            // For register and unregister the list stays empty, so nothing is printed.
            foreach (object name in names)
            { Console.WriteLine(name); }
            return retCode;
        }
    }
}
