/*
 * Runs during setup and removal to register, and later drop, an inbound firewall exception for the
 * installed PrintLogin.exe. Its full path is built from the installer's TARGETDIR parameter.
 * Firewall errors are written to the event log and never fail the install or uninstall.
 */
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.ComponentModel;
using System.Configuration.Install;
using NetFwTypeLib;

namespace installer
{
    [RunInstaller(true)]
    public class Installer1 : Installer
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public Installer1()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            var targetDir = base.Context.Parameters["TARGETDIR"];
            // Trimming first avoids a doubled separator, so a TARGETDIR of C:\App\ gives
            // C:\App\PrintLogin.exe.
            var programFile = Path.Combine(targetDir.TrimEnd('\\'), "PrintLogin.exe");
            
            try
            {
                FirewallApp.AppFirewallException.SetupWindowsFirewall("PrintLogin", programFile);    
            }
            catch(Exception ex)
            {
                // Logged under the PrintLoginInstaller source, with the attempted path in brackets
                // ahead of the exception text.
                EventLog.WriteEntry("PrintLoginInstaller", "[" + programFile + "]" + Environment.NewLine + ex.ToString());
                //ignore any failures
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);

            var targetDir = base.Context.Parameters["TARGETDIR"];
            // Built exactly as in Install so that the pre-Vista branch, which removes by path,
            // finds the same entry.
            var programFile = Path.Combine(targetDir.TrimEnd('\\'), "PrintLogin.exe");

            try
            {
                FirewallApp.AppFirewallException.DeleteWindowsFirewall("PrintLogin", programFile);
            }
            catch(Exception ex)
            {
                EventLog.WriteEntry("PrintLoginInstaller", "[" + programFile + "]" + Environment.NewLine + ex.ToString());
                //ignore any failures
            }
        }
    }
}
