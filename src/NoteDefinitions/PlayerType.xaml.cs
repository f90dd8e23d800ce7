/*
 * Shows one checkbox per distinct description among active colour definitions and gives back the
 * checked ones as a list of keys. Each box is named "cb" plus the alphanumeric form of its
 * description, and the key is that name without its two-character prefix. An empty list means
 * "all": reading gives it when every box is checked, and writing it checks every box. Every box
 * toggle raises anyChange, including toggles caused by setting the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using RennoRio.Business;

namespace DorbeRex.Contents.NoteDefinitions
{
    /// <summary>
    /// Interaction logic for PlayerType.xaml
    /// </summary>
    public partial class PlayerType : UserControl
    {
        /// <summary>
        /// Reads and writes go straight to the checkboxes; no separate list is kept.
        /// </summary>
        public List<string> SelectedPlayerTypes { get { return GetSelections(); } set { SetSelections(value); } }
        public string Title { get { return this.gbMain.Header.ToString(); } set { this.gbMain.Header = value; } }
        public event EventHandler<RoutedEventArgs> anyChange;

        public PlayerType()
        {
            InitializeComponent();
            // Boxes are built only here in the constructor, from the colour manager's definitions
            // at that moment.
            LoadTypes();
        }

        private void LoadTypes()
        {
            try
            {
                // With no colour manager the panel stays empty, and GetSelections then returns an
                // empty list.
                if (GlobalVariables.Model.ColorManager == null)
                    return;
                List<string> Names = new List<string>();
                // Inactive definitions are left out, and Names keeps one box per description when
                // several definitions share it.
                foreach (ColorDefinition cd in GlobalVariables.Model.ColorManager.Definitions.Where(d => d.IsInactive == false))
                    if (!Names.Contains(cd.Description))
                    {
                        Names.Add(cd.Description);
                        // IsChecked is set before the handlers are attached, so building the boxes
                        // fires no anyChange.
                        CheckBox chk = new CheckBox
                                           {
                                               Content = cd.Description,
                                               Name = "cb" + cd.Description.ToAlphanumeric(),
                                               IsChecked = true
                                           };
                        chk.Checked += AnyChange;
                        chk.Unchecked += AnyChange;
                        chk.Margin = new Thickness(15, 15, 0, 0);
                        wpMain.Children.Add(chk);
                        chk.Style = null;
                    }
            }
            catch
            {
            }
        }

        private void AnyChange(object sender, RoutedEventArgs e)
        {
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());  
        }

        private void SetSelections(List<string> values)
        {
            if (values.Count == 0)
            {
                foreach (UIElement element in wpMain.Children)
                {
                    if (element.GetType() == typeof(CheckBox))
                        ((CheckBox)element).IsChecked = true;
                }
            }
            else
            {
                foreach (UIElement element in wpMain.Children)
                {
                    if(element.GetType() == typeof(CheckBox))
                    {
                        // Compares against the key form, the name minus "cb", not the shown
                        // description; values that match no box are ignored.
                        if(values.Where(v => v == ((CheckBox)element).Name.Substring(2)).Count() > 0)
                             ((CheckBox)element).IsChecked = true;
                        else
                            ((CheckBox)element).IsChecked = false;
                    }
                }
            }
        }

        private List<string> GetSelections()
        {
            List<string> Selections = new List<string>();
            // Starts as true, so an empty panel also gives the empty "all" list.
            bool AllSelected = true;
            foreach (UIElement o in wpMain.Children)
            {
                if (((CheckBox)o).IsChecked==true)
                {
                    Selections.Add(((CheckBox)o).Name.Substring(2));    
                }
                else
                {
                    AllSelected = false;
                }
            }
            // Every box checked collapses to an empty list; when no box is checked, the list is
            // also empty.
            if (AllSelected)
                Selections.Clear();
            return Selections;
        }
    }
}
