/*
 * Edits a composite note definition, which is an expression combining references to other note
 * definitions (NC.) and stats (HEM.), plus name, description, grouping and two flags. Setting
 * Definition fills the controls while isLoading keeps the change handlers silent. Reading
 * Definition first validates the expression and then writes the trimmed control values back into
 * the same object. Validation resolves each reference against the global model, then parses a copy
 * in which every reference is replaced by 1; any failure is rethrown as NonFatalException. The
 * test button resolves a player from "name (site)" text and runs the composite calculation on
 * them, showing its debug text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DorbeRex.Contents.NoteDefinitions
{
    using System.Collections;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Input;
    using RennoRio.Business;
    using RennoRio.Controls;
    using RennoRio.Controls.AutoComplete;

    using DorbeRex.Business;

    /// <summary>
    /// Interaction logic for ucCompositeDefinition.xaml
    /// </summary>
    public partial class ucCompositeDefinition
    {
        /// <summary>
        /// Raised when the expression text or the zero-for-not-found checkbox changes, except while
        /// the Definition setter is filling the controls.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;
        private AutoCompleteManager autoComplete;

        /// <summary>
        /// True only inside the Definition setter, so change events caused by programmatic
        /// assignment do not raise anyChange.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// The getter mutates and returns this same instance, so any caller still holding the
        /// object passed to the setter sees the edited values.
        /// </summary>
        private ReadDescription definition;

        public ReadDescription Definition
        {
            get
            {
                // Runs before any field is written, so an invalid expression throws
                // NonFatalException and leaves the object unchanged.
                ValidateExpression();

                definition.Output = txtDescription.Text.Trim();
                definition.CompositeExpression = txtExpression.Text.Trim();
                definition.Name = txtName.Text.Trim();
                // IsComposite and IsShowOpportunities are forced to true, whatever the loaded
                // definition held.
                definition.IsComposite = true;
                definition.Category = txtGrouping.Text.Trim();
                definition.IsShowOpportunities = true;
                // IsChecked is a nullable bool, so both an unchecked and an indeterminate box give
                // false.
                definition.IsShowInNotesPopup = cbShowInNotes.IsChecked == true && cbShowInNotes.IsChecked != null;
                definition.IsUseZeroForNotFound = cbIsUseZeroForNotFound.IsChecked == true && cbIsUseZeroForNotFound.IsChecked != null;
                

                return definition;
            }

            set
            {
                isLoading = true;
                definition = value;

                txtDescription.Text = definition.Output;
                txtExpression.Text = definition.CompositeExpression;
                txtName.Text = definition.Name;
                cbShowInNotes.IsChecked= definition.IsShowInNotesPopup;
                cbIsUseZeroForNotFound.IsChecked = definition.IsUseZeroForNotFound;
                // A null or empty category shows as "C", and the getter writes that back, so such
                // a definition gets category "C" once it is read.
                if(string.IsNullOrEmpty(definition.Category))
                {
                    txtGrouping.Text = "C";
                }
                else
                {
                    txtGrouping.Text = definition.Category;
                }

                // Keeps the name as loaded; the getter does not update it, so after the user edits
                // txtName it still holds the loaded name.
                this.OriginalName = value.Name;

                isLoading = false;
            }
        }

        #region DependentDefinitions

        public string OriginalName { get; set; }

        #endregion

        public ucCompositeDefinition()
        {
            InitializeComponent();
        }

        private void ValidateExpression()
        {
            try
            {
                string test = txtExpression.Text.Trim();

                string expression = txtExpression.Text.Trim();
                // A reference is either quoted or bare. For example, NC."My Note" yields
                // currentItem "\"My Note\"" with its quotes, and NC.Win_Rate*2 yields Win_Rate,
                // stopping at the first character that is not a letter, digit or underscore.
                int startAt = expression.IndexOf("NC.");
                while (startAt != -1)
                {
                    string currentItem = "";
                    // If NC. ends the text, or a quoted name has no closing quote, the indexing or
                    // Substring throws, and the catch below turns that into a validation error.
                    if (expression[startAt + 3] == '"')
                    {
                        int startIndex = startAt + 4;
                        var seperatorPosition = expression.IndexOf('\"', startIndex);
                        currentItem = "\"" + expression.Substring(startIndex, seperatorPosition - startIndex) + "\"";
                    }
                    else
                    {
                        for (int counter = startAt + 3; counter < expression.Length; counter++)
                        {
                            char value = expression[counter];
                            if (!(char.IsLetterOrDigit(value) || value == '_'))
                            {
                                break;
                            }
                            currentItem += value;
                        }
                    }
                    // Quotes are stripped before lookup, and names are compared with ==, so
                    // matching is exact and case-sensitive.
                    if (GlobalVariables.Model.AllNoteDefinitions.Where(n => n.Name == currentItem.Replace("\"", "")).Count() == 0)
                    {
                        throw new Exception("No definition with the name: " + currentItem + " found.  Definition names are case sensitive!");
                    }

                    // References are replaced by 1 in a separate copy so the parser only checks
                    // syntax, while scanning continues on the unmodified expression. Given NC.Foo
                    // + 2, the parser sees 1 + 2. Only whole references are replaced, so NC.Foo
                    // leaves NC.FooBar alone.
                    test = Regex.Replace(test, Regex.Escape("NC." + currentItem) + @"(?!\w)", "1");
                    // Searching resumes one character past the previous match in the unmodified
                    // expression, so every occurrence is checked, repeats included.
                    startAt = expression.IndexOf("NC.", startAt + 1);
                }

                // Same scheme for stat references, with the prefix four characters long.
                startAt = expression.IndexOf("HEM.");
                while (startAt != -1)
                {
                    string currentItem = "";
                    if (expression[startAt + 4] == '"')
                    {
                        int startIndex = startAt + 5;
                        var seperatorPosition = expression.IndexOf('\"', startIndex);
                        currentItem = "\"" + expression.Substring(startIndex, seperatorPosition - startIndex) + "\"";
                    }
                    else
                    {
                        for (int counter = startAt + 4; counter < expression.Length; counter++)
                        {
                            char value = expression[counter];
                            if (!(char.IsLetterOrDigit(value) || value == '_'))
                            {
                                break;
                            }
                            currentItem += value;
                        }
                    }
                    // Underscores become spaces before matching DisplayName, so HEM.Hands_Played
                    // matches a stat displayed as "Hands Played"; quoted names are converted the
                    // same way.
                    if (GlobalVariables.Model.HM2Stats.Where(s => s.DisplayName == currentItem.Replace("_", " ").Replace("\"", "")).Count() == 0)
                    {
                        throw new Exception("HEM stat: " + currentItem.Replace("_", " ") + " is not valid.  Stat names are case sensitive and spaces must be replaced with _!");
                    }

                    test = Regex.Replace(test, Regex.Escape("HEM." + currentItem) + @"(?!\w)", "1");
                    startAt = expression.IndexOf("HEM.", startAt + 1);
                }



                // The parser gets the substituted copy and an empty variable table, so only the
                // arithmetic syntax is checked; its result is discarded.
                ExpressionParser ep = new ExpressionParser();
                ep.Parse(test, new Hashtable());
            }
            catch (Exception e)
            {
                // Lookup failures, index errors and parser errors all reach the caller as one
                // NonFatalException whose message is prefixed.
                throw new NonFatalException("Error validating expression: " + e.Message);
            }
        }

        private void txtExpression_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (anyChange != null && !isLoading)
            {
                anyChange(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Opens the help page through the shell; any failure to launch it is ignored.
        /// </summary>
        private void imgHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Create new process start info
                Process myProcess = new Process();
                myProcess.StartInfo.FileName = "http://wiki.example/Composite-Definitions.ashx";

                // Start external process
                myProcess.Start();
            }
            catch
            {
            }
        }

        private void cbIsUseZeroForNotFound_Checked(object sender, RoutedEventArgs e)
        {
            if (anyChange != null && !isLoading)
            {
                anyChange(this, new RoutedEventArgs());
            }
        }

        private void txtPlayerName_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            // Test composits expression with results from this player
            string sPlayerName;
            string sSite;

            // The calculation runs under en-US culture, so number formatting and parsing use that
            // culture whatever the user's settings; the finally block restores the saved culture.
            var threadCulture = Thread.CurrentThread.CurrentCulture;

            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                // Any % is removed, and the caret moves to the end so typing continues after the
                // text.
                if (txtPlayerName.Text.Contains("%"))
                {
                    txtPlayerName.Text = txtPlayerName.Text.Replace("%", "");
                    txtPlayerName.SelectionStart = txtPlayerName.Text.Length;
                }


                if (txtPlayerName.Text.Trim() == "")
                {
                    return;
                }

                // Only text of the form "Foo (Bar)" is tested: sPlayerName becomes "Foo", and
                // "Bar" must name a Sites member (case-insensitive) or Enum.Parse throws. Text
                // without a closing parenthesis does nothing.
                if (txtPlayerName.Text.EndsWith(")"))
                {
                    sPlayerName = txtPlayerName.Text.Substring(0, txtPlayerName.Text.LastIndexOf("(")).Trim();
                    sSite = txtPlayerName.Text.Substring(txtPlayerName.Text.LastIndexOf("(") + 1).Replace(")", "");
                    var site = (Sites)Enum.Parse(typeof(Sites), sSite, true);

                    // The player is looked up in the first database only.
                    Player player = GlobalController.PlayerLibrary.GetPlayer(
                        sPlayerName,
                        site,
                        GlobalVariables.Model.Databases[0]);

                    String debug;
                    var details = new List<NoteDetails> { new NoteDetails { Definition = this.Definition } };

                    // Reading this.Definition validates again, so an invalid expression surfaces
                    // here as a NonFatalException message box before any calculation runs.
                    NoteCache.SetCompositeNotes(player, player.DbNotes, GlobalVariables.Model, out debug, txtName.Text.Trim(), this.Definition);

                    MessageBox.Show(debug);
                }
            }
            catch (NonFatalException rE)
            {
                // Validation errors get a plain message box, while any other exception opens the
                // ErrorHandler dialog.
                MessageBox.Show(rE.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (Exception rE)
            {
                ErrorHandler f = new ErrorHandler(
                    false,
                    rE,
                    "bPlayerSearch txtPlayerName_TextChanged");

                f.ShowDialog();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = threadCulture;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Each Loaded event builds a new manager that feeds player suggestions from all model
            // databases into txtPlayerName.
            this.autoComplete = new AutoCompleteManager(this.txtPlayerName);
            this.autoComplete.DataProvider =
                new AbstractGreDataProvider(GlobalVariables.Model.Databases);
        }
    }

    
}
