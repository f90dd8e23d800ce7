/*
 * Lists note definitions from a SOAP service, lets the user filter them by tag-type checkboxes,
 * and lets them preview one or add it to the local library. The constructor queues LoadList on a
 * thread-pool thread. LoadList fetches the listing, all definition tags and all tag types, keeps
 * only listed definitions that carry a tag, then switches to the UI thread to build the checkbox
 * grid and call Refresh. Refresh rebuilds the grid rows from the list, definitionTags and filters
 * fields, which cb_Click and the download handler also rely on. The preview and download handlers
 * each fetch one definition's XML by ID and deserialize it into a ReadDescription; download then
 * saves it and calls Refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using DorbeRex.Business;
using RennoRio.Controls;
using System.Threading;
using System.Xml.Serialization;
using System.IO;
using System.ComponentModel;
using System.Data;
using System.Windows.Navigation;
using System.Collections.ObjectModel;
using System.Windows.Ink;
using System.Security;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for ucDefinitionDigest.xaml
    /// </summary>
    public partial class ucDefinitionDigest : UserControl
    {
        /// <summary>
        /// After LoadList this holds only definitions that have at least one tag, so an untagged
        /// definition never appears, even with no filter checked.
        /// </summary>
        private RennoRio.Business.ServiceReference1.NoteDefinition[] list;
        private RennoRio.Business.ServiceReference1.DefinitionTag[] definitionTags;
        private RennoRio.Business.ServiceReference1.DefinitionTagType[] tagTypes;
        /// <summary>
        /// One checkbox per tag type, in tagTypes order; each Tag holds the tag type ID that
        /// Refresh casts back to int.
        /// </summary>
        private List<CheckBox> filters;

        /// <summary>
        /// Row shape for the grid; Refresh always sets IsLinkVisible and IsLinkInvisible to
        /// opposite values, so exactly one of the pair is Visible.
        /// </summary>
        private class DisplayDefinition
        {
            public long ID{get;set;}
            public string Name { get; set; }
            public string Description { get; set; }
            public DateTime DateAdded { get; set; }
            public Visibility IsLinkVisible { get; set; }
            public Visibility IsLinkInvisible { get; set; }
            public string AlreadyReason { get; set; }
        }

        public ucDefinitionDigest()
        {
            try
            {
                InitializeComponent();
                // LoadList runs off the UI thread so the constructor returns before the service
                // calls finish; LoadList ignores the false state argument.
                ThreadPool.QueueUserWorkItem(new WaitCallback(LoadList), false);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        private void Refresh()
        {
            try
            {
                // Collects the IDs of the checked tag types; an unchecked or indeterminate box is
                // skipped.
                List<int> filtered = new List<int>();
                foreach (CheckBox cb in filters)
                {
                    if (cb.IsChecked == true && cb.IsChecked != null)
                    {
                        filtered.Add((int)cb.Tag);
                    }
                }

                List<RennoRio.Business.ServiceReference1.NoteDefinition> filteredDefs = new List<RennoRio.Business.ServiceReference1.NoteDefinition>();
                // With nothing checked every loaded definition is shown. Otherwise a definition is
                // shown when any of its tags has a checked type, so filters combine as a union: a
                // definition tagged only with type 2 still shows when types 2 and 5 are both
                // checked.
                if (filtered.Count() == 0)
                {
                    filteredDefs = list.ToList();
                }
                else
                {
                    List<RennoRio.Business.ServiceReference1.DefinitionTag> filteredDefTags = definitionTags
                        .Where(dt => filtered.Contains(dt.TagType)).ToList();

                    foreach (RennoRio.Business.ServiceReference1.NoteDefinition nd in list)
                    {
                        if (filteredDefTags.Where(f => f.NoteDefinitionID == nd.ID).Count() > 0)
                        {
                            filteredDefs.Add(nd);
                        }
                    }
                }

                List<DisplayDefinition> dds = new List<DisplayDefinition>();
                foreach (RennoRio.Business.ServiceReference1.NoteDefinition nd in filteredDefs)
                {
                    DisplayDefinition dd = new DisplayDefinition();
                    dd.DateAdded = nd.DateAdded;
                    dd.Description = nd.Description;
                    dd.ID = nd.ID;
                    dd.Name = nd.Name;

                    // Library membership is matched on nd.DefinitionID, while the row ID and the
                    // link handlers use nd.ID.
                    if (GlobalVariables.Model.AllNoteDefinitions.Where(d => d.ID == nd.DefinitionID).Count() == 0)
                    {
                        dd.IsLinkVisible = Visibility.Visible;
                        dd.IsLinkInvisible = Visibility.Collapsed;
                        dd.AlreadyReason = "Not in your library";
                    }
                    else
                    {
                        dd.IsLinkVisible = Visibility.Collapsed;
                        dd.IsLinkInvisible = Visibility.Visible;
                        // A definition that is in the library but not among the active definitions
                        // is reported as inactive.
                        if (GlobalVariables.Model.ActiveNoteDefinitions.Where(d => d.ID == nd.DefinitionID).Count() == 0)
                        {
                            dd.AlreadyReason = "Already in your inactive definitions";
                        }
                        else
                        {
                            dd.AlreadyReason = "Already in your active definitions";
                        }
                    }

                    dds.Add(dd);
                }

                // Assigning a new list replaces all rows; the grid replaces the status label once
                // a refresh gets this far.
                gcDefinitions.DataSource = dds;
                gcDefinitions.View.ShowGroupPanel = false;
                gcDefinitions.View.NavigationStyle = DevExpress.Xpf.Grid.GridViewNavigationStyle.None;
                gcDefinitions.Visibility = Visibility.Visible;
                lblStatus.Visibility = Visibility.Collapsed;
            }
            catch { }
        }

        private void LoadList(object o)
        {
            try
            {
                RennoRio.Business.ServiceReference1.AuthUpdateSoapClient svcClient =
                    new RennoRio.Business.ServiceReference1.AuthUpdateSoapClient();

                // Setting this to false makes HTTP POSTs send their body without first waiting for
                // a 100-Continue reply; it is set before each service call in this control.
                System.Net.ServicePointManager.Expect100Continue = false;

                list = svcClient.GetDigestListing();
                definitionTags = svcClient.GetAllDefinitionTags();
                tagTypes = svcClient.GetAllDefinitionTagTypes();

                filters = new List<CheckBox>();

                // Keeps only definitions that have at least one tag of any type.
                this.list = list.Where(l => definitionTags.Where(t => t.NoteDefinitionID == l.ID).Count() > 0).ToArray();

                // Creating checkboxes and changing the grid must happen on the UI thread; the
                // fields set above are read inside this callback.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    try
                    {
                        // Column count is Length / 4 + 1 with integer division: 10 tag types give
                        // 3 columns, 3 give 1, and 0 still give 1.
                        for (int i = 0; i < tagTypes.Length / 4 + 1; i++)
                        {
                            filterGrid.ColumnDefinitions.Add(new ColumnDefinition());
                        }

                        int row = 0;
                        int col = 0;

                        for (int i = 0; i < tagTypes.Length; i++)
                        {
                            CheckBox cb = new CheckBox();
                            cb.Style = null;
                            cb.Content = tagTypes[i].Description;
                            cb.Tag = tagTypes[i].ID;
                            cb.Click += new RoutedEventHandler(cb_Click);
                            cb.Name = "cb" + tagTypes[i].ID;
                            Grid.SetRow(cb, row);
                            Grid.SetColumn(cb, col);
                            filterGrid.Children.Add(cb);
                            filters.Add(cb);

                            // Checkboxes fill a row left to right and wrap after the last column;
                            // with 3 columns and 10 types, rows 0 to 2 are full and row 3 holds
                            // one box.
                            if (col == filterGrid.ColumnDefinitions.Count - 1)
                            {
                                row++;
                                col = 0;
                            }
                            else
                            {
                                col++;
                            }
                        }

                        // This is the first Refresh, run only after every checkbox is in filters.
                        Refresh();
                    }
                    catch { }
                }));
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        private void cb_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        private void lblPreview_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // The hyperlink's Tag must hold the definition ID as a boxed long; any other type
                // makes this cast throw, which the catch below reports.
                long id = (long)((Hyperlink)(sender)).Tag;

                RennoRio.Business.ServiceReference1.AuthUpdateSoapClient svcClient =
                    new RennoRio.Business.ServiceReference1.AuthUpdateSoapClient();

                System.Net.ServicePointManager.Expect100Continue = false;

                RennoRio.Business.ServiceReference1.ArrayOfLong ids = new RennoRio.Business.ServiceReference1.ArrayOfLong();
                ids.Add(id);
                ObservableCollection<RennoRio.Business.ServiceReference1.NoteDefinitionXML> nd = new ObservableCollection<RennoRio.Business.ServiceReference1.NoteDefinitionXML>(svcClient.GetNoteDefinitionsXml(ids));

                // Only one ID was requested, so only the first returned item is used; an empty
                // result throws and is reported.
                RennoRio.Business.ServiceReference1.NoteDefinitionXML xml = nd[0];

                // UTF-8 keeps every character of the XML, accented ones included, for
                // deserialization.
                byte[] byteArray = Encoding.UTF8.GetBytes(xml.XML);
                MemoryStream stream = new MemoryStream(byteArray);

                // The XML is parsed as a ReadDescription and shown in a SeekPopup with the model
                // and the parsed IsShowOpportunities flag.
                XmlSerializer mSerializer = new XmlSerializer(typeof(RennoRio.Business.ReadDescription));
                RennoRio.Business.ReadDescription nde = (RennoRio.Business.ReadDescription)mSerializer.Deserialize(stream);
                
                DorbeRex.Contents.SetupWizard.SeekPopup sp = new SetupWizard.SeekPopup(GlobalVariables.Model, nde, nde.IsShowOpportunities);
                sp.Show();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        private void lblDownload_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                long id = (long)((Hyperlink)(sender)).Tag;

                RennoRio.Business.ServiceReference1.AuthUpdateSoapClient svcClient =
                    new RennoRio.Business.ServiceReference1.AuthUpdateSoapClient();

                System.Net.ServicePointManager.Expect100Continue = false;

                RennoRio.Business.ServiceReference1.ArrayOfLong ids = new RennoRio.Business.ServiceReference1.ArrayOfLong();
                ids.Add(id);
                ObservableCollection<RennoRio.Business.ServiceReference1.NoteDefinitionXML> nd = new ObservableCollection<RennoRio.Business.ServiceReference1.NoteDefinitionXML>(svcClient.GetNoteDefinitionsXml(ids));

                RennoRio.Business.ServiceReference1.NoteDefinitionXML xml = nd[0];

                byte[] byteArray = Encoding.UTF8.GetBytes(xml.XML);
                MemoryStream stream = new MemoryStream(byteArray);

                XmlSerializer mSerializer = new XmlSerializer(typeof(RennoRio.Business.ReadDescription));
                RennoRio.Business.ReadDescription desc = (RennoRio.Business.ReadDescription)mSerializer.Deserialize(stream);
                // The saved definition is put in Testing state, takes the listing's description as
                // Documentation, and gets one Tags entry per tag, using the tag type's
                // description.
                desc.State = RennoRio.Business.ReadDescriptionStates.Testing;
                // First throws if the ID is no longer in list, and the lookup below throws for an
                // unknown tag type; both end in the message box.
                desc.Documentation = list.First(l => l.ID == id).Description;

                foreach (RennoRio.Business.ServiceReference1.DefinitionTag dt in definitionTags.Where(t => t.NoteDefinitionID == id))
                {
                    desc.Tags.Add(tagTypes.First(tt => tt.ID == dt.TagType).Description);
                }

                // Saved under its own Name; the Refresh after it recomputes each row's library
                // status against the model.
                GlobalVariables.Model.SaveDefinition(desc, desc.Name);

                Refresh();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }
    }
}
