/*
 * Combines two sources of river hand classifications: the madeHands child control and a grid of
 * bluff checkboxes, each named "cb" plus a HandClassifications member name. Reading
 * SelectedClassifications gathers both sources. Writing it hands the same list to madeHands and to
 * the bluff boxes. SelectAll and ClearAll reset both sources together. Only CheckBox elements
 * directly in BluffGrid whose names start with "cb" take part, and other children are skipped.
 * Changes from madeHands and generalStrength are re-raised through anyChange with this control as
 * sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RennoRio.Business;
using RennoRio.Controls;

namespace DorbeRex.Contents.NoteDefinitions.River
{
    public partial class RiverRange : UserControl
    {
        public event EventHandler<RoutedEventArgs> anyChange;

        public List<HandClassifications> SelectedClassifications
        {
            get
            {
                // The bluffs are appended to the list madeHands returns, so the result mixes
                // made-hand and bluff classifications.
                List<HandClassifications> classifications = madeHands.SelectedClassifications;
                classifications.AddRange(GetBluffs().ToArray());
                return classifications;
            }
            set
            {
                madeHands.SelectedClassifications = value;
                // SetBluffs skips values that have no matching bluff box, so other classifications
                // in the same list leave the bluff grid untouched.
                SetBluffs(value);
            }
        }

        public RiverRange()
        {
            InitializeComponent();
            madeHands.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            // strengthTest is not subscribed, so its changes do not reach the host.
            generalStrength.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
        }

        void AnyChange(Object sender, RoutedEventArgs e)
        {
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }

        private List<HandClassifications> GetBluffs()
        {
            List<HandClassifications> valueCollection = new List<HandClassifications>();

            foreach (UIElement uiE in BluffGrid.Children)
            {
                // The exact type test skips other elements and any class derived from CheckBox.
                if (uiE.GetType() == typeof(CheckBox))
                {
                    CheckBox cb = (CheckBox)uiE;

                    if (cb.Name.StartsWith("cb"))
                    {
                        if (cb.IsChecked == true)
                        {
                            // Substring(2) removes the "cb" prefix, and the rest is parsed
                            // case-insensitively. Enum.Parse throws if it is not a
                            // HandClassifications name.
                            valueCollection.Add((HandClassifications)Enum.Parse(typeof(HandClassifications), cb.Name.Substring(2), true));
                        }
                    }
                }
            }

            return valueCollection;
        }

        public void SelectAll()
        {
            madeHands.SelectAll();

            // After this loop, GetBluffs returns one entry for each "cb" bluff box.
            foreach (UIElement uiE in BluffGrid.Children)
            {
                if (uiE.GetType() == typeof(CheckBox))
                {
                    CheckBox cb = (CheckBox)uiE;

                    if (cb.Name.StartsWith("cb"))
                    {
                        cb.IsChecked = true;
                    }
                }
            }
        }

        private void SetBluffs(List<HandClassifications> values)
        {
            // Unlike the preflop stack sizes, an empty list here unchecks every bluff box rather
            // than checking them all.
            if (values.Count == 0)
            {
                foreach (UIElement uiE in BluffGrid.Children)
                {
                    if (uiE.GetType() == typeof(CheckBox))
                    {
                        CheckBox cb = (CheckBox)uiE;
                        if (cb.Name.StartsWith("cb"))
                        {
                            cb.IsChecked = false;
                        }
                    }
                }

                return;
            }

            // Every bluff box is cleared first so that boxes absent from values end up unchecked.
            // Without this, earlier selections would persist alongside the new ones.
            foreach (UIElement uiE in BluffGrid.Children)
            {
                if (uiE.GetType() == typeof(CheckBox))
                {
                    CheckBox cb = (CheckBox)uiE;

                    if (cb.Name.StartsWith("cb"))
                    {
                        cb.IsChecked = false;
                    }
                }
            }

            foreach (HandClassifications hc in values)
            {
                CheckBox cb = (CheckBox)UIHelper.FindChild(BluffGrid, "cb" + hc.ToString(), typeof(CheckBox));
                // A classification with no box in BluffGrid is skipped instead of being
                // dereferenced.
                if (cb != null)
                {
                    cb.IsChecked = true;
                }
            }
        }

        public void ClearAll()
        {
            // This mirrors SelectAll: madeHands resets through its own method, and the bluff boxes
            // are reset here.
            madeHands.ClearAll();

            foreach (UIElement uiE in BluffGrid.Children)
            {
                if (uiE.GetType() == typeof(CheckBox))
                {
                    CheckBox cb = (CheckBox)uiE;

                    if (cb.Name.StartsWith("cb"))
                    {
                        cb.IsChecked = false;
                    }
                }
            }
        }
    }
}
