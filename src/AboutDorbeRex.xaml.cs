using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for AboutDorbeRex.xaml
    /// </summary>
    public partial class AboutDorbeRex : Window
    {
        public AboutDorbeRex()
        {
            InitializeComponent();

            // Reads the version of the loaded DorbeRex.Contents assembly, wherever the working
            // directory is.
            AssemblyName an = Assembly.GetExecutingAssembly().GetName();
            txtVersion.Text = "DorbeRex version " + an.Version.ToString();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
