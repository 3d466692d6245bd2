/*
 * Registers the application with Control Panel by running four RegistryOperations steps in a fixed
 * order: namespace, CLSID, icon, then executable link. Each step that returns false logs its own
 * error event, and the remaining steps still run instead of stopping early.
 */
using Microsoft.Win32;

namespace IxmeRix.AuthAnvil
{
    class ControlPanel
    {
        /// <summary>
        /// Registers the application with the Windows Control Panel
        /// </summary>
        /// <returns>Returns a bool for success or false for fail</returns>
        public static bool RegisterWithControlPanel()
        {
            // Starts true and is only ever set to false, so one failed step makes the overall
            // result false, e.g. only the icon failing still returns false.
            bool success = true;

            if (RegistryOperations.RegisterControlPanelNamespace() == false)
            {
                Log.WriteToEventLog("Failed to register control panel namespace!", System.Diagnostics.EventLogEntryType.Error);
                success = false;
            }

            if (RegistryOperations.RegisterControlPanelCLSID() == false)
            {
                Log.WriteToEventLog("Failed to register control panel CLSID!", System.Diagnostics.EventLogEntryType.Error);
                success = false;
            }

            if (RegistryOperations.RegisterControlPanelIcon() == false)
            {
                Log.WriteToEventLog("Failed to register control panel icon!", System.Diagnostics.EventLogEntryType.Error);
                success = false;
            }

            if (RegistryOperations.RegisterControlPanelExe() == false)
            {
                Log.WriteToEventLog("Failed to register control panel executable link!", System.Diagnostics.EventLogEntryType.Error);
                success = false;
            }

            return success;
        }
    }
}
