/*
 * Reads a space-separated board from a text box and checks it has three to five cards. It builds
 * cumulative flop, turn and river strings and feeds them in order into one board texture object.
 * Each street's texture properties are collected into a single message box. The texture is created
 * from the flop and then updated with each longer board, so later streets depend on the earlier
 * calls.
 */
using System.Windows;

namespace DorbeRex.Contents.NoteDefinitions {
	/// <summary>
	/// Interaction logic for TextureTest.xaml
	/// </summary>
	public partial class TextureTest {
		public TextureTest() {
			InitializeComponent();
		}

		void btnTextureTest_Click(object sender, RoutedEventArgs e) {
			try {
				var message = "";
				var board = txtTestBoard.Text.Trim();

				var cards = board.Split(' ');
				if (cards.Length < 3 || cards.Length > 5) {
					MessageBox.Show("Please enter 3-5 board cards in the format [c][s] for example Js Th 3d","Error", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				// For example "Js Th 3d 2c" gives a flop of "Js Th 3d" and a turn of "Js Th 3d
				// 2c", while river stays empty.
				var flop = cards[0] + " " + cards[1] + " " + cards[2];
				var turn = "";
				if (cards.Length > 3) {
					turn = flop + " " + cards[3];
				}
				var river = "";
				if (cards.Length == 5) {
					river = turn + " " + cards[4];
				}

				var bt = RennoRio.Business.BoardTexture.CreateBoardTexture(flop);
				message = "Flop high card: " + bt.flopHighCard + "\r\n"
				     + "Flop second high card: " + bt.flopSecondHighCard + "\r\n"
				     + "Flop third high card: " + bt.flopThirdHighCard + "\r\n"
				     + "Flop flush draws: " + bt.flopflushDraw + "\r\n"
				     + "Flop straight draws: " + bt.DetailFlopStraightDraw + "\r\n"
					+ "Flop board pairing: " + bt.FlopBoardPairing + "\r\n"
				     ;

				// An empty string marks a street that was not entered, so only the streets that
				// were given are reported.
				if (turn != "") {
					bt.UpdateTexture(turn);
					message += "Turn high card: " + bt.turnHighCard + "\r\n"
					      + "Turn second high card: " + bt.turnSecondHighCard + "\r\n"
					      + "Turn third high card: " + bt.turnThirdHighCard + "\r\n"
					      + "Turn flush draws: " + bt.TurnflushDraw + "\r\n"
					      + "Turn straights: " + bt.DetailTurnStraightDraw + "\r\n"
						+ "Turn Board Pairing: " + bt.DetailTurnBoardPairing + "\r\n"
					      ;
				}

				if (river != "") {
					bt.UpdateTexture(river);
					message += "River high card: " + bt.riverHighCard + "\r\n"
					      + "River second high card: " + bt.riverSecondHighCard + "\r\n"
					      + "River third high card: " + bt.riverThirdHighCard + "\r\n"
					      + "River flush draws: " + bt.RiverflushDraw + "\r\n"
					      + "River straights: " + bt.DetailRiverStraightDraw + "\r\n"
						+ "River Board Pairing: " + bt.DetailRiverBoardPairing
						;
				}

				MessageBox.Show(message);
			}
			catch (System.Exception ex) {
				MessageBox.Show(ex.Message);
			}
		}
	}
}
