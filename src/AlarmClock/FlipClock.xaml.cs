/*
 * Clock control driven by one shared 200 ms render-priority timer. It exposes the current time to
 * its templates in three shapes: hour, minute and second; six single digits; and fractional hand
 * positions. A static instance count starts the timer when the first clock is built and stops it
 * once Dispose brings the count to zero. Changing any style property rebuilds a resource key,
 * swaps in the matching Style and raises the bubbling StyleChanged event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace AlarmClock;

public partial class Clock : Control
{
    /// <summary>
    /// Guards Dispose, so each instance decrements the shared count and unsubscribes at most once.
    /// </summary>
    private bool _isDisposed;

    /// <summary>
    /// Static, so every Clock shares this one timer and adds its own Tick handler to it.
    /// </summary>
    static readonly DispatcherTimer _dispatcherTimer = new(DispatcherPriority.Render)
    {
        Interval = TimeSpan.FromMilliseconds(200)
    };
    static int _intanceCount = 0;

    static int InstanceCount
    {
        get => _intanceCount;
        // Every assignment re-checks the timer: a count above zero starts it if it is idle, and
        // zero or below stops it if it is running.
        set
        {
            _intanceCount = value;
            if (HasInstance)
            {
                if (_dispatcherTimer.IsEnabled is false)
                    _dispatcherTimer.Start();
            }
            else
            {
                if (_dispatcherTimer.IsEnabled is true)
                    _dispatcherTimer.Stop();
            }
        }
    }

    static bool HasInstance => InstanceCount > 0;

    /// <summary>
    /// The default list in the metadata is one shared instance until the first DisplayTime change
    /// gives this clock its own list.
    /// </summary>
    public static readonly DependencyProperty NumberListProperty = DependencyProperty.Register
    (
        "NumberList", typeof(List<int>), typeof(Clock), new PropertyMetadata(new List<int>() { 0, 0, 0, 0, 0, 0 })
    );

    /// <summary>
    /// Bubbles, so an ancestor element can handle style swaps from any Clock nested inside it.
    /// </summary>
    public static readonly RoutedEvent StyleChangedRoutedEvent = EventManager.RegisterRoutedEvent("StyleChanged", RoutingStrategy.Bubble, typeof(HandledEventHandler), typeof(Clock));

    public event HandledEventHandler StyleChanged
    {
        add => AddHandler(StyleChangedRoutedEvent, value);
        remove => RemoveHandler(StyleChangedRoutedEvent, value);
    }

    public bool IsShowAsWallPaper
    {
        get { return (bool)GetValue(IsShowAsWallPaperProperty); }
        set { SetValue(IsShowAsWallPaperProperty, value); }
    }

    // Using a DependencyProperty as the backing store for IsShowAsWallPaper.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty IsShowAsWallPaperProperty =
        DependencyProperty.Register("IsShowAsWallPaper", typeof(bool), typeof(Clock), new PropertyMetadata(false, OnClockStyleChanged));

    public bool IsShowAsWidget
    {
        get { return (bool)GetValue(IsShowAsWidgetProperty); }
        set { SetValue(IsShowAsWidgetProperty, value); }
    }

    // Using a DependencyProperty as the backing store for IsShowAsWidget.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty IsShowAsWidgetProperty =
        DependencyProperty.Register("IsShowAsWidget", typeof(bool), typeof(Clock), new PropertyMetadata(false, OnClockStyleChanged));

    public string UseClockStyle
    {
        get { return (string)GetValue(UseClockStyleProperty); }
        set { SetValue(UseClockStyleProperty, value); }
    }

    // Using a DependencyProperty as the backing store for UseClockStyle.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty UseClockStyleProperty =
        DependencyProperty.Register(nameof(UseClockStyle), typeof(string), typeof(Clock), new PropertyMetadata(string.Empty, OnClockStyleChanged));

    public int UseClockStyleColor
    {
        get { return (int)GetValue(UseClockStyleColorProperty); }
        set { SetValue(UseClockStyleColorProperty, value); }
    }

    // Using a DependencyProperty as the backing store for UseClockStyleColor.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty UseClockStyleColorProperty =
        DependencyProperty.Register(nameof(UseClockStyleColor), typeof(int), typeof(Clock), new PropertyMetadata(0, OnClockStyleChanged));

    /// <summary>
    /// Serves all five style properties and does nothing while UseClockStyle is empty. The style is
    /// cleared first; if no resource matches StyleName, the control is left without an explicit
    /// Style and StyleChanged is not raised.
    /// </summary>
    static void OnClockStyleChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
    {
        var me = (Clock)s;
        if (string.IsNullOrEmpty(me.UseClockStyle) is false)
        {
            me.Style = null;

            var style = me.TryFindResource(me.StyleName);
            if (style is not null)
            {
                me.Style = (Style)style;
                me.RaiseEvent(new RoutedEventArgs(StyleChangedRoutedEvent, me));
            }
        }
    }

    public bool IsShowSecond
    {
        get { return (bool)GetValue(IsShowSecondProperty); }
        set { SetValue(IsShowSecondProperty, value); }
    }

    // Using a DependencyProperty as the backing store for IsShowSecond.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty IsShowSecondProperty =
        DependencyProperty.Register("IsShowSecond", typeof(bool), typeof(Clock), new PropertyMetadata(true, OnClockStyleChanged));

    public List<int> NumberList
    {
        get { return (List<int>)GetValue(NumberListProperty); }
        set { SetValue(NumberListProperty, value); }
    }

    public List<int> TimeList
    {
        get { return (List<int>)GetValue(TimeListProperty); }
        set { SetValue(TimeListProperty, value); }
    }

    // Using a DependencyProperty as the backing store for TimeList.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty TimeListProperty =
        DependencyProperty.Register
        (
            nameof(TimeList), typeof(List<int>), typeof(Clock), new PropertyMetadata(new List<int>() { 0, 0, 0, 0, 0, 0 })
        );

    /// <summary>
    /// A plain property, not a dependency property, so setting it triggers no restyle; it is only
    /// read when a style property next changes.
    /// </summary>
    public bool IsPreviewControl { get; set; } = false;

    /// <summary>
    /// Builds the resource key in a fixed order, and only one of Preview, WallPaper or Widget is
    /// added, in that priority. Second is added on its own. For example, style "Flip", color 2,
    /// shown as widget with seconds gives style_Flip_2_Widget_Second.
    /// </summary>
    private string StyleName
    {
        get
        {
            var nameBuilder = new System.Text.StringBuilder();

            nameBuilder.Append($"style_{UseClockStyle}_{UseClockStyleColor}");

            if (this.IsPreviewControl)
            {
                nameBuilder.Append($"_Preview");
            }
            else if (this.IsShowAsWallPaper)
            {
                nameBuilder.Append($"_WallPaper");
            }
            else if(this.IsShowAsWidget)
            {
                nameBuilder.Append($"_Widget");
            }

            if(this.IsShowSecond)
            {
                nameBuilder.Append($"_Second");
            }

            Console.WriteLine(nameBuilder.ToString());

            return nameBuilder.ToString();
        }
    }

    public List<double> HMSNumberList
    {
        get { return (List<double>)GetValue(HMSNumberListProperty); }
        set { SetValue(HMSNumberListProperty, value); }
    }

    public static readonly DependencyProperty HMSNumberListProperty =
        DependencyProperty.Register(nameof(HMSNumberList), typeof(List<double>), typeof(Clock), new PropertyMetadata(new List<double>() { 0, 0, 0 }));

    public DateTime DisplayTime
    {
        get { return (DateTime)GetValue(DisplayTimeProperty); }
        set { SetValue(DisplayTimeProperty, value); }
    }

    // Using a DependencyProperty as the backing store for DisplayTime.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty DisplayTimeProperty =
        DependencyProperty.Register(nameof(DisplayTime), typeof(DateTime), typeof(Clock), new PropertyMetadata(default(DateTime), OnDisplayTimeChanged));

    /// <summary>
    /// Assigns new lists instead of changing the old ones, so bindings see a property change on
    /// every tick. At 14:35:30, NumberList is 14, 35, 30 and TimeList is 1, 4, 3, 5, 3, 0.
    /// HMSNumberList is 2 + 35/60 ≈ 2.583, then 35.5, then 30.
    /// </summary>
    static void OnDisplayTimeChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
    {
        var me = (Clock)s;
        var time = (DateTime)e.NewValue;

        me.NumberList = new List<int>() { time.Hour, time.Minute, time.Second };
        me.TimeList = new List<int>() { time.Hour / 10, time.Hour % 10, time.Minute / 10 , time.Minute % 10 , time.Second / 10 , time.Second % 10 };
        me.HMSNumberList = new List<double>() { time.Hour % 12 + time.Minute / 60d, time.Minute + time.Second / 60d, time.Second };
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
    }

    public Clock()
    {
        InitializeComponent();

        // Raising the count starts the shared timer when this is the only live clock.
        InstanceCount++;

        _dispatcherTimer.Tick += DispatcherTimer_Tick;
    }

    ~Clock()
    {
        Dispose();
    }

    public void Dispose()
    {
        if (_isDisposed)
            return;

        _isDisposed = true;

        // Unhooking first stops this instance from receiving updates; the decrement then stops the
        // timer if no other clock remains.
        _dispatcherTimer.Tick -= DispatcherTimer_Tick;

        InstanceCount--;

        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// DispatcherTimer ticks on its dispatcher's thread, so setting the dependency property here
    /// needs no marshalling.
    /// </summary>
    private void DispatcherTimer_Tick(object? sender, EventArgs e)
    {
        this.DisplayTime = DateTime.Now;
    }
}
