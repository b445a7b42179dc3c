/*
 * Declares attached dependency properties that let any DependencyObject carry clock styling
 * values, such as brushes, sizes, margins, corner radii, a camera, a 3D point and an image, so
 * styles and templates can set and bind them in XAML. Each property is registered once in a static
 * readonly field owned by ClockProperty, with a static Get and Set pair whose names match the
 * registered name, which is how the XAML parser finds them. All use plain PropertyMetadata: no
 * change callbacks, no coercion, no validation, and values are not inherited down the element
 * tree. Defaults apply wherever nothing sets a value.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace AlarmClock.Styles.Clock
{
    /// <summary>
    /// Every member is static and acts on the object passed in, so the class holds no per-instance
    /// state of its own.
    /// </summary>
    public class ClockProperty
    {
        /// <summary>
        /// 相机旋转焦点坐标
        /// </summary>
        public static readonly DependencyProperty CameraPositionProperty =
          DependencyProperty.RegisterAttached(
            "CameraPosition",
            typeof(Point3D),
            typeof(ClockProperty),
            new PropertyMetadata(new Point3D(0, 0, 1)));

        /// <summary>
        /// Unboxes the stored Point3D; with nothing set it returns the default (0,0,1). Point3D is
        /// a struct, so changing X, Y or Z on the result has no effect until it is passed back
        /// through SetCameraPosition.
        /// </summary>
        public static Point3D GetCameraPosition(DependencyObject obj)
        {
            return (Point3D)obj.GetValue(CameraPositionProperty);
        }

        /// <summary>
        /// Any DependencyObject can hold this value; SetValue throws when called from a thread
        /// other than the one that owns the object.
        /// </summary>
        public static void SetCameraPosition(DependencyObject obj, Point3D value)
        {
            obj.SetValue(CameraPositionProperty, value);
        }


        /// <summary>
        /// Holds a Camera with a default of null, so GetFilpControlCamera returns null until one is
        /// set and readers must handle that. The registered name and both accessors share the
        /// spelling Filp, and XAML has to use it exactly.
        /// </summary>
        public static readonly DependencyProperty FilpControlCameraProperty =
          DependencyProperty.RegisterAttached(
            "FilpControlCamera",
            typeof(Camera),
            typeof(ClockProperty),
            new PropertyMetadata(null));

        public static Camera GetFilpControlCamera(DependencyObject obj)
        {
            return (Camera)obj.GetValue(FilpControlCameraProperty);
        }

        public static void SetFilpControlCamera(DependencyObject obj, Camera value)
        {
            obj.SetValue(FilpControlCameraProperty, value);
        }

        /// <summary>
        /// Typed as Visibility rather than bool, so a setter passes Visible, Hidden or Collapsed
        /// directly; the default is Visible, meaning shown until something sets otherwise.
        /// </summary>
        public static readonly DependencyProperty ShowSecondProperty =
          DependencyProperty.RegisterAttached(
            "ShowSecond",
            typeof(Visibility),
            typeof(ClockProperty),
            new PropertyMetadata(Visibility.Visible));

        public static Visibility GetShowSecond(DependencyObject obj)
        {
            return (Visibility)obj.GetValue(ShowSecondProperty);
        }

        public static void SetShowSecond(DependencyObject obj, Visibility value)
        {
            obj.SetValue(ShowSecondProperty, value);
        }

        /// <summary>
        /// The default is Brushes.Transparent, a shared frozen brush; to animate or recolor it, set
        /// a new brush instead of modifying the one returned by the getter.
        /// </summary>
        public static readonly DependencyProperty BackgroundBrushProperty =
          DependencyProperty.RegisterAttached(
            "BackgroundBrush",
            typeof(Brush),
            typeof(ClockProperty),
            new PropertyMetadata(Brushes.Transparent));

        public static Brush GetBackgroundBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(BackgroundBrushProperty);
        }

        public static void SetBackgroundBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(BackgroundBrushProperty, value);
        }

        /// <summary>
        /// The default is written as 0.0 so the boxed value is a double; a default of 0 would box
        /// an int, and registration would throw because it does not match typeof(double).
        /// </summary>
        public static readonly DependencyProperty FlipControlHeightProperty =
          DependencyProperty.RegisterAttached(
            "FlipControlHeight",
            typeof(double),
            typeof(ClockProperty),
            new PropertyMetadata(0.0));

        public static double GetFlipControlHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(FlipControlHeightProperty);
        }

        public static void SetFlipControlHeight(DependencyObject obj, double value)
        {
            obj.SetValue(FlipControlHeightProperty, value);
        }

        /// <summary>
        /// Paired with FlipControlHeight; both default to 0.0 and are stored independently, so
        /// setting one never changes the other.
        /// </summary>
        public static readonly DependencyProperty FlipControlWidthProperty =
         DependencyProperty.RegisterAttached(
           "FlipControlWidth",
           typeof(double),
           typeof(ClockProperty),
           new PropertyMetadata(0.0));

        public static double GetFlipControlWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(FlipControlWidthProperty);
        }

        public static void SetFlipControlWidth(DependencyObject obj, double value)
        {
            obj.SetValue(FlipControlWidthProperty, value);
        }

        /// <summary>
        /// Thickness(0,0,0,0) takes left, top, right and bottom in that order and equals the
        /// Thickness(0) default used further down.
        /// </summary>
        public static readonly DependencyProperty FlipControlMarginProperty =
         DependencyProperty.RegisterAttached(
           "FlipControlMargin",
           typeof(Thickness),
           typeof(ClockProperty),
           new PropertyMetadata(new Thickness(0, 0, 0, 0)));

        /// <summary>
        /// Thickness is a struct, so the returned margin is a copy and editing its fields does not
        /// change the stored value.
        /// </summary>
        public static Thickness GetFlipControlMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(FlipControlMarginProperty);
        }

        public static void SetFlipControlMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(FlipControlMarginProperty, value);
        }

        /// <summary>
        /// Registered as HorizentalBarWidth with that spelling; an attribute written
        /// HorizontalBarWidth would not resolve. Defaults to 0.0.
        /// </summary>
        public static readonly DependencyProperty HorizentalBarWidthProperty =
        DependencyProperty.RegisterAttached(
          "HorizentalBarWidth",
          typeof(double),
          typeof(ClockProperty),
          new PropertyMetadata(0.0));

        public static double GetHorizentalBarWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(HorizentalBarWidthProperty);
        }

        public static void SetHorizentalBarWidth(DependencyObject obj, double value)
        {
            obj.SetValue(HorizentalBarWidthProperty, value);
        }

        /// <summary>
        /// CornerRadius(0) sets all four corners to zero, so corners are square until a radius is
        /// set.
        /// </summary>
        public static readonly DependencyProperty FlipControlCornerRadiusProperty =
       DependencyProperty.RegisterAttached(
         "FlipControlCornerRadius",
         typeof(CornerRadius),
         typeof(ClockProperty),
         new PropertyMetadata(new CornerRadius(0)));

        public static CornerRadius GetFlipControlCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(FlipControlCornerRadiusProperty);
        }

        public static void SetFlipControlCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(FlipControlCornerRadiusProperty, value);
        }


        /// <summary>
        /// The default is the frozen, shared Brushes.White instance, the same object several other
        /// defaults here return; being frozen, it cannot be altered through any of them.
        /// </summary>
        public static readonly DependencyProperty FlipControlBackgroundProperty =
        DependencyProperty.RegisterAttached(
          "FlipControlBackground",
          typeof(Brush),
          typeof(ClockProperty),
          new PropertyMetadata(System.Windows.Media.Brushes.White));

        public static Brush GetFlipControlBackground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(FlipControlBackgroundProperty);
        }

        public static void SetFlipControlBackground(DependencyObject obj, Brush value)
        {
            obj.SetValue(FlipControlBackgroundProperty, value);
        }

        /// <summary>
        /// Also defaults to White, the same as FlipControlBackground; with neither set, both read
        /// back as White.
        /// </summary>
        public static readonly DependencyProperty FlipControlNumberBrushProperty =
        DependencyProperty.RegisterAttached(
          "FlipControlNumberBrush",
          typeof(Brush),
          typeof(ClockProperty),
          new PropertyMetadata(System.Windows.Media.Brushes.White));

        public static Brush GetFlipControlNumberBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(FlipControlNumberBrushProperty);
        }

        public static void SetFlipControlNumberBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(FlipControlNumberBrushProperty, value);
        }

        /// <summary>
        /// Defaults to 0.0; with no validation callback registered, negative values are stored
        /// exactly as given.
        /// </summary>
        public static readonly DependencyProperty FlipControlNumberSizeProperty =
        DependencyProperty.RegisterAttached(
          "FlipControlNumberSize",
          typeof(double),
          typeof(ClockProperty),
          new PropertyMetadata(0.0));

        public static double GetFlipControlNumberSize(DependencyObject obj)
        {
            return (double)obj.GetValue(FlipControlNumberSizeProperty);
        }

        public static void SetFlipControlNumberSize(DependencyObject obj, double value)
        {
            obj.SetValue(FlipControlNumberSizeProperty, value);
        }

        /// <summary>
        /// A plain double with default 0.0; GetRadius on an object that never set it returns that
        /// default rather than throwing.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
        DependencyProperty.RegisterAttached(
          "Radius",
          typeof(double),
          typeof(ClockProperty),
          new PropertyMetadata(0.0));

        public static double GetRadius(DependencyObject obj)
        {
            return (double)obj.GetValue(RadiusProperty);
        }

        public static void SetRadius(DependencyObject obj, double value)
        {
            obj.SetValue(RadiusProperty, value);
        }

        /// <summary>
        /// Default White. Brush is a reference type, so SetHourPointerBrush accepts null, and
        /// GetHourPointerBrush then returns null instead of the default.
        /// </summary>
        public static readonly DependencyProperty HourPointerBrushProperty =
        DependencyProperty.RegisterAttached(
          "HourPointerBrush",
          typeof(Brush),
          typeof(ClockProperty),
          new PropertyMetadata(System.Windows.Media.Brushes.White));

        public static Brush GetHourPointerBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(HourPointerBrushProperty);
        }

        /// <summary>
        /// Calling ClearValue with HourPointerBrushProperty, not setting null, is what brings back
        /// the White default.
        /// </summary>
        public static void SetHourPointerBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(HourPointerBrushProperty, value);
        }

        /// <summary>
        /// Hour, minute and second each get a separate width and height, all doubles defaulting to
        /// 0.0, with no callback linking them, so changing one never updates another.
        /// </summary>
        public static readonly DependencyProperty HourPointerWidthProperty =
        DependencyProperty.RegisterAttached(
          "HourPointerWidth",
          typeof(double),
          typeof(ClockProperty),
          new PropertyMetadata(0.0));

        public static double GetHourPointerWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(HourPointerWidthProperty);
        }

        public static void SetHourPointerWidth(DependencyObject obj, double value)
        {
            obj.SetValue(HourPointerWidthProperty, value);
        }

        /// <summary>
        /// Defaults to 0.0 like the width; the two are read and written separately.
        /// </summary>
        public static readonly DependencyProperty HourPointerHeightProperty =
        DependencyProperty.RegisterAttached(
          "HourPointerHeight",
          typeof(double),
          typeof(ClockProperty),
          new PropertyMetadata(0.0));

        public static double GetHourPointerHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(HourPointerHeightProperty);
        }

        public static void SetHourPointerHeight(DependencyObject obj, double value)
        {
            obj.SetValue(HourPointerHeightProperty, value);
        }

        /// <summary>
        /// Default White, matching the hour brush, so the two read the same until one is set.
        /// </summary>
        public static readonly DependencyProperty MinutePointerBrushProperty =
       DependencyProperty.RegisterAttached(
         "MinutePointerBrush",
         typeof(Brush),
         typeof(ClockProperty),
         new PropertyMetadata(System.Windows.Media.Brushes.White));

        public static Brush GetMinutePointerBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(MinutePointerBrushProperty);
        }

        public static void SetMinutePointerBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(MinutePointerBrushProperty, value);
        }

        /// <summary>
        /// Double with default 0.0; stored independently of MinutePointerHeight.
        /// </summary>
        public static readonly DependencyProperty MinutePointerWidthProperty =
        DependencyProperty.RegisterAttached(
          "MinutePointerWidth",
          typeof(double),
          typeof(ClockProperty),
          new PropertyMetadata(0.0));

        public static double GetMinutePointerWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(MinutePointerWidthProperty);
        }

        public static void SetMinutePointerWidth(DependencyObject obj, double value)
        {
            obj.SetValue(MinutePointerWidthProperty, value);
        }

        /// <summary>
        /// Defaults to 0.0; the property system applies no bounds, so any double, including NaN, is
        /// accepted.
        /// </summary>
        public static readonly DependencyProperty MinutePointerHeightProperty =
        DependencyProperty.RegisterAttached(
          "MinutePointerHeight",
          typeof(double),
          typeof(ClockProperty),
          new PropertyMetadata(0.0));

        public static double GetMinutePointerHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(MinutePointerHeightProperty);
        }

        public static void SetMinutePointerHeight(DependencyObject obj, double value)
        {
            obj.SetValue(MinutePointerHeightProperty, value);
        }

        /// <summary>
        /// Defaults to Red, the one pointer brush whose default is not White.
        /// </summary>
        public static readonly DependencyProperty SecondPointerBrushProperty =
        DependencyProperty.RegisterAttached(
          "SecondPointerBrush",
          typeof(Brush),
          typeof(ClockProperty),
          new PropertyMetadata(System.Windows.Media.Brushes.Red));

        public static Brush GetSecondPointerBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(SecondPointerBrushProperty);
        }

        public static void SetSecondPointerBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(SecondPointerBrushProperty, value);
        }

        /// <summary>
        /// Double defaulting to 0.0, independent of SecondPointerHeight.
        /// </summary>
        public static readonly DependencyProperty SecondPointerWidthProperty =
       DependencyProperty.RegisterAttached(
         "SecondPointerWidth",
         typeof(double),
         typeof(ClockProperty),
         new PropertyMetadata(0.0));

        public static double GetSecondPointerWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(SecondPointerWidthProperty);
        }

        public static void SetSecondPointerWidth(DependencyObject obj, double value)
        {
            obj.SetValue(SecondPointerWidthProperty, value);
        }

        /// <summary>
        /// Defaults to 0.0; unboxed as double by its getter, so the stored value must be a double.
        /// </summary>
        public static readonly DependencyProperty SecondPointerHeightProperty =
        DependencyProperty.RegisterAttached(
          "SecondPointerHeight",
          typeof(double),
          typeof(ClockProperty),
          new PropertyMetadata(0.0));

        public static double GetSecondPointerHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(SecondPointerHeightProperty);
        }

        public static void SetSecondPointerHeight(DependencyObject obj, double value)
        {
            obj.SetValue(SecondPointerHeightProperty, value);
        }

        /// <summary>
        /// Spelled Centre in the registered name and accessors alike; a double defaulting to 0.0.
        /// </summary>
        public static readonly DependencyProperty ClockCentreRadiusProperty =
        DependencyProperty.RegisterAttached(
          "ClockCentreRadius",
          typeof(double),
          typeof(ClockProperty),
          new PropertyMetadata(0.0));

        public static double GetClockCentreRadius(DependencyObject obj)
        {
            return (double)obj.GetValue(ClockCentreRadiusProperty);
        }

        public static void SetClockCentreRadius(DependencyObject obj, double value)
        {
            obj.SetValue(ClockCentreRadiusProperty, value);
        }

        /// <summary>
        /// Holds an ImageSource with a default of null, so GetWallClockImage returns null until an
        /// image is set.
        /// </summary>
        public static readonly DependencyProperty WallClockImageProperty =
        DependencyProperty.RegisterAttached(
          "WallClockImage",
          typeof(ImageSource),
          typeof(ClockProperty),
          new PropertyMetadata(null));

        public static ImageSource GetWallClockImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(WallClockImageProperty);
        }

        public static void SetWallClockImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(WallClockImageProperty, value);
        }

        /// <summary>
        /// Defaults to 0.0; no coercion is registered, so a value of 0 or below is stored
        /// unchanged.
        /// </summary>
        public static readonly DependencyProperty SecondFontSizeProperty =
        DependencyProperty.RegisterAttached(
          "SecondFontSize",
          typeof(double),
          typeof(ClockProperty),
          new PropertyMetadata(0.0));

        public static double GetSecondFontSize(DependencyObject obj)
        {
            return (double)obj.GetValue(SecondFontSizeProperty);
        }

        public static void SetSecondFontSize(DependencyObject obj, double value)
        {
            obj.SetValue(SecondFontSizeProperty, value);
        }

        /// <summary>
        /// First of three numbered border groups; the first has corner radius, thickness, brush and
        /// margin, while the second and third lack a margin.
        /// </summary>
        public static readonly DependencyProperty FirstBorderCornerRadiusProperty =
        DependencyProperty.RegisterAttached(
          "FirstBorderCornerRadius",
          typeof(CornerRadius),
          typeof(ClockProperty),
          new PropertyMetadata(new CornerRadius(0)));

        public static CornerRadius GetFirstBorderCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(FirstBorderCornerRadiusProperty);
        }

        public static void SetFirstBorderCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(FirstBorderCornerRadiusProperty, value);
        }

        /// <summary>
        /// Thickness(0) applies the same value to all four sides, so no border width shows by
        /// default.
        /// </summary>
        public static readonly DependencyProperty FirstBorderThicknessProperty =
       DependencyProperty.RegisterAttached(
         "FirstBorderThickness",
         typeof(Thickness),
         typeof(ClockProperty),
         new PropertyMetadata(new Thickness(0)));

        public static Thickness GetFirstBorderThickness(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(FirstBorderThicknessProperty);
        }

        public static void SetFirstBorderThickness(DependencyObject obj, Thickness value)
        {
            obj.SetValue(FirstBorderThicknessProperty, value);
        }

        /// <summary>
        /// Defaults to the shared White brush, like the other border brushes.
        /// </summary>
        public static readonly DependencyProperty FirstBorderBrushProperty =
        DependencyProperty.RegisterAttached(
          "FirstBorderBrush",
          typeof(Brush),
          typeof(ClockProperty),
          new PropertyMetadata(System.Windows.Media.Brushes.White));

        public static Brush GetFirstBorderBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(FirstBorderBrushProperty);
        }

        public static void SetFirstBorderBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(FirstBorderBrushProperty, value);
        }

        /// <summary>
        /// Typed Thickness, the same type as FirstBorderThickness, so a value meant for one is
        /// accepted by the other without any error.
        /// </summary>
        public static readonly DependencyProperty FirstBorderMarginProperty =
        DependencyProperty.RegisterAttached(
          "FirstBorderMargin",
          typeof(Thickness),
          typeof(ClockProperty),
          new PropertyMetadata(new Thickness(0)));

        public static Thickness GetFirstBorderMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(FirstBorderMarginProperty);
        }

        public static void SetFirstBorderMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(FirstBorderMarginProperty, value);
        }

        /// <summary>
        /// Square corners by default via CornerRadius(0), as with the first border.
        /// </summary>
        public static readonly DependencyProperty SecondBorderCornerRadiusProperty =
        DependencyProperty.RegisterAttached(
          "SecondBorderCornerRadius",
          typeof(CornerRadius),
          typeof(ClockProperty),
          new PropertyMetadata(new CornerRadius(0)));

        public static CornerRadius GetSecondBorderCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(SecondBorderCornerRadiusProperty);
        }

        public static void SetSecondBorderCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(SecondBorderCornerRadiusProperty, value);
        }

        /// <summary>
        /// Uniform Thickness(0) default; values are not inherited by child elements.
        /// </summary>
        public static readonly DependencyProperty SecondBorderThicknessProperty =
       DependencyProperty.RegisterAttached(
         "SecondBorderThickness",
         typeof(Thickness),
         typeof(ClockProperty),
         new PropertyMetadata(new Thickness(0)));

        public static Thickness GetSecondBorderThickness(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(SecondBorderThicknessProperty);
        }

        public static void SetSecondBorderThickness(DependencyObject obj, Thickness value)
        {
            obj.SetValue(SecondBorderThicknessProperty, value);
        }

        /// <summary>
        /// Defaults to White; a style setting only the first border brush leaves this one White.
        /// </summary>
        public static readonly DependencyProperty SecondBorderBrushProperty =
        DependencyProperty.RegisterAttached(
          "SecondBorderBrush",
          typeof(Brush),
          typeof(ClockProperty),
          new PropertyMetadata(System.Windows.Media.Brushes.White));

        public static Brush GetSecondBorderBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(SecondBorderBrushProperty);
        }

        public static void SetSecondBorderBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(SecondBorderBrushProperty, value);
        }

        /// <summary>
        /// Last corner-radius property in the set, default CornerRadius(0).
        /// </summary>
        public static readonly DependencyProperty ThirdBorderCornerRadiusProperty =
       DependencyProperty.RegisterAttached(
         "ThirdBorderCornerRadius",
         typeof(CornerRadius),
         typeof(ClockProperty),
         new PropertyMetadata(new CornerRadius(0)));

        public static CornerRadius GetThirdBorderCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(ThirdBorderCornerRadiusProperty);
        }

        public static void SetThirdBorderCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(ThirdBorderCornerRadiusProperty, value);
        }

        /// <summary>
        /// Thickness(0) default, stored separately from the first and second border thicknesses.
        /// </summary>
        public static readonly DependencyProperty ThirdBorderThicknessProperty =
        DependencyProperty.RegisterAttached(
          "ThirdBorderThickness",
          typeof(Thickness),
          typeof(ClockProperty),
          new PropertyMetadata(new Thickness(0)));

        public static Thickness GetThirdBorderThickness(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(ThirdBorderThicknessProperty);
        }

        public static void SetThirdBorderThickness(DependencyObject obj, Thickness value)
        {
            obj.SetValue(ThirdBorderThicknessProperty, value);
        }

        /// <summary>
        /// Defaults to White, the same shared frozen instance as the other White defaults here.
        /// </summary>
        public static readonly DependencyProperty ThirdBorderBrushProperty =
        DependencyProperty.RegisterAttached(
          "ThirdBorderBrush",
          typeof(Brush),
          typeof(ClockProperty),
          new PropertyMetadata(System.Windows.Media.Brushes.White));

        public static Brush GetThirdBorderBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(ThirdBorderBrushProperty);
        }

        public static void SetThirdBorderBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(ThirdBorderBrushProperty, value);
        }
    }
}
