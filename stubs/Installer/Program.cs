// Stand-in for the agent's installer. It leaves what the installer leaves on a Windows machine:
//   mono Installer.exe <folder> <server URL> <client id>
// InstallLocation in the registry, ClientID and UUID, bin\Agentcfg.ct, bin\TalteVikLog\, GCB\
// and 7za.exe. Run it as its own process, before a program that reads these values starts.
using System;
using System.IO;
using Microsoft.Win32;

static class Installer
{
    static int Main(string[] args)
    {
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: Installer.exe <folder> <server URL> <client id>");
            return 2;
        }
        string folder = Path.GetFullPath(args[0]).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(Path.Combine(folder, "bin", "TalteVikLog"));
        Directory.CreateDirectory(Path.Combine(folder, "GCB"));
        File.WriteAllText(Path.Combine(folder, "bin", "Agentcfg.ct"),
            "{\"ServerURL\": \"" + args[1] + "\", \"VANS\": \"" + args[1] + "\"}");
        string zip = Path.Combine(folder, "7za.exe");
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7za.exe"), zip, true);

        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\TalteVik_Desktop_is1"))
        {
            key.SetValue("InstallLocation", folder);
        }
        string uuid = Environment.Is64BitOperatingSystem ? @"SOFTWARE\WOW6432Node\Microsoft\TalteVikUuid" : @"SOFTWARE\Microsoft\TalteVikUuid";
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(uuid))
        {
            key.SetValue("ClientID", args[2]);
            key.SetValue("UUID", Guid.NewGuid().ToString());
        }
        Console.WriteLine("installed in " + folder);
        return 0;
    }
}
