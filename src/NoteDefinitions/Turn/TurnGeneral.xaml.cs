/*
 * Re-raises change notifications from the filters child control as this control's own anyChange
 * event, with this control as sender.
 */
using System;
using System.Windows;
namespace DorbeRex.Contents.NoteDefinitions.Turn {
	/// <summary>
	/// Interaction logic for TurnGeneral.xaml
	/// </summary>
	public partial class TurnGeneral {
		public TurnGeneral() {
			InitializeComponent();
			TurnFilters.anyChange += AnyChange;
		}

		private void AnyChange(object sender, RoutedEventArgs e) {
			if (anyChange != null) {
				anyChange(this, new RoutedEventArgs());
			}
		}

		public event EventHandler<RoutedEventArgs> anyChange;
	}
}
