/*
 * Shows log messages raised by Logger as they arrive. The logReady handler only queues each
 * message's contents. A one-second DispatcherTimer starts Refresh on a pool thread, which drains
 * the queue and appends the batch to the text box on the UI thread. Closing the window
 * unsubscribes from Logger and stops the timer.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using RennoRio.Business;
using System.Threading;
using System.Windows.Threading;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for frmLogSubscriber.xaml
    /// </summary>
    public partial class frmLogSubscriber : Window
    {
        /// <summary>
        /// Filled by the logReady handler on whichever thread raises it and drained by Refresh. The
        /// concurrent queue allows both at once.
        /// </summary>
        ConcurrentQueue<String> pendingMessages = null;
        DispatcherTimer refreshTimer;

        public frmLogSubscriber()
        {
            InitializeComponent();
            pendingMessages = new ConcurrentQueue<string>();
            Logger.logReady += new EventHandler<GlobalLogEventArgs>(Logger_logReady);
            refreshTimer = new DispatcherTimer();
            refreshTimer.Interval = new TimeSpan(0, 0, 1);
            refreshTimer.Tick += new EventHandler(refreshTimer_Tick);
            refreshTimer.Start();
        }

        void refreshTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(Refresh), null);
            }
            catch { }
        }
        
        private void Refresh(Object o)
        {
            String message;
            try
            {
                StringBuilder sb = new StringBuilder();

                // Queued messages are joined with no separator. One line break follows each tick's
                // batch, even an empty one.
                while(pendingMessages.Count > 0)
                {
                    message = "";
                    pendingMessages.TryDequeue(out message);
                    sb.Append(message);
                }

                this.Dispatcher.BeginInvoke(
                    DispatcherPriority.SystemIdle,
                    new Action(delegate()
                    {
                        txtOut.Text += sb.ToString() + "\r\n";
                        // Scrolling to the last line keeps the newest messages in view after each
                        // append.
                        txtOut.ScrollToLine(txtOut.LineCount - 1);
                    }
                    )
                    );
            }
            catch { }
        }

        void Logger_logReady(object sender, GlobalLogEventArgs e)
        {
            pendingMessages.Enqueue(e.Contents);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A new delegate for the same instance and method compares equal, so this removes the
            // handler added in the constructor.
            Logger.logReady -= new EventHandler<GlobalLogEventArgs>(Logger_logReady);
            refreshTimer.Stop();
        }
    }
}
