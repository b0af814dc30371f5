/*
 * Checks that the setup assembly embeds the launcher files under the prefix Install copies from,
 * and that its WPF resources include setup.ico.
 */
using System.Resources;
using Xunit;

namespace MegaLauncher.Tests;

public class SetupPayloadTests
{
    [Fact]
    public void SetupCarriesTheLauncherAndItsIcon()
    {
        var assembly = typeof(MegaLauncherSetup.Program).Assembly;
        var names = assembly.GetManifestResourceNames();
        foreach (var file in new[] { "MegaLauncher.exe", "MegaLauncher.dll", "MegaLauncher.runtimeconfig.json", "MegaLauncher.deps.json" })
            Assert.Contains("MegaLauncher.Setup.Payload." + file, names);

        // A Windows executable begins with the bytes MZ, so the embedded exe must start with them.
        using (var exe = assembly.GetManifestResourceStream("MegaLauncher.Setup.Payload.MegaLauncher.exe")!)
            Assert.Equal("MZ"u8.ToArray(), new[] { (byte)exe.ReadByte(), (byte)exe.ReadByte() });

        // The compiled WPF resources sit in one .g.resources stream, read here as key and value
        // pairs.
        using var wpf = new ResourceReader(assembly.GetManifestResourceStream("MegaLauncherSetup.g.resources")!);
        Assert.Contains("setup.ico", wpf.Cast<System.Collections.DictionaryEntry>().Select(e => (string)e.Key));
    }
}
