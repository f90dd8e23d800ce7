/*
 * Builds an editor panel with one row per word mapping, showing the key as a label and the value
 * in an editable box. Editing any box puts an asterisk on the caption. SaveAliases rebuilds the
 * whole mapping from the boxes, writes it to defaultmappings.xml under the output path, and
 * removes the mark.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

using RennoRio.Business;
using DevExpress.Xpf.Docking;
using DorbeRex.Business;
using System.Diagnostics;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for pnlAliasEditor.xaml
    /// </summary>
    public partial class pnlAliasEditor : DocumentPanel
    {
        CaddyModel model;
        /// <summary>
        /// This becomes false on the first edit and returns to true only after a save completes
        /// without throwing.
        /// </summary>
        bool isSaved = true;

        public pnlAliasEditor(CaddyModel model)
        {
            InitializeComponent();
            this.model = model;
            LoadAliases();
        }

        private void LoadAliases()
        {
            int rowNumber = 1;
            // Keys are sorted, so the rows appear in alphabetical order starting at grid row 1.
            // Entries with an empty key get no row and are never written back on save.
            foreach (var word in model.WordMappings.Words.OrderBy(k => k.Key))
            {
                string key = word.Key;
                if (key == "")
                    continue;

                Label lbl = new Label();
                lbl.Content = key;

                TextBox txt = new TextBox();
                txt.Text = word.Value;
                // Tag holds the original key, because saving reads keys from the boxes and never
                // from the labels.
                txt.Tag = word.Key;
                txt.TextChanged += new TextChangedEventHandler(txt_TextChanged);

                innerGrid.RowDefinitions.Add(new RowDefinition());
                Grid.SetRow(lbl, rowNumber);
                Grid.SetRow(txt, rowNumber);
                Grid.SetColumn(txt, 1);

                innerGrid.Children.Add(lbl);
                innerGrid.Children.Add(txt);

                rowNumber++;
            }
        }

        void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            Caption = "Note Output Editor*";
            isSaved = false;
        }

        public void SaveAliases()
        {
            try
            {
                var words = new SerializableDictionary<string, string>();
                // Only children whose type is exactly TextBox are collected. Labels are skipped,
                // and values are trimmed before they are stored.
                foreach (UIElement child in innerGrid.Children)
                {
                    if (child.GetType() == typeof(TextBox))
                    {
                        TextBox txt = (TextBox)child;
                        words.Add((string)txt.Tag, txt.Text.Trim());
                    }
                }

                // The new dictionary replaces the old one before writing. If anything throws, the
                // empty catch leaves the caption and isSaved showing unsaved changes.
                model.WordMappings.Words = words;
                model.WordMappings.SaveToFile(GlobalController.OutputPath +  @"\defaultmappings.xml");
                Caption = "Note Output Editor";
                isSaved = true;
            }
            catch (Exception ex)
            {
                
            }
        }

        private void imgHelp_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // As in the variables window, the address is started as a process, and any failure
                // is ignored.
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "http://www.rennorio.com/videos/note-output-editor/note-output-editor.html";
                Process process = new Process();
                process.StartInfo = startInfo;
                process.Start();
            }
            catch { }
        }
    }
}
