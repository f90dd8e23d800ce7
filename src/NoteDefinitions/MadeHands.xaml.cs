/*
 * Lets the user pick a set of HandClassifications values through check boxes whose names are "cb"
 * followed by a value name, plus separate Nothing, implicit-weakness and implicit-strength boxes.
 * Reading SelectedClassifications rebuilds the list from the boxes and also updates the two
 * implicit flags from their boxes. Setting it stores the list and redraws the boxes. Setting
 * either implicit flag redraws from the last list passed to the setter, not from the current
 * boxes, so clicks made since then are replaced. SelectAll, ClearAll and the two buttons tick or
 * clear every box at once.
 */
namespace DorbeRex.Contents.NoteDefinitions {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using RennoRio.Business;
    using RennoRio.Controls;

    public partial class MadeHands : UserControl {
        /// <summary>
        /// Raised by AnyChange with this control as sender and a new, empty RoutedEventArgs rather
        /// than the original ones.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        public List<HandClassifications> SelectedClassifications {
            // Built from the boxes on every read; the stored selectedClassifications field is
            // never returned here.
            get { return this.GetClassifications(); }
            set {
                this.selectedClassifications = value;
                this.SetClassifications(value);
            }
        }

        private bool isImplicitWeakness;

        public bool IsImplicitWeakness {
            get { return this.isImplicitWeakness; }
            set {
                this.isImplicitWeakness = value;
                this.SetClassifications(this.selectedClassifications);
            }
        }

        private bool isImplicitStrength;

        public bool IsImplicitStrength {
            get { return this.isImplicitStrength; }
            set {
                this.isImplicitStrength = value;
                this.SetClassifications(this.selectedClassifications);
            }
        }

        /// <summary>
        /// Holds only the list last given to the SelectedClassifications setter; the implicit-flag
        /// setters redraw from it.
        /// </summary>
        private List<HandClassifications> selectedClassifications = new List<HandClassifications>();

        public MadeHands() {
            this.InitializeComponent();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e) {
            foreach (UIElement widget in this.MainGrid.Children) {
                // Exact type match: only direct children of MainGrid whose type is CheckBox itself
                // are touched, so subclasses and boxes nested in other panels are skipped.
                if (widget.GetType() == typeof(CheckBox)) {
                    var box = (CheckBox)widget;
                    if (box.Name.StartsWith("cb")) {
                        box.IsChecked = true;
                    }
                }
            }

            this.cbNothing.IsChecked = true;
            this.cbImplicitWeakness.IsChecked = true;
            this.cbImplicitStrength.IsChecked = true;
        }

        private void btnUnselectAll_Click(object sender, RoutedEventArgs e) {
            foreach (UIElement widget in this.MainGrid.Children) {
                if (widget.GetType() == typeof(CheckBox)) {
                    var box = (CheckBox)widget;
                    if (box.Name.StartsWith("cb")) {
                        box.IsChecked = false;
                    }
                }
            }

            this.cbNothing.IsChecked = false;
            this.cbImplicitWeakness.IsChecked = false;
            this.cbImplicitStrength.IsChecked = false;
        }

        private void AnyChange(object sender, RoutedEventArgs e) {
            if (this.anyChange != null) {
                this.anyChange(this, new RoutedEventArgs());
            }
        }

        private List<HandClassifications> GetClassifications() {
            var output = new List<HandClassifications>();

            // Side effect of reading the selection: the implicit flags are synced with their
            // boxes, and an indeterminate (null) box counts as unchecked.
            this.isImplicitWeakness = this.cbImplicitWeakness.IsChecked.GetValueOrDefault() && this.cbImplicitWeakness.IsChecked.HasValue;
            this.isImplicitStrength = this.cbImplicitStrength.IsChecked.GetValueOrDefault() && this.cbImplicitStrength.IsChecked.HasValue;

            foreach (UIElement widget in this.MainGrid.Children) {
                if (widget.GetType() == typeof(CheckBox)) {
                    var box = (CheckBox)widget;
                    if (box.Name.StartsWith("cb")) {
                        if (box.IsChecked.GetValueOrDefault() && box.IsChecked.HasValue) {
                            // The name after the "cb" prefix is parsed case-insensitively, so a
                            // box named cbX yields member X; a name with no matching member makes
                            // Enum.Parse throw.
                            output.Add((HandClassifications)Enum.Parse(typeof(HandClassifications), box.Name.Substring(2), true));
                        }
                    }
                }
            }

            // Nothing is appended after the grid scan, so when ticked it comes last in the list.
            if (this.cbNothing.IsChecked.GetValueOrDefault() && this.cbNothing.IsChecked.HasValue) {
                output.Add(HandClassifications.Nothing);
            }

            return output;
        }

        private void SetClassifications(List<HandClassifications> values) {
            foreach (UIElement widget in this.MainGrid.Children) {
                if (widget.GetType() == typeof(CheckBox)) {
                    var box = (CheckBox)widget;
                    if (box.Name.StartsWith("cb")) {
                        // Every prefixed box is cleared first so values missing from the list end
                        // up unchecked.
                        box.IsChecked = false;
                    }
                }
            }

            // values must not be null, since Where throws on a null source; Nothing is ticked when
            // the list holds it at least once.
            this.cbNothing.IsChecked = values.Where(v => v == HandClassifications.Nothing).Count() > 0;
            this.cbImplicitWeakness.IsChecked = this.isImplicitWeakness;
            this.cbImplicitStrength.IsChecked = this.isImplicitStrength;

            foreach (var value in values) {
                // "cb" + value uses the enum member's name; values with no box of that name are
                // skipped without error.
                if (UIHelper.FindChild(this.MainGrid, "cb" + value, typeof(CheckBox)) != null) {
                    ((CheckBox)UIHelper.FindChild(this.MainGrid, "cb" + value, typeof(CheckBox))).IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Public counterpart of the unselect-all button, clearing the same boxes.
        /// </summary>
        public void ClearAll() {
            foreach (UIElement widget in this.MainGrid.Children) {
                if (widget.GetType() == typeof(CheckBox)) {
                    var box = (CheckBox)widget;
                    if (box.Name.StartsWith("cb")) {
                        box.IsChecked = false;
                    }
                }
            }

            this.cbNothing.IsChecked = false;
            this.cbImplicitWeakness.IsChecked = false;
            this.cbImplicitStrength.IsChecked = false;
        }

        /// <summary>
        /// Public counterpart of the select-all button, ticking the same boxes.
        /// </summary>
        public void SelectAll() {
            foreach (UIElement widget in this.MainGrid.Children) {
                if (widget.GetType() == typeof(CheckBox)) {
                    var box = (CheckBox)widget;
                    if (box.Name.StartsWith("cb")) {
                        box.IsChecked = true;
                    }
                }
            }

            this.cbNothing.IsChecked = true;
            this.cbImplicitWeakness.IsChecked = true;
            this.cbImplicitStrength.IsChecked = true;
        }
    }
}
