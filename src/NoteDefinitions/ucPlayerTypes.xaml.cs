/*
 * Combines two player-type selectors and two hero-filter check boxes into one panel that raises a
 * single change event. The constructor routes the check boxes' Checked and Unchecked events and
 * both selectors' anyChange events into one handler. That handler re-raises anyChange with this
 * control as sender, so listeners see one source whichever part changed. Each select-all button
 * keeps its state only in its caption: a click flips the caption and sets every direct CheckBox
 * child of the matching selector's wpMain.
 */
using RennoRio.Business.Collections;
using DorbeRex.Business.NoteDefinitions;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorbeRex.Contents.NoteDefinitions {
    /// <summary>
    /// Interaction logic for ucPlayerTypes.xaml
    /// </summary>
    public partial class ucPlayerTypes : UserControl {

        /// <summary>
        /// Carries no detail of what changed; subscribers must read the child controls themselves.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        public ucPlayerTypes() {
            InitializeComponent();
           
            cbOnlyVersusHero.Checked += new RoutedEventHandler(HeroPlayerType_anyChange);
            cbOnlyHero.Checked += new RoutedEventHandler(HeroPlayerType_anyChange); 
            cbOnlyVersusHero.Unchecked += new RoutedEventHandler(HeroPlayerType_anyChange);
            cbOnlyHero.Unchecked += new RoutedEventHandler(HeroPlayerType_anyChange);
            
            HeroPlayerType.anyChange += new EventHandler<RoutedEventArgs>(HeroPlayerType_anyChange);
            EnemyPlayerType.anyChange += new EventHandler<RoutedEventArgs>(HeroPlayerType_anyChange);
        }

        #region " Event Handlers"

        /// <summary>
        /// Shared by all six subscriptions; the null check skips raising when nobody has
        /// subscribed.
        /// </summary>
        private void HeroPlayerType_anyChange(object sender, RoutedEventArgs e) {
            if(anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }

        private void imgHelp_MouseDown(object sender, MouseButtonEventArgs e) {
            try {
                Process.Start("http://www.vendor.example/videos/player-types/player-types.html");
            } catch { }
        }

        private void btnSelectAllNoteRecipient_Click(object sender, RoutedEventArgs e) {
            // The caption must start as exactly Select All, otherwise the first click takes the
            // unselect branch.
            if(btnSelectAllNoteRecipient.Content.ToString() == "Select All") {
                btnSelectAllNoteRecipient.Content = "Unselect All";
                foreach(UIElement child in HeroPlayerType.wpMain.Children) {
                    // An exact type test, so CheckBox subclasses and check boxes nested inside
                    // other panels are left unchanged.
                    if(child.GetType() == typeof(CheckBox)) {
                        ((CheckBox)child).IsChecked = true;
                    }
                }
            } else {
                btnSelectAllNoteRecipient.Content = "Select All";
                foreach(UIElement child in HeroPlayerType.wpMain.Children) {
                    if(child.GetType() == typeof(CheckBox)) {
                        ((CheckBox)child).IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same caption toggle as the hero button, applied to EnemyPlayerType.
        /// </summary>
        private void btnSelectAllEnemy_Click(object sender, RoutedEventArgs e) {
            if(btnSelectAllEnemy.Content.ToString() == "Select All") {
                btnSelectAllEnemy.Content = "Unselect All";
                foreach(UIElement child in EnemyPlayerType.wpMain.Children) {
                    if(child.GetType() == typeof(CheckBox)) {
                        ((CheckBox)child).IsChecked = true;
                    }
                }
            } else {
                btnSelectAllEnemy.Content = "Select All";
                foreach(UIElement child in EnemyPlayerType.wpMain.Children) {
                    if(child.GetType() == typeof(CheckBox)) {
                        ((CheckBox)child).IsChecked = false;
                    }
                }
            }
        }

        #endregion

    }
}
