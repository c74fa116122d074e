/*
 * Draws a ring-shaped progress arc as a WPF shape whose geometry is rebuilt from Value on each
 * render. Value is clamped to 0 through 99.999 and triggers a re-render when it changes, so
 * setting it moves the arc at once. Setting ValueSmooth instead starts a one-second animation of
 * Value from the previous ValueSmooth to the new one, so the arc eases to its target. Clockwise
 * picks the direction in which the arc grows from the top of the circle.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media.Animation;

namespace MemOptimizerPro.Controls
{
    public class CircleProgressArc : Shape
    {
        public static readonly DependencyProperty ClockwiseProperty =
            DependencyProperty.Register("Clockwise", typeof(bool), typeof(CircleProgressArc), new PropertyMetadata(true));
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty ValueSmoothProperty =
            DependencyProperty.Register("ValueSmooth", typeof(double), typeof(CircleProgressArc), new PropertyMetadata((double)0, OnValueSmoothChanged));

        static CircleProgressArc()
        {
            // The default brush is frozen so that one shared instance can back every arc and
            // cannot be changed through any of them.
            Brush stroke = new SolidColorBrush(Color.FromArgb(255, 255, 0, 150));
            stroke.Freeze();
            StrokeProperty.OverrideMetadata(typeof(CircleProgressArc), new FrameworkPropertyMetadata(stroke));
            FillProperty.OverrideMetadata(typeof(CircleProgressArc), new FrameworkPropertyMetadata(Brushes.Transparent));
            StrokeThicknessProperty.OverrideMetadata(typeof(CircleProgressArc), new FrameworkPropertyMetadata((double)14));
            // AffectsRender makes each change of Value, including each animated frame, re-run
            // DefiningGeometry.
            FrameworkPropertyMetadata valueMetadata = new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsRender, null, ValuePropertyValueCorrecting);
            ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(CircleProgressArc), valueMetadata);
        }

        public bool Clockwise
        {
            get { return (bool)GetValue(ClockwiseProperty); }
            set { SetValue(ClockwiseProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double ValueSmooth
        {
            get { return (double)GetValue(ValueSmoothProperty); }
            set { SetValue(ValueSmoothProperty, value); }
        }

        public static void OnValueSmoothChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // From is the previous ValueSmooth, not the current Value, so a change made
            // mid-animation restarts from the last target rather than from where the arc is drawn.
            DoubleAnimation animation = new DoubleAnimation()
            {
                From =(double)args.OldValue,
                To = (double)args.NewValue,
                Duration =new Duration(new TimeSpan(0,0,0,1)),
                AccelerationRatio = 0.1,
                DecelerationRatio = 0.9
            };
            CircleProgressArc arc = obj as CircleProgressArc;
            if (arc == null) return;
            arc.BeginAnimation(ValueProperty, animation);
        }

        private static object ValuePropertyValueCorrecting(DependencyObject o, object value)
        {
            // Clamps to 0 through 99.999, because at 100 the end point would equal the start point
            // and the arc would draw nothing; for example, 150 becomes 99.999 and -5 becomes 0.
            return Math.Max(Math.Min((double)value, 99.999), 0);
        }

        protected override System.Windows.Media.Geometry DefiningGeometry
        {
            get
            {
                double startAngle = 90;
                double sweepAngle;

                // Angles are in degrees from the positive x axis with y up. For example, Value 25
                // with Clockwise gives 90 - 90 = 0, which puts the end point at the right of the
                // circle, a quarter turn from the top.
                if (Clockwise) sweepAngle = 90 - (this.Value / 100) * 360;
                else sweepAngle = 90 + (this.Value / 100) * 360;

                // Subtracting StrokeThickness keeps the stroke, which is centred on the path,
                // inside RenderSize; a control smaller than the stroke collapses to radius 0.
                double width = Math.Max(0, this.RenderSize.Width - this.StrokeThickness);
                double height = Math.Max(0, this.RenderSize.Height - this.StrokeThickness);

                double fromPointX = (width / 2) * Math.Cos(startAngle * Math.PI / 180);
                double fromPointY = (height / 2) * Math.Sin(startAngle * Math.PI / 180);

                double toPointX = (width / 2) * Math.Cos(sweepAngle * Math.PI / 180);
                double toPointY = (height / 2) * Math.Sin(sweepAngle * Math.PI / 180);

                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    if (Clockwise)
                    {
                        // Y is subtracted because screen y grows downward, so angle 90 maps to the
                        // top centre point.
                        context.BeginFigure(new Point(this.RenderSize.Width / 2 + fromPointX, this.RenderSize.Height / 2 - fromPointY), true /* is filled */, false /* is closed */);
                        // The large-arc flag is set once the span passes 180 degrees; for example,
                        // Value 75 gives a sweepAngle of -180 and a span of 270, so the long way
                        // round is drawn.
                        context.ArcTo(new Point(this.RenderSize.Width / 2 + toPointX, this.RenderSize.Height / 2 - toPointY), new Size(width / 2, height / 2), 0, startAngle - sweepAngle > 180, SweepDirection.Clockwise, true, false);
                    }
                    else
                    {
                        context.BeginFigure(new Point(this.RenderSize.Width / 2 + fromPointX, this.RenderSize.Height / 2 - fromPointY), true /* is filled */, false /* is closed */);
                        context.ArcTo(new Point(this.RenderSize.Width / 2 + toPointX, this.RenderSize.Height / 2 - toPointY), new Size(width / 2, height / 2), 0, startAngle - sweepAngle < -180, SweepDirection.Counterclockwise, true, false);
                    }
                }

                return geometry;
            }
        }
    }
}
