/*
 * Settings drawer with a language choice and an auto-launch checkbox; each change is reported to
 * the owner through an event rather than stored here. The constructor fills the two language
 * entries and reads the current auto-launch flag. Selecting the incoming short name waits until
 * Loaded.
 */
using AlarmClock.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AlarmClock;

/// <summary>
/// DrawerSetting.xaml 的交互逻辑
/// </summary>
public partial class DrawerSetting : UserControl
{
    private string shortname;

    public DrawerSetting(string shortName)
    {
        InitializeComponent();
        this.shortname = shortName;
        cbLanguage.ItemsSource = new[] { new LanguageItem { ShortName = "en-US", Name = "English" }, new LanguageItem { ShortName = "zh-CN", Name = "简体中文" } };
        cbAutoLauch.IsChecked = ClockConfig.Instance.IsAutoLaunch;

        this.Loaded += DrawerSetting_Loaded;
    }

    private void DrawerSetting_Loaded(object sender, RoutedEventArgs e)
    {
        // Compares short names ignoring case; a name that matches neither entry gives null and
        // leaves nothing selected.
        var languageItem = cbLanguage.ItemsSource.Cast<LanguageItem>().FirstOrDefault(v => v.ShortName.Equals(this.shortname, StringComparison.OrdinalIgnoreCase));
        cbLanguage.SelectedItem = languageItem;
    }

    public event Action<bool> OnAutoLauchChanged;

    public event Action<string> OnSelectedName;


    private void cbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        OnSelectedName?.Invoke(cbLanguage.SelectedValue.ToString());
    }

    private void CheckBox_Click(object sender, RoutedEventArgs e)
    {
        // The value sent is the checkbox state right after the click toggles it.
        this.OnAutoLauchChanged?.Invoke(cbAutoLauch.IsChecked.Value);
    }
}
