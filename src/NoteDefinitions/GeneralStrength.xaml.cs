/*
 * Edits a minimum and a maximum general strength through two text boxes gated by a checkbox, and
 * forwards edits from XAML-wired controls as anyChange. The public properties read and write the
 * controls directly, so the values live only in the UI.
 */
namespace DorbeRex.Contents.NoteDefinitions
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using DorbeRex.Business;

    /// <summary>
    /// Interaction logic for GeneralStrength.xaml
    /// </summary>
    public partial class GeneralStrength : UserControl
    {
        public event EventHandler<RoutedEventArgs> anyChange;
        /// <summary>
        /// Both getters return 0 whenever the checkbox is unchecked, whatever the text boxes hold.
        /// </summary>
        public Decimal MaximumStrength
        {
            get { return this.GetMaximumStrength(); }
            set { this.SetMaximumStrength(value); }
        }
        public Decimal MinimumStrength
        {
            get { return this.GetMinimumStrength(); }
            set { this.SetMinimumStrength(value); }
        }
        public GeneralStrength()
        {
            this.InitializeComponent();
        }

        private void AnyChange(object sender, RoutedEventArgs e)
        {
            if (this.anyChange != null)
            {
                this.anyChange(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Always writes the text. A positive value also ticks the checkbox, while zero or less
        /// leaves it as it was. Setting 2.5 shows "2.5", ticks the box, and reads back as 2.5.
        /// </summary>
        private void SetMinimumStrength(Decimal value)
        {
            this.txtStrengthMinimum.Text = value.ToString();
            if (value > 0)
            {
                this.cbUseGeneralStrength.IsChecked = true;
            }
        }

        /// <summary>
        /// Blank or whitespace-only text reads as 0. Other text goes through Decimal.Parse, which
        /// throws on non-numeric input. A null IsChecked takes the parsing path, the same as
        /// checked.
        /// </summary>
        private Decimal GetMinimumStrength()
        {
            if (this.cbUseGeneralStrength.IsChecked == false)
            {
                return 0;
            }
            else
            {
                return (this.txtStrengthMinimum.Text.Trim() == ""? 0 : Decimal.Parse(this.txtStrengthMinimum.Text.Trim()));
            }
        }

        /// <summary>
        /// Follows the same rule as SetMinimumStrength, applied to the maximum box.
        /// </summary>
        private void SetMaximumStrength(Decimal value)
        {
            this.txtStrengthMaximum.Text = value.ToString();
            if (value > 0)
            {
                this.cbUseGeneralStrength.IsChecked = true;
            }
        }

        private Decimal GetMaximumStrength()
        {
            if (this.cbUseGeneralStrength.IsChecked == false)
            {
                return 0;
            }
            else
            {
                return (this.txtStrengthMaximum.Text.Trim() == ""? 0 : Decimal.Parse(this.txtStrengthMaximum.Text.Trim()));
            }
        }
    }
}
