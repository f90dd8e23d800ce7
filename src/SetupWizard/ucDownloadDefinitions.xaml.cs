/*
 * Progress page of the setup wizard. Its main constructor starts a DefinitionDownloader background
 * worker with the chosen definition IDs. It mirrors the worker's percentage and status text into
 * pbStatus and txtStatus, and raises processingComplete when the worker finishes. The
 * parameterless constructor only builds the UI and starts nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DorbeRex.Business;

namespace DorbeRex.Contents.SetupWizard
{
    public partial class ucDownloadDefinitions : UserControl
    {
        public event EventHandler<EventArgs> processingComplete;

        public ucDownloadDefinitions()
        {
            this.InitializeComponent();
            
        }

        public ucDownloadDefinitions(Dictionary<long, List<long>> definitionsToDownload)
        {
            this.InitializeComponent();

            pbStatus.Maximum = 100;

            DefinitionDownloader downloader = new DefinitionDownloader(GlobalVariables.Model, definitionsToDownload);
            downloader.ProgressChanged += new ProgressChangedEventHandler(downloader_ProgressChanged);
            downloader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(downloader_RunWorkerCompleted);
            downloader.RunWorkerAsync();
            
        }

        void downloader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            pbStatus.Value = 100;
            
            if (processingComplete != null)
                processingComplete(this, new EventArgs());

            // A result of type bool counts as success whatever its value; any other result is cast
            // to Exception. processingComplete has already been raised by this point in either
            // case.
            if (e.Result.GetType() == typeof(bool))
            {
                txtStatus.Text = "Downloads complete";
            }
            else
            {
                Exception ex = (Exception)e.Result;
                MessageBox.Show(ex.Message);
            }
        }

        void downloader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pbStatus.Value = e.ProgressPercentage;
            // The worker's UserState is shown as text, so each progress report is expected to
            // carry a status object.
            txtStatus.Text = e.UserState.ToString();
        }
    }
}
