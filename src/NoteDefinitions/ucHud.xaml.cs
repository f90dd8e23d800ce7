/*
 * Edits and previews the font settings of a read description. The constructor fills the family
 * list from installed system fonts. The ReadDescription setter pushes the stored size and family
 * into the controls. SetExampleText then renders the description's output in a label with the
 * chosen family, size, style and colour. Every change refreshes the preview and re-raises
 * anyChange.
 */
using RennoRio.Business;
using System;
using System.Diagnostics;
using System.Drawing.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;


namespace DorbeRex.Contents.NoteDefinitions {
	/// <summary>
	/// Interaction logic for ucHud.xaml
	/// </summary>
	public partial class ucHud {
		private ReadDescription readDescription;

		public event EventHandler<RoutedEventArgs> anyChange;

		public ReadDescription ReadDescription {
			get { return readDescription; }
			set {
				readDescription = value;
				// Shown with one decimal place, so a size of 9 becomes "9.0".
				txtFontSize.Text = value.FontSize.ToString("0.0");

				// Selects the first item whose name exactly matches the stored family; if none
				// matches, the selection stays as it was.
				for (int x = 0; x < cbFontFamilies.Items.Count; x++) {
					if (((ComboBoxItem)cbFontFamilies.Items[x]).Content.ToString() == readDescription.FontFamily) {
						((ComboBoxItem)cbFontFamilies.Items[x]).IsSelected = true;
						break;
					}
				}

				SetExampleText();
			}
		}

		public ucHud() {
			InitializeComponent();
			imgCaddySpark.ToolTip =
				"CaddySpark requires that you use EXACTLY ONE of the following variables: $cardrange, $flophandrange, $turnhandrange, $riverhandrange.\r\nCaddySpark will paint a sparkline in your hud popup so that you can quickly analyze a player's range.";


			// Each item's content is a family name, which is the text the ReadDescription setter
			// compares against.
			InstalledFontCollection installedFonts = new InstalledFontCollection();
			cbFontFamilies.Items.Clear();
			for (int index = 0; index < installedFonts.Families.Length; index++) {
				cbFontFamilies.Items.Add(new ComboBoxItem {Content = installedFonts.Families[index].Name, Style = null});
			}
			installedFonts.Dispose();
		}

		private void SetExampleText() {
			try {
				string ffName = ((ComboBoxItem) cbFontFamilies.SelectedItem).Content.ToString();
				lblFontDescription.FontFamily = new FontFamily(ffName);
				// If the size text does not parse, the exception is swallowed below and the later
				// style and colour settings are not applied.
				lblFontDescription.FontSize = double.Parse(txtFontSize.Text);
				if (cbBold.IsChecked == true) {
					lblFontDescription.FontWeight = FontWeights.Bold;
				}
				else {
					lblFontDescription.FontWeight = FontWeights.Normal;
				}
				if (cbItalic.IsChecked == true) {
					lblFontDescription.FontStyle = FontStyles.Italic;
				}
				else {
					lblFontDescription.FontStyle = FontStyles.Normal;
				}
				if (cbUnderline.IsChecked == true) {
					lblFontDescription.TextDecorations = TextDecorations.Underline;
				}
				else {
					lblFontDescription.TextDecorations = null;
				}

				lblFontDescription.Text = readDescription.Output;

				Brush clr = new SolidColorBrush(Colors.Black);
				// With no colour set, black is used; otherwise BrushConverter parses the string,
				// for example "#FF0000".
				if (!string.IsNullOrEmpty(readDescription.FontColor)) {
					clr = (Brush)new BrushConverter().ConvertFrom(readDescription.FontColor);
				}
				lblFontDescription.Foreground = clr;
			} catch { }
		}

		private void AnyChange(object sender, RoutedEventArgs e) {
			try {
				// Listeners are still notified when the preview cannot be refreshed.
				if (cbFontFamilies.SelectedItem != null) {
					SetExampleText();
				}
			}
			catch {}

			if (anyChange != null) {
				anyChange(this, new RoutedEventArgs());
			}
		}

		private void imgHelp_MouseDown(object sender, MouseButtonEventArgs e) {
			try {
				Process p = new Process();
				p.StartInfo.FileName = "http://www.help-videos.example/videos/hud-options/hud-options.html";
				p.Start();
			} catch {
			}
		}
	}
}
