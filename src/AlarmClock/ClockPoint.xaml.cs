/*
 * Draws a clock hand whose angle in degrees is PointerTimer times IntervalAngleByOne.
 * OnApplyTemplate fetches the template's rotate transform. The Loaded handler then sets the first
 * angle without animation and sets UILoaded. After that, each PointerTimer change animates the
 * hand over 0.2 seconds through Rotation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace AlarmClock;

public partial class ClockPoint : UserControl
{
    /// <summary>
    /// Stays false until Loaded, so PointerTimer changes made earlier are only stored; the Loaded
    /// handler then applies the latest value directly.
    /// </summary>
    public bool UILoaded;

    public ClockPoint()
    {
        InitializeComponent();

        this.Loaded += ClockPoint_Loaded;
    }

    private void ClockPoint_Loaded(object sender, RoutedEventArgs e)
    {
        rt.Angle = this.PointerTimer * this.IntervalAngleByOne;

        this.UILoaded = true;
    }

    public double PointerTimer
    {
        get => (double)GetValue(PointerTimerProperty);
        set => SetValue(PointerTimerProperty, value);
    }

    /// <summary>
    /// Degrees per unit of PointerTimer; with 6, a value of 15 gives 15 * 6 = 90 degrees.
    /// </summary>
    public int IntervalAngleByOne { get => intervalAngleByOne; set => intervalAngleByOne = value; }

    public static readonly DependencyProperty PointerTimerProperty = DependencyProperty.Register
    (
        nameof(PointerTimer), typeof(double), typeof(ClockPoint), new PropertyMetadata(0d, OnPointerTimerChanged)
    );

    private RotateTransform rt;
    private int intervalAngleByOne;

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        this.rt = (RotateTransform)this.Template.FindName("PART_RTtransform", this);
    }

    public void Rotation(double angle)
    {
        // A target below the current angle means the hand has wrapped past 12. Removing the held
        // animation and snapping to 0 first makes the animation run forward instead of sweeping
        // back.
        if (rt.Angle > angle)
        {
            this.rt.BeginAnimation(RotateTransform.AngleProperty, null);
            this.rt.SetCurrentValue(RotateTransform.AngleProperty, 0d);
        }

        var animation = new DoubleAnimation()
        {
            To = angle,
            Duration = TimeSpan.FromSeconds(0.2),
        };

        this.rt.BeginAnimation(RotateTransform.AngleProperty, animation);
    }

    static void OnPointerTimerChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
    {
        var me = (ClockPoint)s;
        if (me.UILoaded)
        {
            double newValue = (double)e.NewValue;
            var angle = me.IntervalAngleByOne * newValue;
            // Zero animates to 360 instead of 0, so a 6-degree hand going from 59 to 0 runs
            // forward from 354 to 360. On the next value, 6 is below 360, and Rotation snaps back
            // to 0 before animating.
            if (newValue == 0)
            {
                me.Rotation(360);
            }
            else
            {
                me.Rotation(angle);
            }
        }
    }
}
