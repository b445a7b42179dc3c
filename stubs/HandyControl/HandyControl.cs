// Stand-in for the HandyControl WPF control library, which cannot be had here: the controls and members that the
// desktop clock's XAML and code use, under HandyControl's XAML namespace. The tray icon is a real one, through
// Windows Forms.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using HandyControl.Data;
using Forms = System.Windows.Forms;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Data
{
    public class OperationResult<T>
    {
        public T Data { get; set; }
    }
}

namespace HandyControl.Controls
{
    /// <summary>A panel at one edge of its container that shows its content while it is open.</summary>
    public class Drawer : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Drawer),
            new PropertyMetadata(false, (d, e) => ((Drawer)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public static readonly DependencyProperty DockProperty = DependencyProperty.Register(nameof(Dock), typeof(Dock), typeof(Drawer),
            new PropertyMetadata(Dock.Left, (d, e) => ((Drawer)d).HorizontalAlignment = (Dock)e.NewValue == Dock.Right ? HorizontalAlignment.Right : HorizontalAlignment.Left));

        public Drawer() => Visibility = Visibility.Collapsed;

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public Dock Dock
        {
            get => (Dock)GetValue(DockProperty);
            set => SetValue(DockProperty, value);
        }
    }

    /// <summary>An icon in the taskbar's notification area: a double click raises MouseDoubleClick, a right click opens ContextContent.</summary>
    public class NotifyIcon : FrameworkElement
    {
        private readonly Forms.NotifyIcon icon = new Forms.NotifyIcon();
        private readonly Popup menu = new Popup { Placement = PlacementMode.MousePoint, StaysOpen = false };

        public NotifyIcon()
        {
            icon.Icon = System.Drawing.SystemIcons.Application;
            icon.MouseDoubleClick += (s, e) => MouseDoubleClick?.Invoke(this, new RoutedEventArgs());
            icon.MouseUp += (s, e) =>
            {
                if (e.Button != Forms.MouseButtons.Right) return;
                menu.Child = ContextContent as UIElement;
                menu.IsOpen = true;
            };
            Loaded += (s, e) => icon.Visible = true;
            Dispatcher.ShutdownStarted += (s, e) => icon.Dispose();
        }

        public event RoutedEventHandler MouseDoubleClick;

        public object ContextContent { get; set; }
    }

    /// <summary>A time box whose typed text VerifyFunc checks.</summary>
    public class TimePicker : Control
    {
        public Func<string, OperationResult<bool>> VerifyFunc { get; set; }
    }

    public class ListClock : Control { }

    public class CheckComboBox : ListBox { }
}
