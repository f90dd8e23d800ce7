/*
 * Shows a help window listing the $ variables that a note description may contain and how they are
 * replaced. The window stays on top of others, and clicking the help image tries to open a help
 * page, ignoring any failure.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Charts;
using DorbeRex.Business;
using System.Diagnostics;
using System.Windows.Input;

namespace DorbeRex.Contents.NoteDefinitions
{
    /// <summary>
    /// Interaction logic for Variables.xaml
    /// </summary>
    public partial class Variables : Window
    {
        public Variables()
        {
            InitializeComponent();
            // The list is fixed text with one variable per line, separated by CRLF pairs. The
            // closing paragraph explains case sensitivity and that variables ending in range print
            // all their values on a single line.
            txtVariables.Text = "Variables can be inserted into your note description to get more dynamic output.  You may use\r\n\r\n$pfposition\r\n$distancefrombutton\r\n$stacksize\r\n$cards\r\n$cardrange\r\n$enemycardrange\r\n$enemypfposition\r\n$pfaction\r\n$pfactionrange\r\n$pfraiseinbigblinds\r\n$flopboard\r\n$flopboardrange\r\n$flophand\r\n$flophandrange\r\n$flopaction\r\n$flopactionrange\r\n$flopbetaspotfraction\r\n$turnboard\r\n$turnboardrange\r\n$turnhand\r\n$turnhandrange\r\n$turnaction\r\n$turnactionrange\r\n$turnbetaspotfraction\r\n$riverboard\r\n$riverboardrange\r\n$riverhand\r\n$riverhandrange\r\n$riveraction\r\n$riveractionrange\r\n$riverbetaspotfraction\r\n$gamesize\r\n$playersdealtin\r\n$gamesize\r\n$effectivestack\r\n$flopeffectivestack\r\n$turneffectivestack\r\n$rivereffectivestack\r\n$bigblind\r\n$flopposition\r\n$successversusaverage\r\n$strengthversusaverage\r\n$winrateversusaverage\r\n$definitionversusstat\r\n$definitionversusdefinition\r\n$winorlose\r\n\r\nVariables are case sensitive.  When you use a variable in your description, the actual value is inserted into where you had put the variable.  Make sure to specify that the player showed down (in this tab) if you are trying to print ranges.  VARIABLES THAT END WITH THE WORD RANGE WILL PRINT VALUES ON TO A SINGLE LINE.  For example $flopboardrange could print {A73ss, K63sss}";
            // Wrapping is set after the text so the long closing paragraph fits the window width
            // instead of running off to the side.
            txtVariables.TextWrapping = TextWrapping.Wrap;
            // Topmost keeps this reference above the application's other windows, so it stays
            // visible while the user writes a description elsewhere.
            this.Topmost = true;
        }

        private void imgHelp_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // The page address is passed as the process FileName, so starting the process asks
                // the system to open that address.
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "http://www.rennorio.com/videos/variables/variables.html";
                Process runme = new Process();
                runme.StartInfo = startInfo;
                runme.Start();
            }
            catch { }
        }
    }
}
