// Stand-in for the installer host (installutil.exe or the setup's custom-action host of Windows).
// Mono's own installutil.exe hands an Installer no InstallContext, passes it no /KEY=value
// parameters and calls Install for /u as well, so Installer1 cannot run under it.
// Usage: mono InstallUtil.exe [/u] [/KEY=value ...] assembly.dll
// It creates each [RunInstaller(true)] Installer of the assembly, gives it the parameters as
// its Context, and calls Install, or Uninstall with /u (or /uninstall).
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

static class InstallUtil
{
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("Usage: InstallUtil [/u] [/KEY=value ...] assembly");
            return 1;
        }
        var context = new InstallContext();
        bool uninstall = false;
        for (int i = 0; i < args.Length - 1; i++)
        {
            var arg = args[i].TrimStart('/', '-');
            if (arg == "u" || arg == "uninstall")
                uninstall = true;
            else if (arg.Contains("="))
                context.Parameters[arg.Substring(0, arg.IndexOf('='))] = arg.Substring(arg.IndexOf('=') + 1);
        }
        var assembly = Assembly.LoadFrom(Path.GetFullPath(args[args.Length - 1]));
        foreach (var type in assembly.GetTypes())
        {
            var run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
            if (!typeof(Installer).IsAssignableFrom(type) || run == null || !run.RunInstaller)
                continue;
            var installer = (Installer)Activator.CreateInstance(type);
            installer.Context = context;
            if (uninstall)
                installer.Uninstall(null);
            else
                installer.Install(new Hashtable());
            Console.WriteLine((uninstall ? "Uninstalled: " : "Installed: ") + type.FullName);
        }
        return 0;
    }
}
