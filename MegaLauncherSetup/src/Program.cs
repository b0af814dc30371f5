/*
 * Installs or uninstalls MEGA LAUNCHER for the current user from one executable. Main runs
 * Uninstall when given /uninstall, and otherwise shows SetupWindow, which calls Install. Install
 * unpacks the embedded payload, copies this executable in as the uninstaller, creates shortcuts
 * and writes an uninstall entry that runs this same program with /uninstall. Uninstall removes
 * those shortcuts and the entry, then deletes its own folder through a delayed cmd process.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32;

namespace MegaLauncherSetup;

public static class Program
{
    private const string AppName = "MEGA LAUNCHER";
    /// <summary>
    /// Resolves to %LOCALAPPDATA%\Programs\MegaLauncher, a per-user location, and is recomputed on
    /// each access.
    /// </summary>
    private static string DefaultFolder =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Programs", "MegaLauncher");

    public static string InstallFolder => DefaultFolder;

    /// <summary>
    /// WPF windows and the WScript.Shell COM object used for shortcuts both need a single-threaded
    /// apartment.
    /// </summary>
    [STAThread]
    public static void Main(string[] args)
    {
        // The switch matches case-insensitively anywhere in the arguments. It is the one written
        // into UninstallString, so the copied uninstaller comes here and never shows the setup
        // window.
        if (args.Any(a => a.Equals("/uninstall", StringComparison.OrdinalIgnoreCase)))
        {
            Uninstall();
            return;
        }
        new Application().Run(new SetupWindow());
    }

    private static void Uninstall()
    {
        if (MessageBox.Show("MEGA LAUNCHER를 제거할까요?", AppName,
            MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) return;

        DeleteShortcut(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
        DeleteShortcut(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs"));
        DeleteShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Startup));
        // Passing false plus the empty catch let uninstall go on when the entry is absent or
        // cannot be removed.
        try { Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\MegaLauncher", false); } catch { }

        // This is the folder this executable runs from, not the InstallLocation value in the
        // registry.
        var folder = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        // A launcher still running from this folder would keep its files locked against rmdir.
        StopRunningLauncher(folder);
        // ping sends three echoes about a second apart, so rmdir starts roughly two seconds later.
        // That gives this process time to exit and release its own file before the whole folder,
        // uninstaller included, is removed.
        var command = "/c ping 127.0.0.1 -n 3 > nul & rmdir /s /q \"" + folder + "\"";
        Process.Start(new ProcessStartInfo("cmd.exe", command) { CreateNoWindow = true, UseShellExecute = false });
    }

    private static void DeleteShortcut(string folder)
    {
        try { File.Delete(Path.Combine(folder, "MEGA LAUNCHER.lnk")); } catch { }
    }

    public static void Install(string folder, bool desktop, bool startMenu, bool startup)
    {
        // Must come before the copy loop, since File.Create on a launcher file still in use would
        // fail.
        StopRunningLauncher(folder);
        Directory.CreateDirectory(folder);
        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        const string prefix = "MegaLauncher.Setup.Payload.";
        // The text after the prefix becomes the file name, so
        // MegaLauncher.Setup.Payload.MegaLauncher.exe is written as folder\MegaLauncher.exe. No
        // subfolders are created, and File.Create overwrites existing files.
        foreach (var resource in assembly.GetManifestResourceNames().Where(n => n.StartsWith(prefix, StringComparison.Ordinal)))
        {
            var name = resource[prefix.Length..];
            var target = Path.Combine(folder, name);
            using var input = assembly.GetManifestResourceStream(resource)!;
            using var output = File.Create(target);
            input.CopyTo(output);
        }

        var app = Path.Combine(folder, "MegaLauncher.exe");
        var uninstall = Path.Combine(folder, "Uninstall-MegaLauncher.exe");
        // This setup executable itself becomes the uninstaller, which is why Main handles
        // /uninstall.
        File.Copy(Environment.ProcessPath!, uninstall, true);

        if (desktop) CreateShortcut(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "MEGA LAUNCHER.lnk"), app, folder);
        if (startMenu) CreateShortcut(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs", "MEGA LAUNCHER.lnk"), app, folder);
        var startupShortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "MEGA LAUNCHER.lnk");
        // Leaving startup unchecked removes an autostart shortcut from an earlier install.
        // Unchecked desktop and Start menu shortcuts are left as they are.
        if (startup) CreateShortcut(startupShortcut, app, folder);
        else DeleteShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Startup));

        // Per-user entry in the Windows installed-apps list. NoModify and NoRepair hide those
        // actions, and ",0" selects the first icon in the exe.
        using var key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\MegaLauncher")!;
        key.SetValue("DisplayName", AppName);
        key.SetValue("DisplayVersion", "1.3.2");
        key.SetValue("Publisher", "MEGA");
        key.SetValue("InstallLocation", folder);
        key.SetValue("DisplayIcon", app + ",0");
        key.SetValue("UninstallString", "\"" + uninstall + "\" /uninstall");
        key.SetValue("NoModify", 1);
        key.SetValue("NoRepair", 1);
        Process.Start(new ProcessStartInfo(app) { UseShellExecute = true });
    }

    private static void StopRunningLauncher(string folder)
    {
        // Matching is by full path, case-insensitive, so a same-named launcher run from another
        // folder is left running.
        var fullPath = Path.GetFullPath(Path.Combine(folder, "MegaLauncher.exe"));
        foreach (var process in Process.GetProcessesByName("MegaLauncher"))
        {
            try
            {
                if (!String.Equals(Path.GetFullPath(process.MainModule?.FileName ?? ""), fullPath, StringComparison.OrdinalIgnoreCase)) continue;
                // Asks the main window to close and waits 2.5 seconds. If that fails or times out,
                // the whole process tree is killed and awaited for up to 5 seconds.
                if (process.CloseMainWindow() && process.WaitForExit(2500)) continue;
                process.Kill(true);
                process.WaitForExit(5000);
            }
            catch (InvalidOperationException) { continue; }
            // A same-named process of another user or an elevated one cannot be read; it is skipped.
            catch (System.ComponentModel.Win32Exception) { continue; }
            finally { process.Dispose(); }
        }
    }

    private static void CreateShortcut(string shortcut, string target, string workingDirectory)
    {
        // Creates the parent folder in case Start menu Programs does not exist yet; Save creates
        // or overwrites the .lnk.
        Directory.CreateDirectory(Path.GetDirectoryName(shortcut)!);
        var shellType = Type.GetTypeFromProgID("WScript.Shell")!;
        dynamic shell = Activator.CreateInstance(shellType)!;
        dynamic link = shell.CreateShortcut(shortcut);
        link.TargetPath = target;
        link.WorkingDirectory = workingDirectory;
        link.IconLocation = target + ",0";
        link.Description = AppName;
        link.Save();
        if (Marshal.IsComObject(link)) Marshal.FinalReleaseComObject(link);
        if (Marshal.IsComObject(shell)) Marshal.FinalReleaseComObject(shell);
    }

}
