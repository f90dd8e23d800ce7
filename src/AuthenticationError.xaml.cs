/*
 * Code-behind for a WPF window that only loads its XAML-defined content through
 * InitializeComponent and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for AuthenticationError.xaml
    /// </summary>
    public partial class AuthenticationError : Window
    {

        public AuthenticationError()
        {
            InitializeComponent();
        }
    }
}
