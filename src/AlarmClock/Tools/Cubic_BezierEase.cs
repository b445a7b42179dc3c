/*
 * Supplies a WPF easing curve shaped by a cubic Bézier from (0,0) to (1,1) with control points
 * (0.42,0) and (0.58,1). EaseInCore hands the normalized time to GetPoints, which treats it as an
 * x coordinate, searches for the curve parameter with that x, and returns the curve's y there.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace AlarmClock.Tools
{
    public class Cubic_BezierEase : EasingFunctionBase
    {
        MyPoint p0 = new MyPoint() { }, p3 = new MyPoint() {X=1,Y=1 };
        MyPoint p1 = new MyPoint() {X=0.42,Y=0 },p2 = new MyPoint() { X = 0.58, Y = 1 };
        public class MyPoint
        {
            public double X, Y;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new Cubic_BezierEase();
        }

        protected override double EaseInCore(double normalizedTime)
        {
            return GetPoints(normalizedTime);
        }

        double GetPoint(double t)
        {
            const double P0 = 0;
            const double P1 = 0.5;
            const double P2 = 0.1;
            const double P3 = 0.5;

            double A = 3 * (P1 - P0);
            double B = 3 * (P2 - P1) - A;
            double C = P3 - P0 - A - B;

            double t_cube = t * t * t;
            double t_square = t * t;
            return C * t_cube + B * t_square + A * t + P0;
        }

        double GetPoints(double t)
        {
            // A, C and F are the x coefficients and B, D and E the y coefficients; with the fixed
            // points they are A=1.26, C=-0.78, F=0.52, B=0, D=3 and E=-2.
            double A = 3 * (p1.X - p0.X);
            double B = 3 * (p1.Y - p0.Y);
            double C = 3 * (p2.X - p1.X) - A;
            double D = 3 * (p2.Y - p1.Y) - B;
            double E = p3.Y - p0.Y - B - D;
            // x(t) = F·t³ + C·t² + A·t rises from 0 to 1, so halving [0, 1] finds the t whose x is
            // the given time; y is taken at that t.
            double F = p3.X - p0.X - A - C, time = t, low = 0, high = 1;
            // Thirty halvings leave an interval of about 1e-9. For time 0.5 the search settles at
            // t=0.5, where x=0.065-0.195+0.63=0.5 and y=-0.25+0.75=0.5.
            for (int i = 0; i < 30; i++)
            {
                t = (low + high) / 2;
                if (F * t * t * t + C * t * t + A * t + p0.X < time)
                    low = t;
                else
                    high = t;
            }

            double t_cube = t * t * t;
            double t_square = t * t;
            return E * t_cube + D * t_square + B * t + p0.Y;
        }
    }
}
