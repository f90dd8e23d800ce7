/*
 * Edits the shared tag list as text, one tag per line, and on OK writes it back to the model and
 * to a file.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RennoRio.Controls;
using DorbeRex.Business;
using RennoRio.Business;


namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for frmTagEditor.xaml
    /// </summary>
    public partial class frmTagEditor : Window
    {
        public frmTagEditor()
        {
            InitializeComponent();
            txtTags.Text = "";
            foreach (String tag in GlobalVariables.Model.TagCollection.Tags)
            {
                txtTags.Text += tag + "\r\n";
            }
            // Trimming drops the line break after the last tag.
            txtTags.Text = txtTags.Text.Trim();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The collection is cleared and rebuilt from the text box. Splitting on \n and
            // trimming removes the \r of each line break, blank lines are dropped and duplicates
            // are kept, so "a\r\n\r\n b" yields a and b.
            GlobalVariables.Model.TagCollection.Tags.Clear();
            foreach (String tag in txtTags.Text.Split('\n'))
            {
                if (tag.Trim() != "") GlobalVariables.Model.TagCollection.Tags.Add(tag.Trim());
            }

            // Saving to DorbeRexTags.xml happens only on OK. Cancel leaves the collection
            // unchanged.
            GlobalVariables.Model.TagCollection.SaveToFile(GlobalVariables.Model.OutputPath + "\\DorbeRexTags.xml");
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
