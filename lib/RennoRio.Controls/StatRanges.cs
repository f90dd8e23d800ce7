using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DorbeRex.Business;
using RennoRio.Business;

namespace RennoRio.Controls
{
    /// <summary>
    /// Editor of a colour definition's criteria: the game sizes, the ranges its statistics must
    /// lie in, and the DorbeRex notes (with their success range) a player must have.
    /// </summary>
    public class StatRanges : UserControl
    {
        private static readonly string[] StandaloneStats = { "Vpip", "BetRaisePre", "AggressionFactor", "AggressionPercent", "WinRate" };

        private readonly CheckList<GameSizes> gameSizes = new CheckList<GameSizes>("Game sizes", new[] { GameSizes.HU, GameSizes.SH, GameSizes.FR },
            g => g == GameSizes.HU ? "Heads up" : g == GameSizes.SH ? "Short-handed (6-max)" : "Full ring");
        private readonly ObservableCollection<string> statNames = new ObservableCollection<string>(StandaloneStats);
        private readonly StackPanel statRows = new StackPanel();
        private readonly StackPanel readRows = new StackPanel();
        private List<ReadDescription> definitions = new List<ReadDescription>();
        private bool loading;

        /// <summary>Raised when the user changes any criterion.</summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        /// <summary>Lays out the game sizes and the two lists of ranges.</summary>
        public StatRanges()
        {
            gameSizes.Changed += (s, e) => OnChanged();
            Content = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = new StackPanel
                {
                    Children =
                    {
                        gameSizes,
                        Section("Statistics (minimum to maximum)", statRows, "Add statistic", () => AddStatRow(new ColorStatRange())),
                        Section("Required DorbeRex notes (success % from minimum to maximum)", readRows, "Add note", () => AddReadRow(new ReadRangeHolder()))
                    }
                }
            };
        }

        /// <summary>
        /// A new definition holding the ticked game sizes and the statistic ranges; setting shows
        /// a definition's game sizes and statistic ranges.
        /// </summary>
        public ColorDefinition SelectedStats
        {
            get { return new ColorDefinition { GameSizes = gameSizes.Selected, ColorStatRanges = SelectedColorRanges }; }
            set
            {
                gameSizes.Selected = value == null ? null : value.GameSizes;
                SelectedColorRanges = value == null ? null : value.ColorStatRanges;
            }
        }

        /// <summary>The statistic ranges, one per row with a statistic name.</summary>
        public List<ColorStatRange> SelectedColorRanges
        {
            get
            {
                return Rows(statRows).Where(r => r.Item1.Text.Trim() != "").Select(r => new ColorStatRange
                {
                    Stat = r.Item1.Text.Trim(),
                    Minimum = ParseDouble(r.Item2, r.Item1.Text),
                    Maximum = ParseDouble(r.Item3, r.Item1.Text)
                }).ToList();
            }
            set { Fill(statRows, value, AddStatRow); }
        }

        /// <summary>The required notes, one per row with a chosen note definition.</summary>
        public List<ReadRangeHolder> SelectedReads
        {
            get
            {
                return Rows(readRows).Where(r => (Guid)r.Item1.Tag != Guid.Empty).Select(r => new ReadRangeHolder
                {
                    DefinitionID = (Guid)r.Item1.Tag,
                    Minimum = ParseInt(r.Item2, r.Item1.Text),
                    Maximum = ParseInt(r.Item3, r.Item1.Text)
                }).ToList();
            }
            set { Fill(readRows, value, AddReadRow); }
        }

        /// <summary>Sets the note definitions a required note can be chosen from.</summary>
        public void SetAllNoteDefinitions(List<ReadDescription> defs)
        {
            definitions = defs == null ? new List<ReadDescription>() : defs.OrderBy(d => d.Name).ToList();
            loading = true;
            foreach (Tuple<ComboBox, TextBox, TextBox> row in Rows(readRows))
                ShowDefinition(row.Item1);
            loading = false;
        }

        /// <summary>Adds the Holdem Manager 2 statistics to the names a statistic can be chosen from.</summary>
        public void SetHm2Stats(List<HM2Stat> stats)
        {
            foreach (HM2Stat stat in stats ?? new List<HM2Stat>())
                if (!string.IsNullOrEmpty(stat.DisplayName) && !statNames.Contains(stat.DisplayName))
                    statNames.Add(stat.DisplayName);
        }

        private static GroupBox Section(string header, StackPanel rows, string addText, Action add)
        {
            Button button = new Button { Content = addText, HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(6, 1, 6, 1) };
            button.Click += (s, e) => add();
            return new GroupBox { Header = header, Margin = new Thickness(2), Content = new StackPanel { Children = { rows, button } } };
        }

        private void Fill<T>(StackPanel rows, List<T> items, Action<T> add)
        {
            loading = true;
            rows.Children.Clear();
            foreach (T item in items ?? new List<T>())
                add(item);
            loading = false;
        }

        private void AddStatRow(ColorStatRange range)
        {
            ComboBox picker = new ComboBox { IsEditable = true, ItemsSource = statNames, Text = range.Stat };
            picker.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler((s, e) => OnChanged()));
            AddRow(statRows, picker, range.Minimum.ToString(CultureInfo.InvariantCulture), range.Maximum.ToString(CultureInfo.InvariantCulture));
        }

        private void AddReadRow(ReadRangeHolder read)
        {
            ComboBox picker = new ComboBox { DisplayMemberPath = "Name", Tag = read.DefinitionID };
            ShowDefinition(picker);
            picker.SelectionChanged += (s, e) =>
            {
                if (picker.SelectedItem is ReadDescription)
                    picker.Tag = ((ReadDescription)picker.SelectedItem).ID;
                OnChanged();
            };
            AddRow(readRows, picker, read.Minimum.ToString(CultureInfo.InvariantCulture), read.Maximum.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Refills a note picker from the definitions and selects the one its Tag names.</summary>
        private void ShowDefinition(ComboBox picker)
        {
            Guid id = (Guid)picker.Tag;
            picker.ItemsSource = definitions;
            picker.SelectedItem = definitions.FirstOrDefault(d => d.ID == id);
            picker.Tag = id;
        }

        /// <summary>Adds "picker from [min] to [max] Remove" to a list; the parts are read back by <see cref="Rows"/>.</summary>
        private void AddRow(StackPanel rows, ComboBox picker, string minimum, string maximum)
        {
            picker.Width = 220;
            TextBox min = new TextBox { Width = 50, Text = minimum, VerticalContentAlignment = VerticalAlignment.Center };
            TextBox max = new TextBox { Width = 50, Text = maximum, VerticalContentAlignment = VerticalAlignment.Center };
            Button remove = new Button { Content = "Remove", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(4, 0, 4, 0) };
            StackPanel row = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 1, 0, 1),
                Children = { picker, new Label { Content = "from" }, min, new Label { Content = "to" }, max, remove }
            };
            min.TextChanged += (s, e) => OnChanged();
            max.TextChanged += (s, e) => OnChanged();
            remove.Click += (s, e) => { rows.Children.Remove(row); OnChanged(); };
            rows.Children.Add(row);
            OnChanged();
        }

        private static IEnumerable<Tuple<ComboBox, TextBox, TextBox>> Rows(StackPanel rows)
        {
            return rows.Children.Cast<StackPanel>().Select(r => Tuple.Create((ComboBox)r.Children[0], (TextBox)r.Children[2], (TextBox)r.Children[4])).ToList();
        }

        private static double ParseDouble(TextBox box, string what)
        {
            double value;
            if (double.TryParse(box.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) || double.TryParse(box.Text, out value))
                return value;
            throw new NonFatalException("'" + box.Text + "' is not a number (range of " + what + ").");
        }

        private static int ParseInt(TextBox box, string what)
        {
            int value;
            if (int.TryParse(box.Text.Trim(), out value))
                return value;
            throw new NonFatalException("'" + box.Text + "' is not a whole number (range of note " + what + ").");
        }

        private void OnChanged()
        {
            if (!loading && anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }
    }
}
