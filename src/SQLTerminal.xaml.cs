/*
 * Window that runs the text typed into txtInput as a query against the first database in the
 * model. It shows every cell of the result in txtOutput as "caption: value". Any exception is
 * shown in a message box instead.
 */
using System;
using System.Data;
using System.Windows;
using DorbeRex.Business;

namespace DorbeRex.Contents
{
    public partial class SQLTerminal : Window
    {
        private CaddyModel model;

        public SQLTerminal(CaddyModel model)
        {
            this.model = model;
            InitializeComponent();
        }

        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataTable result = model.Databases[0].RunManualQuery(txtInput.Text.Trim());

                string output = "";
                foreach (DataRow row in result.Rows)
                {
                    foreach (DataColumn col in result.Columns)
                    {
                        output += col.Caption + ": ";
                        // Each value is followed by a blank line and rows get no separator of
                        // their own. Two rows with columns a and b therefore print as four evenly
                        // spaced blocks: a, b, a, b.
                        output += row[col.Caption].ToString() + "\r\n\r\n";
                    }
                }
                txtOutput.Text = output;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
