/*
 * Combines the made-hand and drawing-hand selectors into one range. The getter joins their
 * selections, and the setter hands the same list to both selectors. Changes from either selector
 * or from the strength control are re-raised as this control's anyChange event.
 */
using System;
using System.Collections.Generic;
using System.Windows;


using RennoRio.Business;


namespace DorbeRex.Contents.NoteDefinitions.Turn {
	/// <summary>
	/// Interaction logic for TurnRange.xaml
	/// </summary>
	public partial class TurnRange {
		public List<HandClassifications> SelectedClassifications {
			get {
				// The result lists made hands first and then drawing hands, with no duplicates
				// removed.
				var hands = madeHands.SelectedClassifications;
				hands.AddRange(drawingHands.SelectedClassifications.ToArray());

				return hands;
			}
			set {
				madeHands.SelectedClassifications = value;
				drawingHands.SelectedClassifications = value;
			}
		}

		public TurnRange() {
			InitializeComponent();
			madeHands.anyChange += AnyChange;
			drawingHands.anyChange += AnyChange;
			generalStrength.anyChange += AnyChange;
		}

		public void SelectAll() {
			madeHands.SelectAll();
			drawingHands.SelectAll();
		}

		void AnyChange(object sender, RoutedEventArgs e) {
			if (anyChange != null) {
				anyChange(this, new RoutedEventArgs());
			}
		}

		public event EventHandler<RoutedEventArgs> anyChange;

		public void ClearAll() {
			madeHands.ClearAll();
			drawingHands.ClearAll();
		}
	}
}
