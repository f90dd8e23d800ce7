/*
 * Shows a bar chart of four timing totals read from GlobalController. It is drawn once in the
 * constructor and redrawn every 10 seconds by a dispatcher timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Charts;
using RennoRio.Business;

namespace DorbeRex.Contents
{
    public partial class pnlProfiler : DocumentPanel
    {
        /// <summary>
        /// Ticks on the UI dispatcher, so ShowStats can change the chart directly.
        /// </summary>
        System.Windows.Threading.DispatcherTimer tmrRefresh = new System.Windows.Threading.DispatcherTimer();

        public pnlProfiler()
        {
            InitializeComponent();

            ShowStats();

            tmrRefresh.Interval = new TimeSpan(0, 0, 10);
            tmrRefresh.IsEnabled = true;
            tmrRefresh.Tick += new EventHandler(tmrRefresh_Tick);
        }

        void tmrRefresh_Tick(object sender, EventArgs e)
        {
            ShowStats();
        }

        /// <summary>
        /// Clears the series before adding the four points, so each refresh replaces the bars
        /// rather than adding more.
        /// </summary>
        private void ShowStats()
        {
            bar.Points.Clear();
            bar.Points.Add(new SeriesPoint("Pulling hands", GlobalController.TimePullingHands));
            bar.Points.Add(new SeriesPoint("Computing stats", GlobalController.TimeComputingStats));
            bar.Points.Add(new SeriesPoint("Applying definitions", GlobalController.TimeApplyingDefinitions));
            bar.Points.Add(new SeriesPoint("Writing notes", GlobalController.TimeWritingNotes));
        }
    }
}
