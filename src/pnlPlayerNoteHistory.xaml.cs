/*
 * Wraps a player note history control in a docking panel, and the write-only Player property
 * passes its value straight to that control.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Docking;
using DorbeRex.Business;
using RennoRio.Business;

namespace DorbeRex.Contents
{
    public partial class pnlPlayerNoteHistory : DocumentPanel
    {
        public RennoRio.Business.Player Player
        {
            set
            {
                playerNoteHistory.Player = value;
            }
        }

        public pnlPlayerNoteHistory()
        {
            InitializeComponent();
        }
    }
}
