/*
 * Groups the made-hand, drawing-hand and general-strength selectors behind one control. A change
 * in any of the three is re-raised as a single anyChange with this control as sender. Selection,
 * SelectAll and ClearAll reach only the made-hand and drawing-hand selectors, read and written
 * through SelectedClassifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using RennoRio.Business;

namespace DorbeRex.Contents.NoteDefinitions.Flop
{
    /// <summary>
    /// Interaction logic for FlopRange.xaml
    /// </summary>
    public partial class FlopRange : UserControl
    {
        public event EventHandler<RoutedEventArgs> anyChange;

        public List<RennoRio.Business.HandClassifications> SelectedClassifications
        {
            get
            {
                // Made-hand entries come first and drawing-hand entries are appended after them,
                // with no duplicate removal; for example, made [A, B] and drawing [C] give [A, B,
                // C].
                List<RennoRio.Business.HandClassifications> classifications = madeHands.SelectedClassifications;
                classifications.AddRange(drawingHands.SelectedClassifications.ToArray());
                return classifications;
            }
            set
            {
                // The same list goes to both selectors, so each one receives every classification,
                // made and drawing alike.
                madeHands.SelectedClassifications = value;
                drawingHands.SelectedClassifications = value;
            }
        }
        
        public void SelectAll()
        {
            madeHands.SelectAll();
            drawingHands.SelectAll();
        }

        public FlopRange()
        {
            InitializeComponent();
            madeHands.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            drawingHands.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            // generalStrength only feeds change notifications here; it is not part of
            // SelectedClassifications, SelectAll or ClearAll.
            generalStrength.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
        }

        private void AnyChange(object sender, RoutedEventArgs e)
        {
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }

        public void ClearAll()
        {
            madeHands.ClearAll();
            drawingHands.ClearAll();
        }

        private void imgHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = @"http://www.tutorials.example/videos/flop-range/flop-range.html";
                p.Start();
            }
            catch
            { }
        }
    }
}
