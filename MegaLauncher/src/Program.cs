using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace MegaLauncher;

public static class Program
{
    /// <summary>
    /// The left menu and the visual settings are kept as menu.json and visual.json in the user's
    /// application data folder.
    /// </summary>
    private static readonly string Folder =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MegaLauncher");

    [STAThread]
    public static void Main()
    {
        var (menu, visual) = Load(Folder);
        var editor = new MenuEditorWindow(menu, visual.RightDockVisible);
        // 저장 returns true. After 취소 or the close button nothing is written, since Result holds
        // the unsaved edits.
        if (editor.ShowDialog() != true) return;
        visual.RightDockVisible = editor.RightDockVisible;
        Save(Folder, editor.Result, visual);
    }

    /// <summary>
    /// A file that does not exist yet gives an empty menu or the default settings.
    /// </summary>
    public static (List<LauncherMenuItem> Menu, VisualSettings Visual) Load(string folder)
    {
        var menuFile = Path.Combine(folder, "menu.json");
        var visualFile = Path.Combine(folder, "visual.json");
        var menu = File.Exists(menuFile) ? JsonSerializer.Deserialize<List<LauncherMenuItem>>(File.ReadAllText(menuFile)) : null;
        var visual = File.Exists(visualFile) ? JsonSerializer.Deserialize<VisualSettings>(File.ReadAllText(visualFile)) : null;
        return (menu ?? [], visual ?? new VisualSettings());
    }

    public static void Save(string folder, List<LauncherMenuItem> menu, VisualSettings visual)
    {
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "menu.json"), JsonSerializer.Serialize(menu));
        File.WriteAllText(Path.Combine(folder, "visual.json"), JsonSerializer.Serialize(visual));
    }
}
