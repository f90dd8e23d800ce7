// Stand-in for DevExpress WPF v10.1 (not served by any registry): only what DorbeRex uses, built on plain WPF controls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Charts
{
    /// <summary>How point arguments are read: always as categories (text) here.</summary>
    public enum ScaleType
    {
        /// <summary>Arguments are category names.</summary>
        Qualitative,
    }

    /// <summary>One point of a series: a category argument and its value.</summary>
    public class SeriesPoint
    {
        /// <summary>Creates a point.</summary>
        public SeriesPoint(string argument, double value)
        {
            Argument = argument;
            Value = value;
        }

        internal string Argument { get; }

        internal double Value { get; }
    }

    /// <summary>Base of the chart series: points that redraw the chart when they change.</summary>
    public abstract class Series : DependencyObject
    {
        private string displayName;

        /// <summary>Creates an empty series.</summary>
        protected Series()
        {
            Points.CollectionChanged += (s, e) => Diagram?.OnChanged();
        }

        /// <summary>Gets the points of the series.</summary>
        public ObservableCollection<SeriesPoint> Points { get; } = new ObservableCollection<SeriesPoint>();

        /// <summary>Gets or sets the series name shown in the legend.</summary>
        public string DisplayName
        {
            get => displayName;
            set
            {
                displayName = value;
                Diagram?.OnChanged();
            }
        }

        internal Diagram Diagram { get; set; }
    }

    /// <summary>A pie: one slice per point, coloured from the palette, with one legend entry per point.</summary>
    public class PieSeries2D : Series
    {
        /// <summary>Gets or sets how the point arguments are read.</summary>
        public ScaleType ArgumentScaleType { get; set; }
    }

    /// <summary>Bars stacked per argument on top of the other stacked series.</summary>
    public class BarStackedSeries2D : Series
    {
    }

    /// <summary>Bars placed beside those of the other side-by-side series.</summary>
    public class BarSideBySideSeries2D : Series
    {
    }

    /// <summary>Base of the diagrams: holds the series and tells the chart when they change.</summary>
    [ContentProperty(nameof(Series))]
    public abstract class Diagram : DependencyObject
    {
        /// <summary>Creates an empty diagram.</summary>
        protected Diagram()
        {
            Series.CollectionChanged += (s, e) =>
            {
                foreach (var series in Series)
                    series.Diagram = this;
                OnChanged();
            };
        }

        /// <summary>Gets the series drawn in the diagram.</summary>
        public ObservableCollection<Series> Series { get; } = new ObservableCollection<Series>();

        internal event EventHandler Changed;

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>A diagram drawing its pie series side by side.</summary>
    public class SimpleDiagram2D : Diagram
    {
    }

    /// <summary>A diagram drawing its bar series against a value axis, one band per argument.</summary>
    public class XYDiagram2D : Diagram
    {
    }

    /// <summary>Asks the chart to list its series (bars) or points (pies) beside the diagram.</summary>
    public class Legend
    {
    }

    /// <summary>The colours given in turn to pie slices or bar series.</summary>
    public class CustomPalette
    {
        /// <summary>Gets the palette colours.</summary>
        public ObservableCollection<Color> Colors { get; } = new ObservableCollection<Color>();
    }

    /// <summary>Draws its <see cref="Diagram"/> (pies or bars) and, if it has a <see cref="Legend"/>, a legend on the right.</summary>
    public class ChartControl : Control
    {
        private static readonly Color[] DefaultColors =
        {
            Colors.SteelBlue, Colors.DarkOrange, Colors.SeaGreen, Colors.IndianRed, Colors.MediumPurple, Colors.Goldenrod, Colors.Teal, Colors.SlateGray,
        };

        private static readonly Pen SlicePen = Freeze(new Pen(Brushes.White, 1));
        private static readonly Pen AxisPen = Freeze(new Pen(Brushes.Gray, 1));
        private Diagram diagram;
        private Legend legend;
        private CustomPalette palette;

        /// <summary>Gets or sets the diagram drawn by the chart.</summary>
        public Diagram Diagram
        {
            get => diagram;
            set
            {
                if (diagram != null)
                    diagram.Changed -= Redraw;
                diagram = value;
                if (diagram != null)
                    diagram.Changed += Redraw;
                InvalidateVisual();
            }
        }

        /// <summary>Gets or sets the legend; none is drawn while null.</summary>
        public Legend Legend
        {
            get => legend;
            set
            {
                legend = value;
                InvalidateVisual();
            }
        }

        /// <summary>Gets or sets the colours used; built-in colours are used while it is null or empty.</summary>
        public CustomPalette Palette
        {
            get => palette;
            set
            {
                if (palette != null)
                    palette.Colors.CollectionChanged -= Redraw;
                palette = value;
                if (palette != null)
                    palette.Colors.CollectionChanged += Redraw;
                InvalidateVisual();
            }
        }

        /// <inheritdoc />
        protected override void OnRender(DrawingContext dc)
        {
            var size = RenderSize;
            dc.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(size));
            var series = diagram?.Series.ToList() ?? new List<Series>();
            bool pies = diagram is SimpleDiagram2D;
            var entries = pies
                ? series.SelectMany(s => s.Points.Select((p, i) => (Text: $"{p.Argument}: {p.Value:0.##}", Brush: BrushAt(i)))).ToList()
                : series.Select((s, i) => (Text: s.DisplayName ?? $"Series {i + 1}", Brush: BrushAt(i))).ToList();
            var texts = legend == null ? new List<FormattedText>() : entries.Select(e => Text(e.Text)).ToList();
            double legendWidth = texts.Count == 0 ? 0 : Math.Min(texts.Max(t => t.WidthIncludingTrailingWhitespace) + 24, size.Width / 2);
            var plot = new Rect(8, 8, Math.Max(0, size.Width - legendWidth - 16), Math.Max(0, size.Height - 16));
            if (pies)
                DrawPies(dc, plot, series);
            else
                DrawBars(dc, plot, series);
            double y = 8, x = size.Width - legendWidth;
            for (int i = 0; i < texts.Count; i++)
            {
                dc.DrawRectangle(entries[i].Brush, null, new Rect(x, y + 3, 10, 10));
                texts[i].MaxTextWidth = Math.Max(1, legendWidth - 16);
                dc.DrawText(texts[i], new Point(x + 16, y));
                y += texts[i].Height + 4;
            }
        }

        private void DrawPies(DrawingContext dc, Rect plot, IList<Series> series)
        {
            for (int s = 0; s < series.Count; s++)
            {
                var points = series[s].Points;
                double width = plot.Width / series.Count, radius = Math.Min(width, plot.Height) / 2 - 4;
                double total = points.Sum(p => Math.Max(0, p.Value)), angle = -Math.PI / 2;
                if (radius <= 0 || total <= 0)
                    continue;
                var center = new Point(plot.X + width * (s + 0.5), plot.Y + plot.Height / 2);
                for (int i = 0; i < points.Count; i++)
                {
                    double sweep = 2 * Math.PI * Math.Max(0, points[i].Value) / total;
                    if (sweep >= 2 * Math.PI - 1e-9)
                    {
                        dc.DrawEllipse(BrushAt(i), SlicePen, center, radius, radius);
                    }
                    else if (sweep > 0)
                    {
                        var slice = new StreamGeometry();
                        using (var context = slice.Open())
                        {
                            context.BeginFigure(center, true, true);
                            context.LineTo(PointAt(center, radius, angle), true, false);
                            context.ArcTo(PointAt(center, radius, angle + sweep), new Size(radius, radius), 0, sweep > Math.PI, SweepDirection.Clockwise, true, false);
                        }
                        dc.DrawGeometry(BrushAt(i), SlicePen, slice);
                    }
                    angle += sweep;
                }
            }
        }

        private void DrawBars(DrawingContext dc, Rect plot, IList<Series> series)
        {
            var arguments = series.SelectMany(s => s.Points).Select(p => p.Argument).Distinct().ToList();
            if (arguments.Count == 0)
                return;
            var sides = series.Where(s => !(s is BarStackedSeries2D)).ToList();
            int slots = sides.Count + (sides.Count < series.Count ? 1 : 0);
            double min = 0, max = 0;
            foreach (var argument in arguments)
            {
                double up = 0, down = 0;
                foreach (var s in series)
                {
                    foreach (var p in s.Points.Where(p => p.Argument == argument))
                    {
                        if (!(s is BarStackedSeries2D))
                            (min, max) = (Math.Min(min, p.Value), Math.Max(max, p.Value));
                        else if (p.Value >= 0)
                            up += p.Value;
                        else
                            down += p.Value;
                    }
                }
                (min, max) = (Math.Min(min, down), Math.Max(max, up));
            }
            if (max <= min)
                max = min + 1;
            FormattedText maxText = Text(max.ToString("0.##")), minText = Text(min.ToString("0.##"));
            double left = plot.X + Math.Max(maxText.Width, minText.Width) + 6, top = plot.Y + maxText.Height / 2;
            var area = new Rect(left, top, Math.Max(0, plot.Right - left), Math.Max(0, plot.Bottom - maxText.Height - 4 - top));
            double Y(double value) => area.Bottom - (value - min) / (max - min) * area.Height;
            dc.DrawLine(AxisPen, area.TopLeft, area.BottomLeft);
            dc.DrawLine(AxisPen, new Point(area.Left, Y(0)), new Point(area.Right, Y(0)));
            dc.DrawText(maxText, new Point(plot.X, Y(max) - maxText.Height / 2));
            dc.DrawText(minText, new Point(plot.X, Y(min) - minText.Height / 2));
            double band = area.Width / arguments.Count, bar = band * 0.8 / slots;
            for (int a = 0; a < arguments.Count; a++)
            {
                double x = area.Left + a * band + band * 0.1, up = 0, down = 0;
                for (int s = 0; s < series.Count; s++)
                {
                    bool stacked = series[s] is BarStackedSeries2D;
                    int slot = stacked ? sides.Count : sides.IndexOf(series[s]);
                    foreach (var p in series[s].Points.Where(p => p.Argument == arguments[a]))
                    {
                        double from = stacked ? (p.Value >= 0 ? up : down) : 0, to = from + p.Value;
                        if (stacked && p.Value >= 0)
                            up = to;
                        else if (stacked)
                            down = to;
                        dc.DrawRectangle(BrushAt(s), null, new Rect(new Point(x + slot * bar, Y(from)), new Point(x + (slot + 1) * bar, Y(to))));
                    }
                }
                var label = Text(arguments[a], band);
                dc.DrawText(label, new Point(area.Left + a * band + (band - label.Width) / 2, area.Bottom + 2));
            }
        }

        private Brush BrushAt(int index)
        {
            IList<Color> colors = palette != null && palette.Colors.Count > 0 ? palette.Colors : (IList<Color>)DefaultColors;
            return new SolidColorBrush(colors[index % colors.Count]);
        }

        private FormattedText Text(string text, double maxWidth = 0)
        {
            var formatted = new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground ?? Brushes.Black,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);
            if (maxWidth > 0)
            {
                formatted.MaxTextWidth = maxWidth;
                formatted.MaxLineCount = 1;
                formatted.Trimming = TextTrimming.CharacterEllipsis;
            }
            return formatted;
        }

        private void Redraw(object sender, EventArgs e) => InvalidateVisual();

        private static Point PointAt(Point center, double radius, double angle) =>
            new Point(center.X + radius * Math.Cos(angle), center.Y + radius * Math.Sin(angle));

        private static Pen Freeze(Pen pen)
        {
            pen.Freeze();
            return pen;
        }
    }
}
