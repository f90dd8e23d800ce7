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

            // Reads the version from the dll by relative path, which resolves against the current
            // working directory.
            AssemblyName an = AssemblyName.GetAssemblyName("DorbeRex.Contents.dll");
            txtVersion.Text = "DorbeRex version " + an.Version.ToString();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
