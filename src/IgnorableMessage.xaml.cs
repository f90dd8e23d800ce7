/*
 * Shows a window whose title and body text come from the caller, and closes it when OK is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RennoRio.Business;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for IgnorableMessage.xaml
    /// </summary>
    public partial class IgnorableMessage : Window
    {
        /// <summary>
        /// The title and text are set after InitializeComponent because txtDescription exists only
        /// once the XAML has loaded.
        /// </summary>
        public IgnorableMessage(String title, String text)
        {
            InitializeComponent();
            this.Title = title;
            this.txtDescription.Text = text;
        }

        private void btnOK_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
