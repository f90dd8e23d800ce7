// Stand-in for DevExpress WPF v10.1 (not served by any registry): only what DorbeRex uses, built on plain WPF controls.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    /// <summary>A progress bar that can show its percentage as text and hide its border.</summary>
    public class ProgressBarEdit : ProgressBar
    {
        /// <summary>Identifies <see cref="IsPercentVisible"/>.</summary>
        public static readonly DependencyProperty IsPercentVisibleProperty = DependencyProperty.Register(
            nameof(IsPercentVisible), typeof(bool), typeof(ProgressBarEdit), new PropertyMetadata(true, OnPartChanged));

        /// <summary>Identifies <see cref="ShowBorder"/>.</summary>
        public static readonly DependencyProperty ShowBorderProperty = DependencyProperty.Register(
            nameof(ShowBorder), typeof(bool), typeof(ProgressBarEdit), new PropertyMetadata(true, OnPartChanged));

        private static readonly ControlTemplate BarTemplate = CreateTemplate();
        private Border frame;
        private TextBlock percent;

        /// <summary>Creates a bar drawn with a plain track, indicator and percentage text.</summary>
        public ProgressBarEdit()
        {
            Template = BarTemplate;
        }

        /// <summary>Gets or sets whether the percentage of the range reached is written over the bar.</summary>
        public bool IsPercentVisible
        {
            get => (bool)GetValue(IsPercentVisibleProperty);
            set => SetValue(IsPercentVisibleProperty, value);
        }

        /// <summary>Gets or sets whether the bar's border is drawn.</summary>
        public bool ShowBorder
        {
            get => (bool)GetValue(ShowBorderProperty);
            set => SetValue(ShowBorderProperty, value);
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            frame = GetTemplateChild("Frame") as Border;
            percent = GetTemplateChild("Percent") as TextBlock;
            UpdateParts();
        }

        /// <inheritdoc />
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            UpdateParts();
        }

        /// <inheritdoc />
        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            UpdateParts();
        }

        /// <inheritdoc />
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            UpdateParts();
        }

        private static void OnPartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ProgressBarEdit)d).UpdateParts();

        private void UpdateParts()
        {
            if (frame != null)
                frame.BorderThickness = ShowBorder ? BorderThickness : new Thickness(0);
            if (percent == null)
                return;
            percent.Visibility = IsPercentVisible ? Visibility.Visible : Visibility.Collapsed;
            percent.Text = Maximum > Minimum ? $"{(Value - Minimum) * 100 / (Maximum - Minimum):0}%" : string.Empty;
        }

        private static ControlTemplate CreateTemplate()
        {
            var frame = new FrameworkElementFactory(typeof(Border), "Frame");
            frame.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            frame.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            var indicator = new FrameworkElementFactory(typeof(Border), "PART_Indicator");
            indicator.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Left);
            indicator.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(ForegroundProperty));
            var text = new FrameworkElementFactory(typeof(TextBlock), "Percent");
            text.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            text.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            text.SetValue(TextBlock.ForegroundProperty, SystemColors.ControlTextBrush);
            var grid = new FrameworkElementFactory(typeof(System.Windows.Controls.Grid));
            grid.AppendChild(new FrameworkElementFactory(typeof(Border), "PART_Track"));
            grid.AppendChild(indicator);
            grid.AppendChild(text);
            frame.AppendChild(grid);
            var template = new ControlTemplate(typeof(ProgressBarEdit)) { VisualTree = frame };
            template.Seal();
            return template;
        }
    }

    /// <summary>A date editor built on the plain date picker, exposing the chosen date as <see cref="DateTime"/>.</summary>
    public class DateEdit : DatePicker
    {
        /// <summary>Identifies <see cref="DateTime"/>.</summary>
        public static readonly DependencyProperty DateTimeProperty = DependencyProperty.Register(
            nameof(DateTime), typeof(DateTime), typeof(DateEdit),
            new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DateEdit)d).SelectedDate = (DateTime)e.NewValue == DateTime.MinValue ? (DateTime?)null : (DateTime)e.NewValue));

        /// <summary>Identifies <see cref="EditValueChanged"/>.</summary>
        public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(EditValueChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DateEdit));

        /// <summary>Gets or sets the edited date; <see cref="DateTime.MinValue"/> while no date is chosen.</summary>
        public DateTime DateTime
        {
            get => (DateTime)GetValue(DateTimeProperty);
            set => SetValue(DateTimeProperty, value);
        }

        /// <summary>Raised whenever the edited date changes, by the user or from code.</summary>
        public event RoutedEventHandler EditValueChanged
        {
            add => AddHandler(EditValueChangedEvent, value);
            remove => RemoveHandler(EditValueChangedEvent, value);
        }

        /// <inheritdoc />
        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            DateTime = SelectedDate ?? DateTime.MinValue;
            RaiseEvent(new RoutedEventArgs(EditValueChangedEvent, this));
        }
    }

    /// <summary>An item of a (multi-select) combo box or list, selected through <c>IsSelected</c>.</summary>
    public class ComboBoxEditItem : ComboBoxItem
    {
    }
}
