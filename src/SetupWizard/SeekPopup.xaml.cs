using System;
using System.Windows;
using DorbeRex.Business;
using RennoRio.Business;

namespace DorbeRex.Contents.SetupWizard
{
    /// <summary>
    /// Interaction logic for SeekPopup.xaml: a window that seeks the hands where a definition
    /// fires, before the user takes the definition in.
    /// </summary>
    public partial class SeekPopup : Window
    {
        private readonly ucSeek seek;

        public SeekPopup(CaddyModel model, ReadDescription definition, bool isOpportunities)
        {
            InitializeComponent();
            Title = "Seek: " + definition.Name;
            seek = new ucSeek(model, definition, isOpportunities);
            content.Content = seek;
        }

        protected override void OnClosed(EventArgs e)
        {
            if (seek.Processor != null)
            {
                seek.Processor.Stop();
            }
            seek.DestroyContents();
            base.OnClosed(e);
        }
    }
}
