/*
 * Lets the user pick stack-size categories with checkboxes in MainGrid and type a minimum and
 * maximum stack. Each checkbox is named "cb" plus a StackSizes member name, and that name links a
 * box to its enum value in both directions. An empty list stands for every size. The getter
 * returns an empty list when all boxes are checked, and the setter checks every box when given
 * one, so the two round-trip. AnyChange re-raises anyChange with this control as sender.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RennoRio.Controls;
using RennoRio.Business;

namespace DorbeRex.Contents.NoteDefinitions.Preflop
{
    public partial class StackSizes : UserControl
    {
        public event EventHandler<RoutedEventArgs> anyChange;

        public List<RennoRio.Business.StackSizes> SelectedStackSizes
        {
            get { return GetStackSizes(); }
            set { SetStackSizes(value); }
        }

        public int MinimumStackSize
        {
            // Int32.Parse throws FormatException when the text is empty or not a whole number.
            get { return Int32.Parse(txtMinimumStack.Text); }
            set { txtMinimumStack.Text = value.ToString(); }
        }

        public int MaximumStackSize
        {
            get { return Int32.Parse(txtMaximumStack.Text); }
            set { txtMaximumStack.Text = value.ToString(); }
        }

        public StackSizes()
        {
            InitializeComponent();
        }

        private void AnyChange(Object sender, RoutedEventArgs e)
        {
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }

        private void SetStackSizes(List<RennoRio.Business.StackSizes> stacks)
        {
            // An empty list means no restriction, so every box is checked rather than cleared. A
            // null list throws here.
            if (stacks.Count == 0)
            {
                foreach (UIElement uiE in MainGrid.Children)
                {
                    if (uiE.GetType() == typeof(CheckBox))
                    {
                        CheckBox c = (CheckBox)uiE;
                        c.IsChecked = true;
                    }
                }

                return;
            }

            foreach (UIElement uiE in MainGrid.Children)
            {
                if (uiE.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)uiE;
                    c.IsChecked = false;
                }
            }

            foreach (RennoRio.Business.StackSizes s in stacks)
            {
                // The box is found by its name, which is "cb" followed by the member's ToString()
                // text.
                CheckBox c = (CheckBox)UIHelper.FindChild(MainGrid, "cb" + s.ToString(), typeof(CheckBox));
                c.IsChecked = true;
            }
        }

        private List<RennoRio.Business.StackSizes> GetStackSizes()
        {
            List<RennoRio.Business.StackSizes> stacks = new List<RennoRio.Business.StackSizes>();

            bool allSelected = true;
            foreach (UIElement uiE in MainGrid.Children)
            {
                if (uiE.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)uiE;
                    if (c.IsChecked == true)
                    {
                        // Substring(2) drops the "cb" prefix, and the rest is parsed
                        // case-insensitively. Enum.Parse throws if it names no member.
                        stacks.Add((RennoRio.Business.StackSizes)Enum.Parse(typeof(RennoRio.Business.StackSizes), c.Name.Substring(2), true));
                    }
                    else
                    {
                        allSelected = false;
                    }
                }
            }

            // With three boxes, two checked gives a two-item list, but all three checked gives an
            // empty one.
            if (allSelected)
            {
                stacks.Clear();
            }

            return stacks;
        }
    }
}
