/*
 * Dialog for entering a partition range's minimum and maximum. The parameterless constructor
 * starts from a new PartitionRange, and the other fills the text boxes from a given one. OK writes
 * the parsed values to Range and closes with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorbeRex.Contents.NoteDefinitions
{
    /// <summary>
    /// Interaction logic for frmAddEditPartition.xaml
    /// </summary>
    public partial class frmAddEditPartition : Window
    {
        public RennoRio.Business.PartitionRange Range
        { get; set; }

        public frmAddEditPartition()
        {
            InitializeComponent();
            Range = new RennoRio.Business.PartitionRange();
        }

        public frmAddEditPartition(RennoRio.Business.PartitionRange range)
        {
            InitializeComponent();

            Range = range;
            txtMaximum.Text = range.Maximum.ToString();
            txtMinimum.Text = range.Minimum.ToString();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Range is changed only once both values are accepted, so a refused edit leaves the
                // caller's range as it was.
                int minimum = int.Parse(txtMinimum.Text);
                int maximum = int.Parse(txtMaximum.Text);

                // Only zero is refused here. Text that is not a valid int makes int.Parse throw,
                // and that error reaches the same message box, which keeps the dialog open.
                if (minimum == 0 || maximum == 0)
                    throw new Exception("Values must be 1 at a minimum");

                Range.Minimum = minimum;
                Range.Maximum = maximum;

                DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // A false DialogResult closes the dialog and leaves Range untouched.
            DialogResult = false;
        }
    }
}
