/*
 * Shows a list of error messages as one block of text in a window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for ErrorViewer.xaml
    /// </summary>
    public partial class ErrorViewer : Window
    {
        /// <summary>
        /// Each message, the last included, is followed by a blank line, a dashed rule and another
        /// blank line. An empty list leaves the box empty, and any exception here is swallowed.
        /// </summary>
        public ErrorViewer(List<String> errors)
        {
            try
            {
                InitializeComponent();
                txtErrors.Text = "";
                foreach (String s in errors)
                {
                    txtErrors.Text += s + "\r\n\r\n------------------------------\r\n\r\n";
                }
            }
            catch { }
        }
    }
}
