/*
 * Checks that a saved menu and right dock setting come back from Program.Load, using a fresh
 * folder under the temp path.
 */
using Xunit;

namespace MegaLauncher.Tests;

public class LauncherStorageTests
{
    [Fact]
    public void SavedMenuAndRightDockComeBackOnTheNextStart()
    {
        // The random folder does not exist yet, so the first Load finds no files and returns an
        // empty menu and default settings.
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "MegaLauncher");
        var (menu, visual) = Program.Load(folder);
        Assert.Empty(menu);
        Assert.True(visual.RightDockVisible);

        visual.RightDockVisible = false;
        Program.Save(folder, [new LauncherMenuItem("내 게임", "Recent", "\uE81C"), new LauncherMenuItem("홈", "Home", "\uE80F")], visual);
        (menu, visual) = Program.Load(folder);

        Assert.Equal(["내 게임|Recent|\uE81C", "홈|Home|\uE80F"], menu.Select(x => $"{x.Name}|{x.Kind}|{x.Glyph}"));
        Assert.False(visual.RightDockVisible);
        // Removes the random parent folder, not only the MegaLauncher folder inside it.
        Directory.Delete(Path.GetDirectoryName(folder)!, true);
    }
}
