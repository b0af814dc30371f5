/*
 * Plain data types for a launcher: an app entry with its launch target, icon and usage flags, a
 * set of visual settings, and a menu entry that pairs a name and kind with a glyph string. They
 * hold only properties with defaults and constructors, with no behaviour of their own.
 */
using System;
using Microsoft.Win32;
using System.Net.Http;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media;
using System.Windows.Threading;
using System.Text.Json;
using DColor = System.Drawing.Color;
using DContentAlignment = System.Drawing.ContentAlignment;
using DFont = System.Drawing.Font;
using DFontFamily = System.Drawing.FontFamily;
using DFontStyle = System.Drawing.FontStyle;
using DSize = System.Drawing.Size;
using DSystemIcons = System.Drawing.SystemIcons;

namespace MegaLauncher
{
    public class AppItem
    {
        public string Name { get; set; } = "";
        public string Category { get; set; } = "";
        public string Target { get; set; } = "";
        /// <summary>
        /// Null means no icon path has been set.
        /// </summary>
        public string? IconPath { get; set; }
        public bool CustomIcon { get; set; }
        public bool Favorite { get; set; }
        /// <summary>
        /// Stays null until a run time is assigned.
        /// </summary>
        public DateTime? LastRun { get; set; }
        /// <summary>
        /// The parameterless constructor leaves every string empty rather than null, and lets
        /// System.Text.Json build instances by default.
        /// </summary>
        public AppItem() { }
        public AppItem(string n, string c, string t)
        {
            Name = n;
            Category = c;
            Target = t;
        }
    }

    public class VisualSettings
    {
        /// <summary>
        /// These defaults apply whenever an instance is created without setting them: opacity 55,
        /// blur 0, right dock shown.
        /// </summary>
        public double Opacity { get; set; } = 55;
        public double Blur { get; set; } = 0;
        public bool RightDockVisible { get; set; } = true;
    }

    public class LauncherMenuItem
    {
        public string Name { get; set; } = "";
        /// <summary>
        /// A menu item created with no arguments gets the kind "Category".
        /// </summary>
        public string Kind { get; set; } = "Category";
        public string Glyph { get; set; } = "\uE8B7";
        public LauncherMenuItem() { }
        public LauncherMenuItem(string name, string kind, string glyph)
        {
            Name = name;
            Kind = kind;
            Glyph = glyph;
        }
    }
}
