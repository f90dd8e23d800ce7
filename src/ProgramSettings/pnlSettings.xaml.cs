/*
 * Document panel that groups several child settings controls and saves them as one. The
 * constructor shows the HUD and scatter tabs only in cashier mode and subscribes to each child's
 * anyChange event, so any edit sets IsChanged and puts an asterisk on the caption. Save has each
 * child save, persists the model's settings, reloads databases when not embedded, then clears the
 * flag and the marker. The Save button runs this, then closes the panel and removes it from the
 * main page's document group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using RennoRio.Business;
using RennoRio.Controls;
using DorbeRex.Business;
using DevExpress.Xpf.Docking;


namespace DorbeRex.Contents.ProgramSettings
{
    /// <summary>
    /// Interaction logic for pnlSettings.xaml
    /// </summary>
    public partial class pnlSettings : DevExpress.Xpf.Docking.DocumentPanel
    {

        /// <summary>
        /// Set by any child edit and cleared only after a Save that completes without throwing.
        /// </summary>
        public bool IsChanged = false;

        private CaddyModel model;

        public pnlSettings(CaddyModel model)
        {
            InitializeComponent();

            this.model = model;

            this.NoteSettings.Model = model;

            // Any mode other than cashier collapses both tabs, but Save below still calls
            // HudSettings and scatter either way.
            if (GlobalController.ApplicationMode == RennoRio.Business.ApplicationMode.Cashier)
            {
                this.tpHud.Visibility = System.Windows.Visibility.Visible;
                this.tpScatter.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.tpHud.Visibility = System.Windows.Visibility.Collapsed;
                this.tpScatter.Visibility = System.Windows.Visibility.Collapsed;

            }

            DatabaseSettings.anyChange += new System.EventHandler<RoutedEventArgs>(this.AnyChange);
            NoteSettings.anyChange += new System.EventHandler<RoutedEventArgs>(this.AnyChange);
            ColorSettings.anyChange += new System.EventHandler<RoutedEventArgs>(this.AnyChange);
            HudSettings.anyChange += new System.EventHandler<RoutedEventArgs>(this.AnyChange);

            RennoRio.Controls.UIHelper.SetAllStylesNull((FrameworkElement)this.Content);


        }

        private void AnyChange(object sender, RoutedEventArgs e)
        {
            IsChanged = true;
            // This guard keeps a single marker: repeated edits turn "Settings" into "Settings*"
            // once, never "Settings**".
            if (!this.Caption.Contains("*"))
                this.Caption += "*";
        }

        public void Save()
        {
            DatabaseSettings.Save();
            NoteSettings.Save();
            ColorSettings.Save();
            HudSettings.Save();
            this.scatter.Save();

            // Runs only after every child control has saved, so the persisted settings include
            // what the children just wrote.
            model.Settings.Save();

            // If this is embedded we don't want to load the database
            // we already have the databases setup as this is an override when the
            // program starts.
            // So this is really only when changing the database from the configuration dialog.
            if(model.IsEmbedded == false)
                model.LoadDatabases();


            IsChanged = false;
            // Replace strips every asterisk from the caption, not just the trailing marker.
            this.Caption = this.Caption.Replace("*","");
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Save runs before the panel is closed and removed, so if it throws the panel
                // stays open. Save also strips the marker, which lets the caption match "Settings"
                // below.
                Save();
                this.SetClosed(true);
                // First throws if no item has exactly that caption, and that exception falls into
                // the general Exception handler below.
                GlobalVariables.MainPage.documentGroup1.Items.Remove(GlobalVariables.MainPage.documentGroup1.Items.First(i => i.Caption == "Settings"));
            }
            catch (NonFatalException fex)
            {
                MessageBox.Show(fex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            catch (Exception ex)
            {
                ErrorHandler errorWindow = new ErrorHandler(false, ex, "pnlSettings btnSave_Click");
                errorWindow.ShowDialog();
            }
        }

    }
}
