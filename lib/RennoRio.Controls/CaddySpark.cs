/*
 * Draws a small line chart of strength values on a canvas that is cleared on each AddSparkRange
 * call. It can add a dashed line at the pool's strength and a dot at each point, and it sets the
 * note text as the tooltip.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using RennoRio.Business;

namespace RennoRio.Controls
{
    /// <summary>
    /// A small line chart of a note's strength values (0 to 100), hand by hand, with an optional
    /// line at the pool's average strength.
    /// </summary>
    public class CaddySpark : UserControl
    {
        private readonly Canvas canvas = new Canvas { ClipToBounds = true };

        public CaddySpark()
        {
            Content = canvas;
        }

        public void AddSparkRange(List<int> values, NoteDetails note, SolidColorBrush background, bool isShowPoints, int poolStrength, bool isShowPoolStrength)
        {
            canvas.Children.Clear();
            canvas.Background = background;
            // An unset (NaN) size falls back to 100 by 20.
            double width = double.IsNaN(Width) ? 100 : Width;
            double height = double.IsNaN(Height) ? 20 : Height;
            // With no values the canvas stays blank and the tooltip keeps its earlier value.
            if (values == null || values.Count == 0)
            {
                return;
            }
            // For example, 5 values over width 100 give a step of 25 and x = 0, 25, 50, 75, 100; a
            // single value sits at x = 0.
            double step = values.Count > 1 ? width / (values.Count - 1) : 0;
            // Values are clamped to 0..100 and flipped because canvas y grows downward: at height
            // 20, a value of 75 gives y = 5.
            PointCollection points = new PointCollection(values.Select((v, i) => new Point(i * step, height - height * System.Math.Max(0, System.Math.Min(100, v)) / 100.0)));
            if (isShowPoolStrength)
            {
                double y = height - height * poolStrength / 100.0;
                canvas.Children.Add(new Line { X1 = 0, X2 = width, Y1 = y, Y2 = y, Stroke = Brushes.Gray, StrokeDashArray = new DoubleCollection { 2, 2 } });
            }
            canvas.Children.Add(new Polyline { Points = points, Stroke = Brushes.Black, StrokeThickness = 1 });
            if (isShowPoints)
            {
                foreach (Point p in points)
                {
                    Ellipse dot = new Ellipse { Width = 3, Height = 3, Fill = Brushes.DarkRed };
                    // Offsets by half the dot size so each dot is centred on its point.
                    Canvas.SetLeft(dot, p.X - 1.5);
                    Canvas.SetTop(dot, p.Y - 1.5);
                    canvas.Children.Add(dot);
                }
            }
            ToolTip = note == null ? null : note.Text;
        }
    }
}
