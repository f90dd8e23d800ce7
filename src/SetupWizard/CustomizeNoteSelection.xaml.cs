using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DorbeRex.Business;

namespace DorbeRex.Contents.SetupWizard
{
    /// <summary>
    /// Interaction logic for CustomizeNoteSelection.xaml: lets the user pick which of the online
    /// library's default definitions for one game type are downloaded.
    /// </summary>
    public partial class CustomizeNoteSelection : Window
    {
        private readonly List<DefinitionChoice> choices = new List<DefinitionChoice>();

        /// <summary>
        /// The IDs of the chosen definitions.
        /// </summary>
        public List<long> SelectedIDs
        {
            get { return choices.Where(c => c.IsSelected).Select(c => c.ID).ToList(); }
            set
            {
                foreach (DefinitionChoice choice in choices)
                {
                    choice.IsSelected = value.Contains(choice.ID);
                }
                lbDefinitions.Items.Refresh();
            }
        }

        public CustomizeNoteSelection(CaddyModel model, long gameType)
        {
            InitializeComponent();
            try
            {
                foreach (var definition in DefinitionDownloader.GetDefaultDefinitions(gameType))
                {
                    choices.Add(new DefinitionChoice { ID = definition.Key, Name = definition.Value, IsSelected = true });
                }
                lblStatus.Text = "Choose the definitions to download.";
            }
            catch (Exception ex)
            {
                lblStatus.Text = "The definition library can not be reached: " + ex.Message;
            }
            lbDefinitions.ItemsSource = choices;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// One definition of the list.
        /// </summary>
        public class DefinitionChoice
        {
            public long ID { get; set; }
            public string Name { get; set; }
            public bool IsSelected { get; set; }
        }
    }
}
