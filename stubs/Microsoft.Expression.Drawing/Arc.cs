// Stands in for the Blend SDK's Arc shape (Microsoft.Expression.Drawing), not served on NuGet.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Expression.Media;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Media")]

namespace Microsoft.Expression.Media
{
    public enum UnitType
    {
        Pixel,
        Percent
    }
}

namespace Microsoft.Expression.Shapes
{
    /// <summary>
    /// A ring sector of the ellipse inscribed in the shape's box, from StartAngle to EndAngle in
    /// degrees (0 at 12 o'clock, clockwise). ArcThickness is in pixels, or with Percent a fraction
    /// of the radius (1 gives a pie wedge).
    /// </summary>
    public class Arc : Shape
    {
        private const FrameworkPropertyMetadataOptions Affects =
            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender;

        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register(nameof(StartAngle), typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0d, Affects));

        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register(nameof(EndAngle), typeof(double), typeof(Arc), new FrameworkPropertyMetadata(90d, Affects));

        public static readonly DependencyProperty ArcThicknessProperty =
            DependencyProperty.Register(nameof(ArcThickness), typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0d, Affects));

        public static readonly DependencyProperty ArcThicknessUnitProperty =
            DependencyProperty.Register(nameof(ArcThicknessUnit), typeof(UnitType), typeof(Arc), new FrameworkPropertyMetadata(UnitType.Pixel, Affects));

        private Size _size;

        public double StartAngle
        {
            get => (double)GetValue(StartAngleProperty);
            set => SetValue(StartAngleProperty, value);
        }

        public double EndAngle
        {
            get => (double)GetValue(EndAngleProperty);
            set => SetValue(EndAngleProperty, value);
        }

        public double ArcThickness
        {
            get => (double)GetValue(ArcThicknessProperty);
            set => SetValue(ArcThicknessProperty, value);
        }

        public UnitType ArcThicknessUnit
        {
            get => (UnitType)GetValue(ArcThicknessUnitProperty);
            set => SetValue(ArcThicknessUnitProperty, value);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _size = finalSize;
            base.ArrangeOverride(finalSize);
            return finalSize;
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double rx = _size.Width / 2, ry = _size.Height / 2, span = EndAngle - StartAngle;
                if (span <= 0 || rx <= 0 || ry <= 0) return Geometry.Empty;
                double thickness = ArcThicknessUnit == UnitType.Percent ? ArcThickness * Math.Min(rx, ry) : ArcThickness;
                double irx = Math.Max(0, rx - thickness), iry = Math.Max(0, ry - thickness);
                var center = new Point(rx, ry);
                if (span >= 360)
                {
                    var ring = new GeometryGroup { FillRule = FillRule.EvenOdd };
                    ring.Children.Add(new EllipseGeometry(center, rx, ry));
                    if (irx > 0 && iry > 0) ring.Children.Add(new EllipseGeometry(center, irx, iry));
                    return ring;
                }
                Point at(double angle, double x, double y) =>
                    new Point(rx + x * Math.Sin(angle * Math.PI / 180), ry - y * Math.Cos(angle * Math.PI / 180));
                var geometry = new StreamGeometry();
                using (var ctx = geometry.Open())
                {
                    ctx.BeginFigure(at(StartAngle, rx, ry), true, true);
                    ctx.ArcTo(at(EndAngle, rx, ry), new Size(rx, ry), 0, span > 180, SweepDirection.Clockwise, true, false);
                    if (irx > 0 && iry > 0)
                    {
                        ctx.LineTo(at(EndAngle, irx, iry), true, false);
                        ctx.ArcTo(at(StartAngle, irx, iry), new Size(irx, iry), 0, span > 180, SweepDirection.Counterclockwise, true, false);
                    }
                    else
                    {
                        ctx.LineTo(center, true, false);
                    }
                }
                geometry.Freeze();
                return geometry;
            }
        }
    }
}
