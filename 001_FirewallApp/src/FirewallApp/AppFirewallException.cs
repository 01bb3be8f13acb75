/*
 * Adds or removes a Windows Firewall exception that lets an executable accept incoming
 * connections, using the firewall COM objects created from their ProgIDs. Both public methods
 * choose an API from the OS major version reported by isWinXP. Below version 6 they use the older
 * per-profile authorized-applications list; otherwise they use the rule-based policy. Removal
 * finds the entry the same way setup created it: by rule name on the newer API and by executable
 * path on the older one. Callers must therefore pass the same name and path to both methods.
 */
using System;
using NetFwTypeLib;

namespace FirewallApp
{
    internal class AppFirewallException
    {
        // Call This Method to Allow Program Using Windows Firewall
        public static void SetupWindowsFirewall(string appName, string appPath)
        {
            try
            {
                if (isWinXP() == false)
                {
                    //FW for Win 7
                    INetFwRule2 ObjFWRule = (INetFwRule2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                    ObjFWRule.Name = appName;
                    ObjFWRule.ApplicationName = appPath;
                    ObjFWRule.Description = ObjFWRule.ApplicationName;
                    ObjFWRule.Enabled = true;
                    ObjFWRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    ObjFWRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    // int.MaxValue has every bit set except the top one, which covers all profile
                    // flags, so the rule applies on domain, private and public networks alike.
                    ObjFWRule.Profiles = int.MaxValue;

                    INetFwPolicy2 objPolicy;
                    objPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
                    objPolicy.Rules.Add(ObjFWRule);
                }
                else if (isWinXP())
                {   
                    // FW for Win XP
                    Type objAPType = Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication", false);
                    INetFwAuthorizedApplication objAPRule = (INetFwAuthorizedApplication)Activator.CreateInstance(objAPType);
                    objAPRule.Name = appName;
                    objAPRule.ProcessImageFileName = appPath;
                    objAPRule.Enabled = true;
                    objAPRule.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
                    Type objFWType = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
                    INetFwMgr objFWMgr = (INetFwMgr)Activator.CreateInstance(objFWType);
                    // Only the profile active when this runs gets the exception; the other
                    // profiles are left unchanged.
                    objFWMgr.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(objAPRule);    
                }
            }
            catch
            {
                // A bare throw rethrows the original exception with its stack trace intact, so
                // callers see the COM failure as it happened.
                throw;
            }
        }

        public static void DeleteWindowsFirewall(string appName, string appPath)
        {
            try
            {
                if (isWinXP() == false)
                {
                    //FW for Win 7
                    INetFwPolicy2 objPolicy;
                    objPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
                    // Removes by the rule name given at setup; the path is not used on this
                    // branch.
                    objPolicy.Rules.Remove(appName);
                }
                else if (isWinXP())
                {   
                    // FW for Win XP
                    Type objFWType = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
                    INetFwMgr objFWMgr = (INetFwMgr)Activator.CreateInstance(objFWType);
                    objFWMgr.LocalPolicy.CurrentProfile.AuthorizedApplications.Remove(appPath);
                }
            }
            catch
            {
                throw;
            }
        }

        // Check if OS Version Is Win XP
		static bool isWinXP()
		{
			var osInfo = Environment.OSVersion;
			var versionMajor = osInfo.Version.Major;

            if (versionMajor < 6) // smaller than Vista
                return true;
            else
                return false;
		}
    }
}
