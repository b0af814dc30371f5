/*
 * Builds the installer window in code and passes the user's choices to Program.Install. The folder
 * box starts at Program.InstallFolder, and Browse can rewrite it. The install button passes the
 * box text and the three check boxes as booleans. Success shows a message and closes the window,
 * which ends Application.Run in Main; failure restores the button and reports the exception
 * message.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;

namespace MegaLauncherSetup;

public sealed class SetupWindow : Window
{
    /// <summary>
    /// Install receives this text as typed, so direct edits count as much as Browse results.
    /// </summary>
    private readonly TextBox folder = new() { Text = Program.InstallFolder, Height = 34, Padding = new Thickness(10, 6, 10, 6), Background = new SolidColorBrush(Color.FromRgb(34, 50, 73)), Foreground = Brushes.White, BorderBrush = new SolidColorBrush(Color.FromRgb(92, 124, 170)) };
    private readonly CheckBox desktop = new() { Content = "바탕화면 바로가기 만들기", IsChecked = true, Margin = new Thickness(0, 7, 0, 7), Foreground = Brushes.White };
    private readonly CheckBox startMenu = new() { Content = "시작 메뉴 바로가기 만들기", IsChecked = true, Margin = new Thickness(0, 7, 0, 7), Foreground = Brushes.White };
    /// <summary>
    /// Off by default, and leaving it off makes Install delete any existing startup shortcut.
    /// </summary>
    private readonly CheckBox startup = new() { Content = "Windows 시작 시 MEGA LAUNCHER 자동 실행", IsChecked = false, Margin = new Thickness(0, 7, 0, 7), Foreground = Brushes.White };
    private readonly Button install = new() { Content = "설치", Height = 42, Margin = new Thickness(0, 22, 0, 0), Background = new SolidColorBrush(Color.FromRgb(105, 130, 255)), Foreground = Brushes.White, BorderThickness = new Thickness(0), FontWeight = FontWeights.SemiBold };

    public SetupWindow()
    {
        Title = "MEGA LAUNCHER 설치";
        Width = 520; Height = 455; ResizeMode = ResizeMode.NoResize; WindowStartupLocation = WindowStartupLocation.CenterScreen;
        Background = new SolidColorBrush(Color.FromRgb(21, 34, 53));
        Foreground = Brushes.White;
        Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("pack://application:,,,/setup.ico"));

        var root = new StackPanel { Margin = new Thickness(42, 34, 42, 28) };
        root.Children.Add(new TextBlock { Text = "MEGA LAUNCHER", FontSize = 26, FontWeight = FontWeights.Bold });
        root.Children.Add(new TextBlock { Text = "Windows 데스크톱 런처 설치", FontSize = 12, Opacity = .7, Margin = new Thickness(0, 5, 0, 25) });
        root.Children.Add(new TextBlock { Text = "설치 위치", FontSize = 12, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 7) });

        var row = new Grid();
        row.ColumnDefinitions.Add(new ColumnDefinition());
        // Column 0 keeps the default star width and fills the remaining space for the path box;
        // column 1 is fixed at 82 for the browse button.
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(82) });
        row.Children.Add(folder);
        var browse = new Button { Content = "찾아보기", Margin = new Thickness(8, 0, 0, 0), Background = new SolidColorBrush(Color.FromRgb(48, 67, 94)), Foreground = Brushes.White, BorderThickness = new Thickness(0) };
        Grid.SetColumn(browse, 1); row.Children.Add(browse);
        browse.Click += (_, _) => Browse();
        root.Children.Add(row);

        root.Children.Add(new TextBlock { Text = "바로가기 및 시작 옵션", FontSize = 12, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 22, 0, 5) });
        root.Children.Add(desktop);
        root.Children.Add(startMenu);
        root.Children.Add(startup);
        root.Children.Add(install);
        install.Click += (_, _) => DoInstall();
        Content = root;
    }

    private void Browse()
    {
        var dialog = new OpenFolderDialog
        {
            Title = "MEGA LAUNCHER 설치 폴더 선택",
            InitialDirectory = folder.Text
        };
        // Appends MegaLauncher to the chosen folder, so picking D:\Apps gives
        // D:\Apps\MegaLauncher. Cancelling leaves the box unchanged.
        if (dialog.ShowDialog() == true) folder.Text = Path.Combine(dialog.FolderName, "MegaLauncher");
    }

    private void DoInstall()
    {
        try
        {
            // The button is disabled and relabelled for the install and restored only in the catch
            // block, because success closes the window.
            install.IsEnabled = false;
            install.Content = "설치 중...";
            // IsChecked is bool?, so comparing with true turns an unset state into false.
            Program.Install(folder.Text, desktop.IsChecked == true, startMenu.IsChecked == true, startup.IsChecked == true);
            MessageBox.Show("설치가 완료되었습니다.", "MEGA LAUNCHER", MessageBoxButton.OK, MessageBoxImage.Information);
            // Install has already started the launcher, so closing here only ends setup.
            Close();
        }
        catch (Exception ex)
        {
            install.IsEnabled = true;
            install.Content = "설치";
            // Any exception from Install, such as a locked payload file or a failed registry
            // write, is shown here after the fixed failure text.
            MessageBox.Show("설치에 실패했습니다.\n" + ex.Message, "MEGA LAUNCHER", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
