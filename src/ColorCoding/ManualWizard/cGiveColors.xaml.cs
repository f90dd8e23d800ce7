/*
 * Wizard page for giving players colours, with SelectedPlayers passed through to pcPlayers and
 * Model to phColors. LoadPlayers copies the selection into PlayersToColor and blanks each player's
 * colour. WriteNotes sends every player with a non-blank colour to ManualColorCoder.GiveColor and
 * then empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DorbeRex.Business;
using RennoRio.Controls;
using RennoRio.Business;

namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    /// <summary>
    /// Interaction logic for cGiveColors.xaml
    /// </summary>
    public partial class cGiveColors : UserControl
    {
        
        public List<Player> SelectedPlayers
        {
            get { return pcPlayers.SelectedPlayers; }
            set { pcPlayers.SelectedPlayers = value; }
        }

        public List<Player> PlayersToColor { get; set; }

        public DorbeRex.Business.CaddyModel Model
        {
            get { return phColors.Model; }
            set { phColors.Model = value; }
        }

        public cGiveColors()
        {
            InitializeComponent();
           
        }

        public void LoadPlayers()
        {
            foreach (Player p in SelectedPlayers)
            {

                // Names are compared exactly, so a player already listed from another site is not
                // added again; PlayersToColor must be set beforehand.
                if ((from pl in PlayersToColor where pl.Name == p.Name select pl).Count() == 0)
                {
                    this.PlayersToColor.Add(p);
                }
                // Every selected player's colour is reset, including those already in the list.
                p.AssignedColor = ColorDefinition.GetBlank();
            }

            this.lvPlayers.ItemsSource = null;
            this.lvPlayers.ItemsSource = PlayersToColor;
        }

        public void WriteNotes()
        {
            foreach (Player p in this.PlayersToColor)
            {
                if (!p.AssignedColor.IsBlank)
                {
                    Player heroesPlayer = null;
                    ColorDefinition colorDef= DorbeRex.Business.ColorCoding.ManualColorCoder.GiveColor(p, out heroesPlayer, false);
                    if (colorDef == null)
                    {
                        //failed to write note
                    }
                    else if (heroesPlayer == null)
                    {
                        // This exception leaves WriteNotes before the list is cleared, so the
                        // remaining players stay listed.
                        throw new Exception("this shouldn't have returned null XQ313d2");
                    }
                }
            }

            this.lvPlayers.ItemsSource = null;
            this.PlayersToColor.Clear();
        }
    }
}
