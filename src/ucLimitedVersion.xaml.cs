/*
 * Shows how many notes were missed and a link that opens a purchase page in the browser; the Theme
 * setter chooses a link color that suits a dark or light background.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Navigation;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for ucLimitedVersion.xaml
    /// </summary>
    public partial class ucLimitedVersion : UserControl
    {
        public string Theme
        {
            set
            {
                // The comparison ignores case: "Dark" gives white, and any other value gives blue.
                if (value.ToLower() == "dark")
                {
                    this.hlClick.Foreground = new SolidColorBrush(Colors.White);
                }
                else
                {
                    this.hlClick.Foreground = new SolidColorBrush(Colors.Blue);
                }
            }
        }

        public ucLimitedVersion(int missedNotes)
        {
            InitializeComponent();

            lblNotes.Text = missedNotes.ToString();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start("http://shop.example/buy/231/dorberex-holdem");
        }
    }
}
