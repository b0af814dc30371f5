/*
 * A modal WPF dialog for editing the launcher's left-hand menu: the user can add, delete, rename,
 * reorder and re-icon entries, toggle the right-side quick bar, or restore a fixed default set.
 * All edits act on a private copy of the caller's items. Each change writes to that list and then
 * calls Refresh, which rebuilds the list box and calls LoadSelection to reload the editor fields.
 * A shared updating flag stops the list and field change events from feeding back into each other
 * while the code itself is setting the controls. The caller reads Result and RightDockVisible
 * after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shell;

namespace MegaLauncher;


public sealed class MenuEditorWindow : Window
{
    /// <summary>
    /// Working list that every edit mutates in place; the list box, name box and icon combo are all
    /// views over it, addressed by the list box's SelectedIndex.
    /// </summary>
    private readonly List<LauncherMenuItem> items;
    /// <summary>
    /// Re-entrancy guard: true while code is setting ItemsSource, SelectedIndex, Text or the combo
    /// selection, so the change handlers those setters fire return early instead of writing back
    /// into items.
    /// </summary>
    private bool updating;
    /// <summary>
    /// Exposes the working list itself, not a copy, so it holds whatever edits were made before the
    /// dialog closed.
    /// </summary>
    public List<LauncherMenuItem> Result => items;

    /// <summary>
    /// IsChecked is a nullable bool, so comparing with true maps an indeterminate (null) state to
    /// false.
    /// </summary>
    public bool RightDockVisible => rightDockToggle.IsChecked == true;
    private readonly ListBox list = new();
    private readonly TextBox name = new();
    private readonly ComboBox icon = new();
    private readonly CheckBox rightDockToggle = new();
    private readonly TextBlock previewGlyph = new();
    private readonly TextBlock previewName = new();
    /// <summary>
    /// Label and glyph pairs for the icon combo; the combo's items are built from this array in the
    /// same order, so a combo index is also an index into this array.
    /// </summary>
    private static readonly (string Text, string Glyph)[] Icons =
    [
        ("홈", "\uE80F"), ("게임", "\uE7FC"), ("업무", "\uE821"), ("도구", "\uE90F"),
        ("즐겨찾기", "\uE734"), ("최근 실행", "\uE81C"), ("폴더", "\uE8B7"), ("앱", "\uE71D")
    ];

    public MenuEditorWindow(IEnumerable<LauncherMenuItem> source, bool rightDockVisible = true)
    {
        // Builds new LauncherMenuItem objects from each source entry's Name, Kind and Glyph, so
        // renaming or re-iconing here assigns to these new objects rather than to the caller's.
        items = source.Select(x => new LauncherMenuItem(x.Name, x.Kind, x.Glyph)).ToList();
        Title = "왼쪽 메뉴 편집";
        Width = 680; Height = 570; ResizeMode = ResizeMode.NoResize;
        // With no system chrome and a transparent background, the rounded Border built below is
        // the visible window shape, and the title grid's DragMove handler replaces the missing
        // title bar.
        WindowStartupLocation = WindowStartupLocation.CenterOwner; WindowStyle = WindowStyle.None;
        AllowsTransparency = true; Background = Brushes.Transparent; Foreground = Brushes.White;
        FontFamily = new FontFamily("Segoe UI Variable");

        var panel = new Border { CornerRadius = new CornerRadius(18), Background = new SolidColorBrush(Color.FromArgb(248, 20, 33, 53)), BorderBrush = new SolidColorBrush(Color.FromArgb(145, 148, 183, 229)), BorderThickness = new Thickness(1), Effect = new DropShadowEffect { BlurRadius = 30, ShadowDepth = 10, Opacity = .55, Color = Color.FromRgb(3,12,28) } };
        var root = new Grid();
        root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(74) });
        root.RowDefinitions.Add(new RowDefinition());
        root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(76) });
        panel.Child = root;

        var title = new Grid { Background = Brushes.Transparent, Margin = new Thickness(26,0,16,0) };
        title.ColumnDefinitions.Add(new ColumnDefinition());
        title.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        // DragMove throws unless the left button is down, hence the state check before calling it.
        title.MouseLeftButtonDown += (_, e) => { if (e.LeftButton == MouseButtonState.Pressed) DragMove(); };
        var titleStack = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        titleStack.Children.Add(new TextBlock { Text = "왼쪽 메뉴 편집", FontSize = 20, FontWeight = FontWeights.SemiBold });
        titleStack.Children.Add(new TextBlock { Text = "메뉴를 추가하고 순서를 자유롭게 바꿔보세요", FontSize = 11, Opacity = .58, Margin = new Thickness(0,4,0,0) });
        title.Children.Add(titleStack);
        // Assigning DialogResult closes a window shown with ShowDialog and makes ShowDialog return
        // false.
        var close = MakeButton("\uE711", () => DialogResult = false, 42);
        close.FontFamily = new FontFamily("Segoe Fluent Icons"); close.FontSize = 13; close.Background = Brushes.Transparent; Grid.SetColumn(close,1);
        title.Children.Add(close);
        root.Children.Add(title);
        var divider = new Border { Height = 1, Background = new SolidColorBrush(Color.FromArgb(35,255,255,255)), VerticalAlignment = VerticalAlignment.Bottom };
        root.Children.Add(divider);

        var content = new Grid { Margin = new Thickness(26,20,26,14) };
        content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(276) });
        content.ColumnDefinitions.Add(new ColumnDefinition());
        Grid.SetRow(content, 1); root.Children.Add(content);

        var left = new Grid();
        left.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        left.RowDefinitions.Add(new RowDefinition());
        left.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        content.Children.Add(left);
        left.Children.Add(new TextBlock { Text = "메뉴 항목", FontSize = 12, FontWeight = FontWeights.SemiBold, Margin = new Thickness(2,0,0,10) });
        list.Background = Brushes.Transparent; list.Foreground = Brushes.White; list.BorderThickness = new Thickness(0);
        list.ItemContainerStyle = ListStyle();
        // Each selection change reloads the editor fields; LoadSelection itself ignores the event
        // while updating is set.
        list.SelectionChanged += (_, _) => LoadSelection();
        var listCard = Card(list, new Thickness(0)); Grid.SetRow(listCard, 1); left.Children.Add(listCard);
        var reorder = new Grid { Margin = new Thickness(0,10,0,0) };
        reorder.ColumnDefinitions.Add(new ColumnDefinition()); reorder.ColumnDefinitions.Add(new ColumnDefinition());
        var up = MakeButton("↑  위로", () => Move(-1));
        var down = MakeButton("↓  아래로", () => Move(1));
        up.Margin = new Thickness(0,0,5,0); down.Margin = new Thickness(5,0,0,0); Grid.SetColumn(down,1);
        reorder.Children.Add(up); reorder.Children.Add(down); Grid.SetRow(reorder,2); left.Children.Add(reorder);

        var right = new StackPanel { Margin = new Thickness(24,0,0,0) }; Grid.SetColumn(right,1); content.Children.Add(right);
        var previewWrap = new Grid { Height = 86, Margin = new Thickness(0,0,0,18) };
        previewWrap.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(74) });
        previewWrap.ColumnDefinitions.Add(new ColumnDefinition());
        var iconChip = new Border { Width = 58, Height = 58, CornerRadius = new CornerRadius(17), Background = new LinearGradientBrush(Color.FromArgb(105,151,119,255), Color.FromArgb(82,73,191,255), 45), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
        previewGlyph.FontFamily = new FontFamily("Segoe Fluent Icons"); previewGlyph.FontSize = 27; previewGlyph.HorizontalAlignment = HorizontalAlignment.Center; previewGlyph.VerticalAlignment = VerticalAlignment.Center; iconChip.Child = previewGlyph;
        previewWrap.Children.Add(iconChip);
        var word = new StackPanel { VerticalAlignment = VerticalAlignment.Center }; word.Children.Add(new TextBlock { Text = "미리보기", FontSize = 10, Opacity=.55 });
        previewName.FontSize = 18; previewName.FontWeight = FontWeights.SemiBold; previewName.Margin = new Thickness(0,4,0,0); word.Children.Add(previewName);
        Grid.SetColumn(word,1); previewWrap.Children.Add(word); right.Children.Add(Card(previewWrap, new Thickness(15,0,15,0)));
        right.Children.Add(FieldLabel("메뉴 이름"));
        StyleInput(name);
        name.TextChanged += (_, _) => ApplyName();
        right.Children.Add(InputShell(name));
        right.Children.Add(FieldLabel("아이콘"));
        StyleInput(icon);
        // Only the labels go into the combo, so ApplyIcon and LoadSelection translate between
        // combo index and glyph through Icons.
        icon.ItemsSource = Icons.Select(x => x.Text).ToList();
        icon.SelectionChanged += (_, _) => ApplyIcon();
        right.Children.Add(InputShell(icon));
        var actions = new Grid { Margin = new Thickness(0,10,0,0) };
        actions.ColumnDefinitions.Add(new ColumnDefinition()); actions.ColumnDefinitions.Add(new ColumnDefinition());
        var add = MakeButton("＋  새 메뉴", Add);
        var delete = MakeButton("\uE74D  삭제", Delete);
        delete.FontFamily = new FontFamily("Segoe UI Variable"); delete.Foreground = new SolidColorBrush(Color.FromRgb(255,179,190));
        add.Margin = new Thickness(0,0,5,0); delete.Margin = new Thickness(5,0,0,0); Grid.SetColumn(delete,1);
        actions.Children.Add(add); actions.Children.Add(delete); right.Children.Add(actions);


        rightDockToggle.Content = "우측 퀵바 표시";
        rightDockToggle.IsChecked = rightDockVisible;
        rightDockToggle.FontSize = 12; rightDockToggle.Foreground = Brushes.White;
        rightDockToggle.Margin = new Thickness(3,16,0,0);
        rightDockToggle.ToolTip = "YouTube, Melon, OP.GG 등 우측 바로가기 모음을 표시하거나 숨깁니다.";
        right.Children.Add(rightDockToggle);

        var footer = new Grid { Margin = new Thickness(26,13,19,17) };
        footer.ColumnDefinitions.Add(new ColumnDefinition()); footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        Grid.SetRow(footer,2); root.Children.Add(footer);
        var reset = MakeButton("\uE777  기본값 복원", Reset, 112); reset.HorizontalAlignment = HorizontalAlignment.Left;
        footer.Children.Add(reset);
        var buttons = new StackPanel { Orientation = Orientation.Horizontal };
        var cancel = MakeButton("취소", () => DialogResult = false, 84);
        // Save closes the dialog with a true result and does no separate commit, because items has
        // already been changed in place.
        var save = MakeButton("저장", () => DialogResult = true, 102);
        save.Background = new LinearGradientBrush(Color.FromRgb(119,104,245), Color.FromRgb(70,164,238), 0); save.FontWeight = FontWeights.SemiBold;
        save.Margin = new Thickness(8,0,0,0);
        buttons.Children.Add(cancel); buttons.Children.Add(save);
        Grid.SetColumn(buttons,1); footer.Children.Add(buttons);
        Content = panel;
        // Refresh clamps the initial -1 selection to 0 when items is non-empty, so the first entry
        // is loaded into the editor before the window is shown.
        Refresh();
        if (items.Count>0) list.SelectedIndex = 0;
    }

    private Border Card(UIElement child, Thickness padding) => new()
    {
        CornerRadius = new CornerRadius(13), Padding = padding,
        Background = new SolidColorBrush(Color.FromArgb(30,255,255,255)),
        BorderBrush = new SolidColorBrush(Color.FromArgb(45,255,255,255)),
        BorderThickness = new Thickness(1), Child = child
    };

    /// <summary>
    /// Small caption placed above each input shell in the right-hand column.
    /// </summary>
    private TextBlock FieldLabel(string text) => new()
    {
        Text = text, FontSize = 11, FontWeight = FontWeights.SemiBold, Opacity = .78,
        Margin = new Thickness(2,0,0,7)
    };

    /// <summary>
    /// Strips the control's own border and background so the rounded InputShell around it supplies
    /// the visible frame; it takes Control so it serves both the TextBox and the ComboBox.
    /// </summary>
    private void StyleInput(Control control)
    {
        control.Height = 38;
        control.Padding = new Thickness(12,6,12,6);
        control.Foreground = Brushes.White;
        control.Background = Brushes.Transparent;
        control.BorderThickness = new Thickness(0);
    }

    private Border InputShell(Control control) => new()
    {
        Height = 42, Margin = new Thickness(0,0,0,16), CornerRadius = new CornerRadius(11),
        Background = new SolidColorBrush(Color.FromArgb(35,255,255,255)),
        BorderBrush = new SolidColorBrush(Color.FromArgb(60,255,255,255)),
        BorderThickness = new Thickness(1), Child = control
    };

    /// <summary>
    /// All buttons share the rounded template, and the supplied action runs on every Click;
    /// minWidth lets the footer buttons differ in size.
    /// </summary>
    private Button MakeButton(string text, Action action, double minWidth = 92)
    {
        var button = new Button
        {
            Content = text, MinWidth = minWidth, Height = 38,
            Padding = new Thickness(13,4,13,4),
            Foreground = Brushes.White,
            Background = new SolidColorBrush(Color.FromArgb(34,255,255,255)),
            BorderBrush = new SolidColorBrush(Color.FromArgb(45,255,255,255)),
            BorderThickness = new Thickness(1), Cursor = Cursors.Hand,
            Template = RoundedButtonTemplate()
        };
        button.Click += (_, _) => action();
        return button;
    }

    /// <summary>
    /// Background, border brush and thickness are bound to the templated Button, so values set per
    /// button in MakeButton or afterwards show through.
    /// </summary>
    private ControlTemplate RoundedButtonTemplate()
    {
        var template = new ControlTemplate(typeof(Button));
        var border = new FrameworkElementFactory(typeof(Border));
        border.Name = "ButtonChrome";
        border.SetValue(Border.CornerRadiusProperty, new CornerRadius(10));
        border.SetBinding(Border.BackgroundProperty, new System.Windows.Data.Binding("Background") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });
        border.SetBinding(Border.BorderBrushProperty, new System.Windows.Data.Binding("BorderBrush") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });
        border.SetBinding(Border.BorderThicknessProperty, new System.Windows.Data.Binding("BorderThickness") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });
        var content = new FrameworkElementFactory(typeof(ContentPresenter));
        content.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
        content.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
        content.SetBinding(MarginProperty, new System.Windows.Data.Binding("Padding") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });
        border.AppendChild(content);
        template.VisualTree = border;
        // These setters target the named chrome Border directly; template trigger values outrank
        // the template's bindings, so on hover even the gradient Save button shows the flat hover
        // brush.
        var hover = new Trigger { Property = IsMouseOverProperty, Value = true };
        hover.Setters.Add(new Setter(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(58,255,255,255)), "ButtonChrome"));
        template.Triggers.Add(hover);
        var pressed = new Trigger { Property = ButtonBase.IsPressedProperty, Value = true };
        pressed.Setters.Add(new Setter(OpacityProperty, 0.72, "ButtonChrome"));
        template.Triggers.Add(pressed);
        return template;
    }

    private Style ListStyle()
    {
        var style = new Style(typeof(ListBoxItem));
        style.Setters.Add(new Setter(MarginProperty, new Thickness(6,4,6,4)));
        style.Setters.Add(new Setter(PaddingProperty, new Thickness(13,11,13,11)));
        style.Setters.Add(new Setter(HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
        style.Setters.Add(new Setter(BackgroundProperty, Brushes.Transparent));
        style.Setters.Add(new Setter(BorderThicknessProperty, new Thickness(0)));
        style.Setters.Add(new Setter(TemplateProperty, ListItemTemplate()));
        return style;
    }

    /// <summary>
    /// Template triggers here set the ListBoxItem's own Background, which the Tile border is bound
    /// to; they outrank the transparent value from the style setter.
    /// </summary>
    private ControlTemplate ListItemTemplate()
    {
        var template = new ControlTemplate(typeof(ListBoxItem));
        var border = new FrameworkElementFactory(typeof(Border));
        border.Name = "Tile";
        border.SetValue(Border.CornerRadiusProperty, new CornerRadius(9));
        border.SetBinding(Border.BackgroundProperty, new System.Windows.Data.Binding("Background") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });
        var content = new FrameworkElementFactory(typeof(ContentPresenter));
        content.SetValue(MarginProperty, new Thickness(12,9,12,9));
        border.AppendChild(content);
        template.VisualTree = border;
        var hover = new Trigger { Property = IsMouseOverProperty, Value = true };
        hover.Setters.Add(new Setter(BackgroundProperty, new SolidColorBrush(Color.FromArgb(28,255,255,255))));
        template.Triggers.Add(hover);
        // Added after the hover trigger, so when an item is both hovered and selected this later
        // trigger wins and the selection gradient stays visible.
        var selected = new Trigger { Property = ListBoxItem.IsSelectedProperty, Value = true };
        selected.Setters.Add(new Setter(BackgroundProperty, new LinearGradientBrush(Color.FromArgb(90,126,103,244), Color.FromArgb(58,73,175,244), 0)));
        template.Triggers.Add(selected);
        return template;
    }

    /// <summary>
    /// Rebuilds the list box from items and keeps the old selection index, clamped to the new
    /// range. For example, with 3 items and index 2 selected, Delete removes it, current is still
    /// 2, and Clamp(2, 0, 1) selects index 1. With no items left the selection becomes -1.
    /// </summary>
    private void Refresh()
    {
        // Read before ItemsSource is cleared, because clearing the source resets SelectedIndex to
        // -1.
        var current = list.SelectedIndex;
        updating = true;
        list.ItemsSource = null;
        // Each row is a plain string of glyph and name, so the rows carry no reference back to the
        // LauncherMenuItem; position in items is the only link.
        list.ItemsSource = items.Select(x => $"{x.Glyph}     {x.Name}").ToList();
        list.SelectedIndex = items.Count==0 ? -1 : Math.Clamp(current, 0, items.Count-1);
        updating = false;
        // Called only after updating is cleared, because LoadSelection returns at once while the
        // flag is set.
        LoadSelection();
    }

    /// <summary>
    /// Copies the selected item into the name box, icon combo and preview. It sets updating so the
    /// TextChanged and SelectionChanged events this causes are ignored by ApplyName and ApplyIcon.
    /// </summary>
    private void LoadSelection()
    {
        if (updating) return;
        int i = list.SelectedIndex;
        updating = true;
        // An out-of-range index (no selection or an empty list) blanks the editor and shows a
        // placeholder preview with the same glyph that Add uses for new items.
        if (i<0 || i>=items.Count){ name.Text=""; icon.SelectedIndex=-1; previewName.Text="메뉴 없음"; previewGlyph.Text="\uE8B7"; updating=false; return; }
        // The box is left as it is while it already holds this name, so typing a space (which
        // ApplyName trims away) neither loses it nor moves the caret.
        if (name.Text.Trim() != items[i].Name) name.Text = items[i].Name;
        previewName.Text = items[i].Name; previewGlyph.Text = items[i].Glyph;
        // Matches by glyph, not by label. A glyph not in Icons displays combo entry 6, but because
        // updating is set, ApplyIcon does not write that glyph back, so the item keeps its own
        // glyph until the user picks one.
        int iconIndex = Array.FindIndex(Icons, x => x.Glyph == items[i].Glyph);
        icon.SelectedIndex = iconIndex < 0 ? 6 : iconIndex;
        updating=false;
    }

    /// <summary>
    /// Writes the trimmed text into the selected item on every keystroke and refreshes the list
    /// text.
    /// </summary>
    private void ApplyName()
    {
        if (updating) return; int i=list.SelectedIndex;
        // An all-blank name is ignored, so the item keeps its previous name while the box is
        // temporarily empty.
        if (i<0 || i>=items.Count) return; string value=name.Text.Trim(); if(value.Length==0) return;
        items[i].Name=value; previewName.Text = value; Refresh(); list.SelectedIndex=i;
    }

    /// <summary>
    /// Looks up the glyph for the chosen combo index in Icons, stores it on the selected item, and
    /// rebuilds the list so the row glyph changes.
    /// </summary>
    private void ApplyIcon()
    {
        // SelectedIndex is -1 when LoadSelection clears the combo for an empty selection; the
        // check keeps that from indexing Icons.
        if (updating) return; int i=list.SelectedIndex; if(i<0||i>=items.Count||icon.SelectedIndex<0) return;
        items[i].Glyph=Icons[icon.SelectedIndex].Glyph; previewGlyph.Text = items[i].Glyph; Refresh(); list.SelectedIndex=i;
    }

    /// <summary>
    /// Appends a default entry of kind Category at the end and selects it. Focusing and selecting
    /// the name text lets the user overwrite the default name by typing straight away.
    /// </summary>
    private void Add()
    {
        items.Add(new LauncherMenuItem("새 메뉴", "Category", "\uE8B7"));
        Refresh(); list.SelectedIndex=items.Count-1; name.Focus(); name.SelectAll();
    }

    /// <summary>
    /// With nothing selected this does nothing. After removal, Refresh's clamp moves the selection
    /// to the entry now at that index, or to the new last entry.
    /// </summary>
    private void Delete()
    {
        int i=list.SelectedIndex; if(i<0) return;
        items.RemoveAt(i); Refresh();
    }

    /// <summary>
    /// Swaps the selected item with its neighbour, -1 for up and +1 for down, then follows it with
    /// the selection. For example, with 3 items, index 1 and direction 1 swaps entries 1 and 2 and
    /// selects 2, while index 0 and direction -1 gives n = -1 and returns without change.
    /// </summary>
    private void Move(int direction)
    {
        int i=list.SelectedIndex, n=i+direction;
        if(i<0||n<0||n>=items.Count) return;
        (items[i],items[n])=(items[n],items[i]);
        Refresh(); list.SelectedIndex=n;
    }

    /// <summary>
    /// Replaces every entry, including any added ones, with six fixed defaults in place, so Result
    /// reflects the reset; the fourth entry's label differs from the matching Icons label, but the
    /// combo matches it by glyph.
    /// </summary>
    private void Reset()
    {
        items.Clear();
        items.AddRange(new[]{
            new LauncherMenuItem("홈","Home","\uE80F"), new LauncherMenuItem("게임","Category","\uE7FC"),
            new LauncherMenuItem("업무","Category","\uE821"), new LauncherMenuItem("유틸리티","Category","\uE90F"),
            new LauncherMenuItem("즐겨찾기","Favorites","\uE734"), new LauncherMenuItem("최근 실행","Recent","\uE81C")
        });
        Refresh(); list.SelectedIndex=0;
    }
}
