/*
 * Looks up suggestions for the wrapped text box and shows them in a popup list beneath it. Each
 * text change with at least two trimmed characters queries the provider on a background task, and
 * the results are applied back on the UI thread. Picking an item with the mouse or Enter writes it
 * into the box. The Down arrow moves focus into the list. isChoosing keeps the write-back from
 * starting a new lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RennoRio.Business;

namespace RennoRio.Controls.AutoComplete
{
    /// <summary>
    /// Shows, under a text box, the items of its data provider that match what is typed; picking
    /// one puts it into the text box.
    /// </summary>
    public class AutoCompleteManager
    {
        private readonly TextBox textBox;
        private readonly Popup popup;
        private readonly ListBox list;
        /// <summary>
        /// True only while Choose writes the picked item, so the TextChanged it raises closes the
        /// popup instead of querying again.
        /// </summary>
        private bool isChoosing;

        public AbstractGreDataProvider DataProvider { get; set; }

        public AutoCompleteManager(TextBox textBox)
        {
            this.textBox = textBox;
            list = new ListBox { MaxHeight = 200, MinWidth = 150 };
            popup = new Popup { PlacementTarget = textBox, Placement = PlacementMode.Bottom, Child = list, StaysOpen = false };
            list.MouseUp += (s, e) => Choose();
            list.KeyDown += (s, e) => { if (e.Key == Key.Enter) Choose(); };
            textBox.TextChanged += TextBox_TextChanged;
            textBox.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Down && popup.IsOpen && list.Items.Count > 0)
                {
                    list.SelectedIndex = 0;
                    ((ListBoxItem)list.ItemContainerGenerator.ContainerFromIndex(0))?.Focus();
                }
            };
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string text = textBox.Text.Trim();
            if (isChoosing || DataProvider == null || text.Length < 2)
            {
                popup.IsOpen = false;
                return;
            }
            // Copied to a local so the task queries the provider current at this keystroke, even
            // if DataProvider is replaced meanwhile.
            AbstractGreDataProvider provider = DataProvider;
            // The continuation is scheduled on the UI synchronization context because it touches
            // the list and popup.
            Task.Factory.StartNew(() => provider.GetItems(text).ToList()).ContinueWith(t =>
            {
                // Drops stale results, such as an "ab" lookup finishing after "abc" was typed; a
                // faulted lookup leaves the popup as it was.
                if (t.IsFaulted || textBox.Text.Trim() != text)
                {
                    return;
                }
                list.ItemsSource = t.Result;
                popup.IsOpen = t.Result.Count > 0;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void Choose()
        {
            if (list.SelectedItem == null)
            {
                return;
            }
            isChoosing = true;
            textBox.Text = list.SelectedItem.ToString();
            textBox.CaretIndex = textBox.Text.Length;
            isChoosing = false;
            popup.IsOpen = false;
            textBox.Focus();
        }
    }
}
