/*
 * Reads a stored uninstall password from HKLM, and registers or removes a Control Panel item for
 * the logon configuration tool by writing shell registry keys. Every method is static and
 * independent, and they share only ControlPanelGuid, which links the NameSpace entry under HKLM to
 * the CLSID keys under HKCR. Each Register method opens or creates one key, writes fixed values
 * and returns success as a bool instead of throwing, so callers must check each result.
 * CreateSubKey builds any missing parent keys, so the CLSID methods can run in any order.
 */
using Microsoft.Win32;
using System;
using System.Windows.Forms;

namespace IxmeRix.AuthAnvil
{
    class RegistryOperations
    {
        /// <summary>
        /// Appended to both the HKLM NameSpace path and every HKCR CLSID path, so changing it makes
        /// UnregisterFromControlPanel target a different key than earlier registrations wrote.
        /// </summary>
        public static string ControlPanelGuid = "{B3CFE561-D645-43ed-AD60-1BC50C011F4C}";

        /// <summary>
        /// Returns the UPWD value as text, or an empty string when the key is missing or holds no
        /// value of that name.
        /// </summary>
        public static string GetAuthAnvilUninstallPwd()
        {
            string UPwd = string.Empty;
            string strKey = string.Empty;

            // Forces the 64-bit view so a 32-bit process reads the same key as a 64-bit one rather
            // than the WOW6432Node copy.
            RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            ///SOFTWARE\IxmeRix\AuthAnvilLogon
            RegistryKey rk = baseKey.OpenSubKey(@"SOFTWARE\IxmeRix\AuthAnvilLogon");
            baseKey.Close();
            
            if (rk != null)
            {
                string[] valNames = rk.GetValueNames();

                foreach (string valueName in valNames)
                {
                    // Names are compared upper-cased, so a value stored as UPwd, upwd or UPWD all
                    // match.
                    strKey = valueName.ToUpper();

                    switch (strKey)
                    {
                        case "UPWD":
                            UPwd = rk.GetValue(valueName).ToString();
                            break;
                    }
                }
                rk.Close();
            }

            return UPwd;
        }

        public static bool RegisterControlPanelNamespace()
        {
            bool blnResult = false;
            RegistryKey rk = null;

            try
            {

                string subkey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\" + ControlPanelGuid;

                // Uses the process's default registry view, unlike the read above, and needs write
                // access to HKLM; without it the open or create throws and the method returns
                // false.
                rk = Registry.LocalMachine.OpenSubKey(subkey, true);

                if (rk == null)
                {
                    rk = Registry.LocalMachine.CreateSubKey(subkey, RegistryKeyPermissionCheck.ReadWriteSubTree);
                }

                // An empty value name sets the key's default value, which Explorer shows as the
                // item's display name.
                rk.SetValue("", "AuthAnvil Logon Config");

                blnResult = true;
            }
            catch (Exception ex)
            {
                blnResult = false;
            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                }
            }

            return blnResult;
        }

        public static bool RegisterControlPanelCLSID()
        {

            bool blnResult = false;
            RegistryKey rk = null;


            try
            {

                string subkey = @"CLSID\" + ControlPanelGuid;

                rk = Registry.ClassesRoot.OpenSubKey(subkey, true);

                if (rk == null)
                {
                    rk = Registry.ClassesRoot.CreateSubKey(subkey);
                }

                rk.SetValue("", "AuthAnvil Logon Config", RegistryValueKind.String);
                rk.SetValue("InfoTip", "Configure how the AuthAnvil Windows Logon Agent behaves.", RegistryValueKind.ExpandString);
                rk.SetValue("System.ApplicationName", "AuthAnvil.LogonConfig", RegistryValueKind.String);
                rk.SetValue("System.ControlPanel.Category", "0,10", RegistryValueKind.String);
                rk.SetValue("System.Software.TasksFileUrl", "", RegistryValueKind.ExpandString);

                blnResult = true;

            }
            catch (Exception ex)
            {
                blnResult = false;


            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                }
            }

            return blnResult;
        }

        public static bool RegisterControlPanelIcon()
        {
            bool blnResult = false;
            RegistryKey rk = null;

            try
            {

                string subkey = @"CLSID\" + ControlPanelGuid + @"\DefaultIcon";

                rk = Registry.ClassesRoot.OpenSubKey(subkey, true);

                if (rk == null)
                {
                    rk = Registry.ClassesRoot.CreateSubKey(subkey);
                }

                // ExpandString stores %ProgramFiles% unexpanded, so the variable is resolved each
                // time the value is read.
                rk.SetValue("", @"%ProgramFiles%\IxmeRix\WinLogon\LogonConfig.exe", RegistryValueKind.ExpandString);
                blnResult = true;
            }
            catch (Exception ex)
            {
                blnResult = false;


            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                }
            }

            return blnResult;

        }

        public static bool RegisterControlPanelExe()
        {
            bool blnResult = false;
            RegistryKey rk = null;

            try
            {

                string subkey = @"CLSID\" + ControlPanelGuid + @"\Shell\Open\Command";

                rk = Registry.ClassesRoot.OpenSubKey(subkey, true);

                if (rk == null)
                {
                    rk = Registry.ClassesRoot.CreateSubKey(subkey);
                }

                rk.SetValue("", @"%ProgramFiles%\IxmeRix\winlogon\LogonConfig.exe", RegistryValueKind.ExpandString);

                blnResult = true;
            }
            catch (Exception ex)
            {
                blnResult = false;

            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                }

            }

            return blnResult;

        }

        public static bool UnregisterFromControlPanel()
        {

            bool blnResult = false;

            string keyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\" + ControlPanelGuid;

            try
            {
            
                // With throwOnMissingSubKey set to true, an absent key throws and the method
                // returns false; DeleteSubKey also throws if the key still has subkeys, and only
                // the NameSpace entry is deleted here.
                Registry.LocalMachine.DeleteSubKey(keyName, true);
                blnResult =  true;
            }
            catch
            {
                blnResult = false;
            }

            return blnResult;

        }



    }
}
