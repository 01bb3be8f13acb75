/*
 * Tests three parts of the print-login program on their own: the reader and writer of the
 * sectioned argument file, the language tables checked against every string key found in the
 * program's source, and the installer's firewall steps as recorded in an event log. Each test
 * builds its own inputs in a fresh directory, so nothing carries over between tests.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MLanguage;
using PrintLogin;
using Xunit;

namespace Security.Tests
{
    public class PartsTests
    {
        [Fact]
        public void ArgumentConfigRules()
        {
            // The path runs through "new" and back out with "..", so the file lands in the fresh
            // directory by way of a path that was never normalized.
            var file = Path.Combine(App.NewDir("").FullName, "new", "..", "argument.test");
            // Reading before the file exists gives an empty string, not an exception.
            Assert.Equal("", Global.GetArgumentConfig(file, "General", "UseOriginalAccount"));
            Global.SetArgumentConfig(file, "NetUse", "IP", "10.0.0.1");
            Global.SetArgumentConfig(file, "General", "UseOriginalAccount", "True");
            Global.SetArgumentConfig(file, "NetUse", "UserName", "bob");
            // Writing IP a second time, after writes to other sections, checks that the last value
            // wins and that the other entries survive.
            Global.SetArgumentConfig(file, "NetUse", "IP", "10.0.0.2");
            Assert.Equal("10.0.0.2", Global.GetArgumentConfig(file, "NetUse", "IP"));
            Assert.Equal("bob", Global.GetArgumentConfig(file, "NetUse", "UserName"));
            Assert.Equal("True", Global.GetArgumentConfig(file, "General", "UseOriginalAccount"));
            // Keys belong to their section: IP exists only under NetUse, so asking for it under
            // General gives an empty string.
            Assert.Equal("", Global.GetArgumentConfig(file, "General", "IP"));
            Assert.Equal("", Global.GetArgumentConfig(file, "Language", "Lang"));
        }

        [Fact]
        public void EveryKeyResolvesInEachLanguage()
        {
            var sources = Directory.GetFiles(Path.Combine(App.Root, "003_PrintLogin", "src", "PrintLogin"), "*.cs").Select(File.ReadAllText);
            // The pattern captures literal keys written as GetIDString("Key") or Tag = "Key"; for
            // GetIDString("SettingsFormTitle") it yields SettingsFormTitle. Restore is dropped,
            // and Limit1 to Limit8 are added by hand because the pattern does not capture them.
            var keys = sources.SelectMany(s => Regex.Matches(s, "(?:GetIDString\\(|Tag = )\"(\\w+)\"[);]").Cast<Match>())
                .Select(m => m.Groups[1].Value).Where(k => k != "Restore")
                .Concat(Enumerable.Range(1, 8).Select(i => "Limit" + i)).Distinct().ToList();
            // This stops the test passing with nothing checked if the pattern ever stops matching.
            Assert.Contains("SettingsFormTitle", keys);
            foreach (var lang in new[] { "TC", "EN" })
            {
                Assert.Equal(1, MLang.LoadFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lang", lang)));
                // Each key is checked right after its language is loaded, so it is resolved
                // against that language.
                Assert.DoesNotContain(keys, k => string.IsNullOrEmpty(MLang.GetIDString(k)));
            }
            Assert.Equal("English", MLang.GetMLangValue("EN"));
            Assert.Equal("繁體中文", MLang.GetMLangValue("TC"));
        }

        [Fact]
        public void InstallerReachesTheFirewallWithTheTargetPath()
        {
            var log = App.NewDir("").FullName;
            // The trailing slash matters because the assertion below joins the exe name straight
            // onto this path.
            var target = Path.Combine(log, "Program Files") + "/";
            // Mono reads this variable and writes event log entries as files under the given
            // directory, which the test then reads back as *.log files.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + log);
            var installer = new installer.Installer1 { Context = new InstallContext() };
            installer.Context.Parameters["TARGETDIR"] = target;
            installer.Install(new Hashtable());
            installer.Uninstall(null);
            var entries = Directory.GetFiles(log, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText).ToList();
            // Install and uninstall each log the full exe path once, so exactly two entries are
            // expected.
            Assert.Equal(2, entries.Count(e => e.Contains("[" + target + "PrintLogin.exe]")));
            Assert.Contains(entries, e => e.Contains("AppFirewallException.SetupWindowsFirewall"));
            Assert.Contains(entries, e => e.Contains("AppFirewallException.DeleteWindowsFirewall"));
        }
    }
}
