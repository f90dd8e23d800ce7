using System.Windows.Controls;

namespace DorbeRex.Contents.ProgramSettings
{
    /// <summary>
    /// Interaction logic for ucScatter.xaml: the Scatter tab of the settings (Cashier mode).
    /// </summary>
    public partial class ucScatter : UserControl
    {
        public ucScatter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tab holds no settings, so there is nothing to write.
        /// </summary>
        public void Save()
        {
        }
    }
}
