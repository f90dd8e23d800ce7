/*
 * Hosts the main workspace. Grids for active and inactive note and color definitions are bound to
 * collections owned by the CaddyModel, and a document group holds editor and tool panels as tabs.
 * Menu handlers do one of three things: open a new tab or reuse an existing one, change
 * definitions through the model and then reload its lists, or hand ProcessTask objects to
 * GlobalVariables for immediate or pending processing. Closing a tab and the Save command apply
 * the same per-panel persistence rules, both under a temporary en-US culture. Grid and docking
 * layouts are restored from XML files in the model's OutputPath during construction. They are
 * written back by a one-minute timer and when the model terminates. The constructor also publishes
 * this control, the model and a PendingTaskManager through GlobalVariables, where other panels
 * pick them up.
 */
using RennoRio.Business;
using RennoRio.Business.Database;
using RennoRio.Controls;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using Ionic.Zip;
using Microsoft.Win32;
using DorbeRex.Business;
using DorbeRex.Contents.ColorCoding;
using DorbeRex.Contents.NoteDefinitions;
using DorbeRex.Contents.ProgramSettings;
using DorbeRex.Contents.SetupWizard;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DorbeRex.Contents {
  /// <summary>
  /// Interaction logic for CaddyInterface.xaml
  /// </summary>
  public partial class CaddyInterface : UserControl {
    /// <summary>
    /// Model passed to the constructor. Its collections are the grid data sources, and every
    /// handler reads or changes definitions, settings and color data through it rather than keeping
    /// its own copies.
    /// </summary>
    CaddyModel model;
    public event EventHandler<EventArgs> requestValidation;
    /// <summary>
    /// Created in the constructor with a one-minute interval. Each tick writes the grid and dock
    /// layouts through SaveLayout, so at most about a minute of layout changes is lost if the
    /// process ends without the model's terminating event.
    /// </summary>
    DispatcherTimer tmrSave;

    /// <summary>
    /// Initializes the Caddy Interface with the model
    /// </summary>
    /// <param name="model"></param>
    public CaddyInterface(CaddyModel model) {
      // Published before InitializeComponent and well before the note-process tab is added further
      // down. That code reaches documentGroup1 through GlobalVariables.MainPage rather than
      // through this, so the assignment must already be in place.
      GlobalVariables.MainPage = this;
      GlobalController.ApplicationName = "DorbeRex";
      this.InitializeComponent();
      // The custom sort handler can only be attached after InitializeComponent, because
      // lbActiveNoteDefinitions is created by loading the XAML.
      this.lbActiveNoteDefinitions.CustomColumnSort += new CustomColumnSortEventHandler(lbActiveNoteDefinitions_CustomColumnSort);
      this.model = model;
      // model_terminating saves the layouts directly. The notesReset and noteProcessStarted
      // handlers queue their work on this control's dispatcher before touching any UI element.
      model.terminating += new EventHandler<EventArgs>(model_terminating);
      model.notesReset += new EventHandler<EventArgs>(model_notesReset);
      model.noteProcessStarted += new EventHandler<EventArgs>(model_noteProcessStarted);
      GlobalController.IsForceDetailedGeneralStrength = true;

      // Embedded and standalone modes each hide a different set of menu items. IsEmbedded is not
      // consulted again in the constructor, though mnuExport_Click reads it later.
      if (model.IsEmbedded) {
        this.mnuRemoveRedBackground.Visibility = Visibility.Collapsed;
        this.mnuExit.Visibility = Visibility.Collapsed;
        this.mnuSepp.Visibility = Visibility.Collapsed;
        this.mnuRunSetupWizard.Visibility = Visibility.Collapsed;
        this.mnuRestore.Visibility = Visibility.Collapsed;
      } else {
        this.mnuNewCompositeDefinition.Visibility = Visibility.Collapsed;
        this.mnuCheckForUpdate.Visibility = Visibility.Collapsed;
      }
      // The updated handler is attached before Initialize runs, so a notification raised during
      // initialization already reaches the start page's task count. GlobalVariables.Model is
      // assigned only after Initialize has returned.
      GlobalVariables.PendingTaskManager = new PendingTaskManager(model);
      GlobalVariables.PendingTaskManager.pendingTasksUpdated += new EventHandler<EventArgs>(PendingTaskManager_pendingTasksUpdated);
      GlobalVariables.PendingTaskManager.Initialize();
      GlobalVariables.Model = model;
      // Layouts are restored from disk first. The grids then get their data sources in
      // BindDefinitions, the start page receives the model, and the Save commands are queued for
      // binding.
      LoadLayout();
      BindDefinitions();
      this.startPage.Model = model;
      ConfigureCommands();

      // This is a static switch on the grid library's data controller, so it turns off
      // threading-problem detection for every grid in the process, not only the ones in this
      // control.
      DevExpress.Xpf.Core.DXGridDataController.DisableThreadingProblemsDetection = true;

      //deal with create all notes from scratch that may not have completed
      if (model.NoteTaker != null) {
        // A non-null NoteTaker makes the constructor open a Creating Notes tab. The tab is
        // appended, selected as the last tab and stored in GlobalVariables.NoteProcessor.
        pnlNoteProcess noteProcess = new pnlNoteProcess(this.model, false) { Caption = "Creating Notes" };
        GlobalVariables.MainPage.documentGroup1.Items.Add(noteProcess);
        GlobalVariables.MainPage.documentGroup1.SelectedTabIndex = GlobalVariables.MainPage.documentGroup1.Items.Count - 1;
        GlobalVariables.NoteProcessor = noteProcess;
      }

      // FindBrokenDefinitions is only called while BrokenNoteDefinitions is still null. The two
      // checks below then read whatever broken lists the model holds.
      if (model.BrokenNoteDefinitions == null) {
        model.FindBrokenDefinitions();
      }

      // A null or empty list shows no message. Otherwise each broken name goes on its own line
      // after the explanation: names A and B append "A", a line break, "B" and a final line break.
      if (model.BrokenColorDefinitions != null && model.BrokenColorDefinitions.Count > 0) {
        string names = "";
        foreach (string name in model.BrokenColorDefinitions) {
          names += name + "\r\n";
        }
        MessageBox.Show("Some of your color definitions refer to HM2 stats that have been deleted.  They have been made inactive.  Unfortunately, HEM deletes some of their stats occasionally which means definitions need to be adjusted\r\nThe names of the color definitions are:\r\n" + names);
      }
      if (model.BrokenNoteDefinitions != null && model.BrokenNoteDefinitions.Count > 0) {
        string names = "";
        foreach (string name in model.BrokenNoteDefinitions) {
          names += name + "\r\n";
        }
        MessageBox.Show("Some of your composite definitions refer to HM2 stats that have been deleted.  They have been made inactive.  Unfortunately, HEM deletes some of their stats occasionally which means definitions need to be adjusted\r\nThe names of the composite definitions are:\r\n" + names);
      }
      // The DispatcherTimer raises Tick on the UI thread, so SaveLayout can read the grids and the
      // dock manager directly without marshalling.
      tmrSave = new DispatcherTimer();
      tmrSave.Interval = new TimeSpan(0, 1, 0);
      tmrSave.Tick += new EventHandler(tmrSave_Tick); ;
      tmrSave.Start();

      // With no binary definitions among AllNoteDefinitions the latest-package menu item is
      // hidden. mnuImportAdvantage_Click makes it visible again after a package has been imported.
      if (model.AllNoteDefinitions.Where<ReadDescription>(d => d.IsBinary).Count() == 0) {
        this.mnuAdvantageLatest.Visibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Orders three columns by numeric properties of the rows. The column named averageColumn
    /// (matched by Name) sorts by AverageSuccess. The columns bound to StrBigBlindsPerHand and
    /// CleanTotalNetBigBlinds (matched by FieldName) sort by BigBlindsPerHand and
    /// TotalNetBigBlinds. Example: AverageSuccess 0.4 on row 1 and 0.25 on row 2 gives Result 1,
    /// placing row 1 after row 2 in ascending order.
    /// </summary>
    void lbActiveNoteDefinitions_CustomColumnSort(object sender, CustomColumnSortEventArgs e) {
      try {
        // The event's row indexes refer to positions in the data source, so they index the
        // ObservableCollection that BindDefinitions assigned as DataSource. Any other DataSource
        // type makes the cast throw.
        ObservableCollection<ReadDescription> source = (ObservableCollection<ReadDescription>)lbActiveNoteDefinitions.DataSource;
        if (e.Column.Name == "averageColumn") {
          if (source[e.ListSourceRowIndex1].AverageSuccess > source[e.ListSourceRowIndex2].AverageSuccess) {
            e.Result = 1;
          } else if (source[e.ListSourceRowIndex1].AverageSuccess < source[e.ListSourceRowIndex2].AverageSuccess) {
            e.Result = -1;
          } else {
            e.Result = 0;
          }
        } else if (e.Column.FieldName == "StrBigBlindsPerHand") {
          if (source[e.ListSourceRowIndex1].BigBlindsPerHand > source[e.ListSourceRowIndex2].BigBlindsPerHand) {
            e.Result = 1;
          } else if (source[e.ListSourceRowIndex1].BigBlindsPerHand < source[e.ListSourceRowIndex2].BigBlindsPerHand) {
            e.Result = -1;
          } else {
            e.Result = 0;
          }
        } else if (e.Column.FieldName == "CleanTotalNetBigBlinds") {
          if (source[e.ListSourceRowIndex1].TotalNetBigBlinds > source[e.ListSourceRowIndex2].TotalNetBigBlinds) {
            e.Result = 1;
          } else if (source[e.ListSourceRowIndex1].TotalNetBigBlinds < source[e.ListSourceRowIndex2].TotalNetBigBlinds) {
            e.Result = -1;
          } else {
            e.Result = 0;
          }
        }

        // Handled is set for any column that reaches this point. If anything above throws, the
        // empty catch returns with Handled still false.
        e.Handled = true;
      } catch {
      }
    }

    private void tmrSave_Tick(object sender, EventArgs e) {
      SaveLayout();
    }

    /// <summary>
    /// Queued on this control's dispatcher, so ProcessNotes runs on the UI thread whichever thread
    /// raised the event. The call is posted with BeginInvoke and does not wait.
    /// </summary>
    void model_noteProcessStarted(object sender, EventArgs e) {
      this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate {
        this.startPage.ProcessNotes(false);
      }));
    }

    /// <summary>
    /// The refresh, cursor reset and message all run on the UI thread. The Arrow cursor here ends
    /// the Wait cursor that mnuReset_Click sets before it queues model.ResetNotes on the thread
    /// pool.
    /// </summary>
    void model_notesReset(object sender, EventArgs e) {
      this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate {
        lbActiveNoteDefinitions.RefreshData();
        this.Cursor = Cursors.Arrow;
        MessageBox.Show("The notes that DorbeRex has added have been removed.  When you choose to create notes again, it will generate them from all the hands on your database.", "Notes removed");
      }));
    }

    /// <summary>
    /// The active lists are grid controls that use row navigation and DataSource. The inactive
    /// lists use plain ItemsSource. All four are bound to the model's collection objects
    /// themselves, so changes the model makes to those same objects reach the lists without
    /// rebinding here.
    /// </summary>
    void BindDefinitions() {
      this.lbActiveNoteDefinitions.View.NavigationStyle = GridViewNavigationStyle.Row;
      this.lbActiveColorDefinitions.View.NavigationStyle = GridViewNavigationStyle.Row;
      this.lbActiveNoteDefinitions.DataSource = model.ActiveNoteDefinitions;
      this.lbInactiveNoteDefinitions.ItemsSource = model.InactiveNoteDefinitions;
      this.lbActiveColorDefinitions.DataSource = model.ActiveColorDefinitions;
      this.lbInactiveColorDefinitions.ItemsSource = model.InactiveColorDefinitions;
    }

    /// <summary>
    /// The Save and SaveAs bindings are added through the dispatcher queue, so they are attached
    /// after construction has finished. Their CanExecute handlers then decide from documentGroup1's
    /// current selection.
    /// </summary>
    void ConfigureCommands() {
      //we don't know if an item is open or closed when the form is not loaded
      this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate {
        this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Save,
                        SaveExecuted,
                        SaveCanExecute));
        this.CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs,
                        SaveAsExecuted,
                        SaveAsCanExecute));
      }));
    }

    /// <summary>
    /// When a handler is attached, the About menu raises this event instead of opening the built-in
    /// AboutDorbeRex dialog.
    /// </summary>
    public event EventHandler<EventArgs> aboutScreenRequested;

    /// <summary>
    /// Called what user closes any of the 'tabs'
    /// Saves if necessary
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dockManager1_DockItemClosing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e) {
      // Decides per panel type whether a tab may close. Editors with unsaved changes ask
      // Yes/No/Cancel: Yes saves, No discards, and Cancel sets e.Cancel; after Yes or No the panel
      // is removed explicitly through the dock controller. Panels without changes fall through and
      // close normally. Running processors are stopped first. The culture captured here is
      // restored in finally.
      System.Globalization.CultureInfo bak = System.Threading.Thread.CurrentThread.CurrentCulture;

      try {
        try {
          // Set inside the try so the finally restores the saved culture even when a save throws.
          // With en-US, numbers typed with a dot parse; a FormatException becomes the
          // decimal-format message and cancels the close.
          System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
          // Types are compared with exact GetType equality, so a subclass of a panel type matches
          // none of these branches. This first check is a separate if, not part of the else-if
          // chain that starts with composite definitions.
          if (e.Item.GetType() == typeof(pnlNoteEditor)) {
            pnlNoteEditor pnl = (pnlNoteEditor)e.Item;
            // When IsChanged is false nothing is asked, and the close continues without
            // RemovePanel being called here.
            if (pnl.IsChanged) {
              MessageBoxResult result = MessageBox.Show("There are unsaved changes for " + pnl.Caption + ".  Would you like to save?", "Save Changes?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
              if (result == MessageBoxResult.Yes) {
                //save the changes
                ReadDescription rdNew = pnl.ReadDescription;
                model.SaveDefinition(rdNew, pnl.OriginalName);
                pnl.IsChanged = false;
              }
              if (result == MessageBoxResult.No) {
                //no changes, fall thorough
                pnl.IsChanged = false;
              }
              if (result == MessageBoxResult.Cancel) {
                //cancel, cancel
                e.Cancel = true;
              } else {
                //either save or no, close the item, but first dump its activity from memory
                pnl.tcMain = null;
                dockManager1.DockController.RemovePanel((LayoutPanel)e.Item);
              }
            }
          }
          if (e.Item.GetType() == typeof(pnlCompositeDefinition)) {
            pnlCompositeDefinition pnl = (pnlCompositeDefinition)e.Item;
            // Composite panels mark unsaved changes with an asterisk in the caption rather than
            // with a flag. Yes and No both strip it, turning a caption such as "Steal*" back into
            // "Steal".
            if (pnl.Caption.Contains("*")) {
              //there are changes
              MessageBoxResult result = MessageBox.Show("There are unsaved changes for " + pnl.Caption + ".  Would you like to save?", "Save Changes?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
              if (result == MessageBoxResult.Yes) {
                //save the changes
                ReadDescription rdNew = pnl.Definition;
                model.SaveDefinition(rdNew, pnl.OriginalName);
                pnl.Caption = pnl.Caption.Replace("*", "");
              }
              if (result == MessageBoxResult.No) {
                //no changes, fall thorough
                pnl.Caption = pnl.Caption.Replace("*", "");
              }
              if (result == MessageBoxResult.Cancel) {
                //cancel, cancel
                e.Cancel = true;
              } else {
                //either save or no, close the item
                dockManager1.DockController.RemovePanel((LayoutPanel)e.Item);
              }
            }
          } else if (e.Item.GetType() == typeof(pnlSettings)) {
            pnlSettings pnl = (pnlSettings)e.Item;
            // IsChanged on the settings panel is cleared by the panel's own Save on Yes, or
            // directly on No, before the panel is removed.
            if (pnl.IsChanged) {
              //there are changes
              MessageBoxResult result = MessageBox.Show("There are unsaved changes in settings.  Would you like to save?", "Save Changes?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
              if (result == MessageBoxResult.Yes) {
                //save the changes
                pnl.Save();
              }
              if (result == MessageBoxResult.No) {
                //no changes, fall thorough
                pnl.IsChanged = false;
              }
              if (result == MessageBoxResult.Cancel) {
                //cancel, cancel
                e.Cancel = true;
              } else {
                //either save or no, close the item
                dockManager1.DockController.RemovePanel((LayoutPanel)e.Item);
              }
            }
            // Called after the settings branch whatever the answer, including Cancel and the case
            // with no changes, so the start page reflects the current color coding setting.
            startPage.SetColorCodingVisibility(); //in case they turned it on or off
          } else if (e.Item.GetType() == typeof(pnlNoteProcess)) {
            pnlNoteProcess pnl = (pnlNoteProcess)e.Item;
            // The button text serves as the running state: "Stop" means processing is active.
            // Confirming clicks the button programmatically to stop it before the tab closes.
            // Declining cancels and returns at once, which also skips the cleanup checks below.
            if (pnl.noteProcess.btnStartStop.Content.ToString() == "Stop") {
              if (MessageBox.Show("Note processing will stop if you close this tab.  Continue?",
                                  "Continue?",
                                  MessageBoxButton.YesNo,
                                  MessageBoxImage.Question) == MessageBoxResult.No) {
                e.Cancel = true;
                return;
              }
              pnl.noteProcess.btnStartStop_Click(this, new RoutedEventArgs());
            }
          } else if (e.Item.GetType() == typeof(pnlTaskProcessor)) {
            pnlTaskProcessor pnl = (pnlTaskProcessor)e.Item;
            // A disabled Stop button counts as not running, and the tab closes without asking. The
            // text is checked again just before the programmatic click.
            if (pnl.btnStartStop.Content.ToString() == "Stop" && pnl.btnStartStop.IsEnabled) {
              if (MessageBox.Show("Task processing will stop if you close this tab.  Continue?",
                                  "Continue?",
                                  MessageBoxButton.YesNo,
                                  MessageBoxImage.Question) == MessageBoxResult.No) {
                e.Cancel = true;
                return;
              }
              if (pnl.btnStartStop.Content.ToString() == "Stop") {
                pnl.btnStartStop_Click(this, new RoutedEventArgs());
              }
            }
          } else if (e.Item.GetType() == typeof(pnlFilters)) {
            pnlFilters pnl = (pnlFilters)e.Item;
            if (pnl.IsChanged) {
              //there are changes
              MessageBoxResult result = MessageBox.Show("There are unsaved changes in filters.  Would you like to save?", "Save Changes?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
              if (result == MessageBoxResult.Yes) {
                //save the changes
                pnl.Save();
              }
              if (result == MessageBoxResult.No) {
                //no changes, fall thorough
                pnl.IsChanged = false;
              }
              if (result == MessageBoxResult.Cancel || pnl.IsChanged) {
                //cancel, cancel (or the save failed and the changes stay)
                e.Cancel = true;
              } else {
                //either save or no, close the item
                dockManager1.DockController.RemovePanel((LayoutPanel)e.Item);
              }
            }
          } else if (e.Item.GetType() == typeof(pnlColorDefinition)) {
            pnlColorDefinition pnl = (pnlColorDefinition)e.Item;
            // Change tracking for color panels lives on the embedded colorDefinition editor rather
            // than on the panel itself.
            if (pnl.colorDefinition.IsChanged) {
              //there are changes
              MessageBoxResult result = MessageBox.Show("There are unsaved changes in color definition " + pnl.Caption + ".  Would you like to save?", "Save Changes?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
              if (result == MessageBoxResult.Yes) {
                //save the changes
                ColorDefinition definition = pnl.colorDefinition.SelectedDefinition;
                // Saving replaces a stored definition that has the same ID with the edited
                // instance, or appends the edited one when its ID is new. The manager is then
                // written and the model's color lists reloaded. Example: an edit of the definition
                // with ID 7 removes the stored ID 7 entry and adds the edited object in its place.
                if (model.ColorManager.Definitions.Where<ColorDefinition>(d => d.ID == definition.ID).Count() > 0) {
                  ColorDefinition cd = model.ColorManager.Definitions.First<ColorDefinition>(d => d.ID == definition.ID);
                  model.ColorManager.Definitions.Remove(cd);
                  cd = definition;
                  model.ColorManager.Definitions.Add(cd);
                } else {
                  model.ColorManager.Definitions.Add(definition);
                }
                pnl.colorDefinition.IsChanged = false;
                model.ColorManager.Save();
                model.LoadColorDefinitions();
              }
              if (result == MessageBoxResult.No) {
                //no changes, fall thorough
                pnl.colorDefinition.IsChanged = false;
              }
              if (result == MessageBoxResult.Cancel) {
                //cancel, cancel
                e.Cancel = true;
              } else {
                //either save or no, close the item
                dockManager1.DockController.RemovePanel((LayoutPanel)e.Item);
              }
            }
          }
          //ok, depending on what is passed in, we need to do cleanup as well
          if (e.Item.GetType() == typeof(pnlSeek)) {
            // A seek panel keeps its processor in the ucSeek that is the first child of MainGrid.
            // The processor is stopped before Destroy, and this happens on every close of such a
            // panel, not only when something was saved.
            HandProcessor processor = ((ucSeek)((pnlSeek)e.Item).MainGrid.Children[0]).Processor;
            processor.Stop();
            ((pnlSeek)e.Item).Destroy(); //prevents memory leak from events
          }
          // Bolt and color-seek panels can be closed before their processor or coder exists, hence
          // the null checks before stopping them.
          if (e.Item.GetType() == typeof(pnlBolt)) {
            if (((pnlBolt)e.Item).Processor != null) {
              HandProcessor processor = ((pnlBolt)e.Item).Processor;
              processor.Stop();
            }
          }
          if (e.Item.GetType() == typeof(pnlColorSeek)) {
            if (((pnlColorSeek)e.Item).coder != null) {
              ((pnlColorSeek)e.Item).coder.StopProcessing();
            }
          }
          if (e.Item.GetType() == typeof(pnlAliasEditor)) {
            pnlAliasEditor pnl = (pnlAliasEditor)e.Item;
            // The alias editor also marks changes with an asterisk. No has no branch of its own:
            // it falls into the close path, where the caption is cleared before the panel is
            // removed.
            if (pnl.Caption.Contains("*")) {
              //there are changes
              MessageBoxResult result = MessageBox.Show("You have unsaved changes to note output customizations.  Save now?", "Save?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
              if (result == MessageBoxResult.Yes) {
                //save the changes
                pnl.SaveAliases();
              }
              if (result == MessageBoxResult.Cancel) {
                //cancel, cancel
                e.Cancel = true;
              } else {
                //either save or no, close the item
                pnl.Caption = "";
                dockManager1.DockController.RemovePanel((LayoutPanel)e.Item);
              }
            }
          }
          // Analysis panels cancel their running work on every close, and this branch never asks
          // the user anything.
          if (e.Item.GetType() == typeof(pnlDefinitionAnalysis)) {
            pnlDefinitionAnalysis pnl = (pnlDefinitionAnalysis)e.Item;
            pnl.CancelAll();
          }
        } catch (FormatException) {
          //bad numeric entry
          MessageBox.Show("You must enter numeric values in the format 1.23.  1,23 won't work");
          // Any failure cancels the close, so the tab and its unsaved edits stay open. The three
          // catches differ only in the message shown.
          e.Cancel = true;
        } catch (NonFatalException ex) {
          MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
          e.Cancel = true;
        } catch (Exception ex) {
          MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
          e.Cancel = true;
        }
      } finally {
        // Restores the culture captured on entry on every exit path, including the early returns
        // in the processor branches.
        System.Threading.Thread.CurrentThread.CurrentCulture = bak;
      }
    }

    private void lbActiveNoteDefinitions_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
      ModifyActiveDefinitions();
    }

    private void lbActiveColorDefinitions_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
      ModifyColorDefinitions();
    }

    private void mnuModifyActiveDefinition_Click(object sender, RoutedEventArgs e) {
      ModifyActiveDefinitions();
    }

    private void lbInactiveNoteDefinitions_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
      ModifyInactiveDefinitions();
    }

    private void mnuActivateInActiveDefinition_Click(object sender, RoutedEventArgs e) {
      try {
        // The selection is copied to a list first. The loop then no longer reads SelectedItems
        // while SetDefinitionActive runs and may change the collection the selection was taken
        // from.
        List<ReadDescription> inactive = new List<ReadDescription>();
        foreach (ReadDescription rd in lbInactiveNoteDefinitions.SelectedItems) {
          inactive.Add(rd);
        }
        foreach (ReadDescription rd in inactive) {
          model.SetDefinitionActive(rd);
        }
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuActivateInActiveDefinition_Click");
        handler.ShowDialog();
      }
    }

    /// <summary>
    /// If the shell cannot open the documentation address, the same address is shown in an
    /// information box so it can be opened by hand.
    /// </summary>
    private void mnuDocument_Click(object sender, RoutedEventArgs e) {
      try {
        System.Diagnostics.Process.Start("http://wiki.vendor.example/DorbeRex.ashx");
      } catch {
        MessageBox.Show("http://wiki.vendor.example/DorbeRex.ashx", "Visit http://wiki.vendor.example/DorbeRex.ashx for the documentation", MessageBoxButton.OK, MessageBoxImage.Information);
      }
    }

    private void mnuCheckForUpdate_Click(object sender, RoutedEventArgs e) {
      // The menu path passes true so that an up-to-date result is also reported to the user.
      CheckForUpdate(true);
    }

    private void mnuTestDefinition_Click(object sender, RoutedEventArgs e) {
      try {
        // Only the non-composite definitions among the selected rows reach the test environment. A
        // selection of composites alone opens it with an empty list.
        List<ReadDescription> definitions = new List<ReadDescription>();
        foreach (ReadDescription rd in lbActiveNoteDefinitions.View.SelectedRows) {
          definitions.Add(rd);
        }
        pnlTestEnvironment pnl = new pnlTestEnvironment(model, definitions.Where<ReadDescription>(d => !d.IsComposite).ToList<ReadDescription>());
        pnl.Caption = "Test Environment";
        this.documentGroup1.Items.Add(pnl);
        this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuTestDefinition_Click");
        handler.ShowDialog();
      }
    }

    private void mnuInactivateActiveDefinition_Click(object sender, RoutedEventArgs e) {
      try {
        // The selected rows are copied before the loop for the same reason as in the activate
        // handler: SetDefinitionInactive runs between reads of the selection.
        List<ReadDescription> inactive = new List<ReadDescription>();
        foreach (ReadDescription rd in lbActiveNoteDefinitions.View.SelectedRows) {
          inactive.Add(rd);
        }
        foreach (ReadDescription rd in inactive) {
          model.SetDefinitionInactive(rd);
        }
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuInactivateActiveDefinition_Click");
        handler.ShowDialog();
      }
    }

    private void mnuCaddyReport_Click(object sender, RoutedEventArgs e) {
      try {
        // model.CaddyReport holds the single report window. A later click brings the existing
        // window forward by setting Topmost to true and then back to false, so it is not left
        // always on top.
        if (model.CaddyReport == null) {
          CaddyReport report = new CaddyReport(model);
          report.Show();
          model.CaddyReport = report;
        } else {
          ((Window)model.CaddyReport).Topmost = true;
          ((Window)model.CaddyReport).Topmost = false;
        }
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuTestEnvironment_Click");
        handler.ShowDialog();
      }
    }

    private void mnuAboutDorbeRex_Click(object sender, RoutedEventArgs e) {
      // Raises aboutScreenRequested when a host has subscribed; otherwise AboutDorbeRex is shown
      // modally.
      if (aboutScreenRequested != null) {
        aboutScreenRequested(this, new EventArgs());
      } else {
        AboutDorbeRex about = new AboutDorbeRex();
        about.ShowDialog();
      }
    }

    private void mnuCustomizeNoteOutput_Click(object sender, RoutedEventArgs e) {
      // A new alias editor tab is added on every click; no existing tab is reused, unlike the
      // Filters and Settings handlers.
      pnlAliasEditor pnl = new pnlAliasEditor(model);
      this.documentGroup1.Items.Add(pnl);
      this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
    }

    private void mnuDefinitionDigest_Click(object sender, RoutedEventArgs e) {
      pnlDefinitionDigest pnl = new pnlDefinitionDigest();
      this.documentGroup1.Items.Add(pnl);
      this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
    }

    private void mnuDiagnostics_Click(object sender, RoutedEventArgs e) {
      MessageBox.Show("Do not use this unless requested by support!", "Achtung!", MessageBoxButton.OK, MessageBoxImage.Warning);
      pnlDiagnostics pnl = new pnlDiagnostics();
      this.documentGroup1.Items.Add(pnl);
      this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
    }

    private void mnuDeleteColorActiveDefinition_Click(object sender, RoutedEventArgs e) {
      if (MessageBox.Show("Are you sure you want to delete this color definition(s)?  This cannot be undone!", "Delete?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
        try {
          // Each selected definition is matched by ID against ColorManager.Definitions, and the
          // stored instance is removed rather than the list item, as the trailing comment
          // requires. The manager is saved and the color lists reloaded once, after the loop.
          foreach (ColorDefinition definition in lbInactiveColorDefinitions.SelectedItems) {
            if (model.ColorManager.Definitions.Where<ColorDefinition>(d => d.ID == definition.ID).Count() == 0) {
              return;
            }
            model.ColorManager.Definitions.Remove(model.ColorManager.Definitions.First<ColorDefinition>(d => d.ID == definition.ID)); //must get a persisted definition
          }
          model.ColorManager.Save();
          model.LoadColorDefinitions();
        } catch (NonFatalException ex) {
          MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
        } catch (Exception ex) {
          ErrorHandler handler = new ErrorHandler(false, ex, "mnuDeleteColorActiveDefinition_Click");
          handler.ShowDialog();
        }
      }
    }

    private void mnuDeleteDefinition_Click(object sender, RoutedEventArgs e) {
      try {
        if (MessageBox.Show("Are you sure you want to delete this definition(s)?", "Confirm delete", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
          // One confirmation covers the whole selection. The selected items are copied before
          // DeleteNoteDefinition runs for each one. Any exception shows its message and ends the
          // remaining deletions, because the try surrounds the loop.
          List<ReadDescription> definitions = new List<ReadDescription>();
          foreach (ReadDescription rd in lbInactiveNoteDefinitions.SelectedItems) {
            definitions.Add(rd);
          }
          foreach (ReadDescription rd in definitions) {
            model.DeleteNoteDefinition(rd);
          }
        }
      } catch (Exception ex) {
        MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      }
    }

    private void mnuExit_Click(object sender, RoutedEventArgs e) {
      Application.Current.Shutdown();
    }

    private void mnuExport_Click(object sender, RoutedEventArgs e) {
      try {
        // Manual notes are only offered outside embedded mode; in embedded mode the export always
        // leaves them out. The export is a single Export task for Sites.Stars with no definition,
        // run at once through GlobalVariables.ProcessTasksNow.
        bool manual = false;
        if (!model.IsEmbedded) {
          manual = MessageBox.Show("Would you like to show manually taken notes in addition to the DorbeRex notes?", "Manual?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
        ProcessTask task = new ProcessTask(null, ProcessTaskTypes.Export, manual, Sites.Stars);
        GlobalVariables.ProcessTasksNow(model, new List<ProcessTask>() { task });
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuExport_Click");
        handler.ShowDialog();
      }
    }

    private void mnuVideos_Click(object sender, RoutedEventArgs e) {
      try {
        // Same fallback as the documentation item: when the shell fails, the address is shown in a
        // message box.
        System.Diagnostics.Process.Start("http://www.youtube.com/user/VendorChannel");
      } catch {
        MessageBox.Show("http://www.youtube.com/user/VendorChannel", "Visit http://www.youtube.com/user/VendorChannel to watch the training videos", MessageBoxButton.OK, MessageBoxImage.Information);
      }
    }

    private void mnuFilters_Click(object sender, RoutedEventArgs e) {
      try {
        // An open tab whose caption starts with "Filters" is reused. The scan starts at index 1,
        // so the first tab is never matched here. A new pnlFilters is added and selected only when
        // no later tab matches.
        if (this.documentGroup1.Items.Where<BaseLayoutItem>(d => d.Caption.StartsWith("Filters")).Count() > 0) {
          for (int i = 1; i < this.documentGroup1.Items.Count; i++) {
            if (this.documentGroup1.Items[i].Caption.StartsWith("Filters")) {
              this.documentGroup1.SelectedTabIndex = i;
              this.Cursor = Cursors.Arrow;
              return;
            }
          }
        }
        pnlFilters pnl = new pnlFilters();
        pnl.Caption = "Filters";
        this.documentGroup1.Items.Add(pnl);
        this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuFilters_Click");
        handler.ShowDialog();
      }
    }

    private void mnuForum_Click(object sender, RoutedEventArgs e) {
      try {
        // Same fallback as the other web menu items: when the shell fails, the address is shown in
        // a message box.
        System.Diagnostics.Process.Start("http://forums.vendor.example");
      } catch {
        MessageBox.Show("http://forums.vendor.example", "Visit http://forums.vendor.example for support", MessageBoxButton.OK, MessageBoxImage.Information);
      }
    }

    private void mnuIActivateColorActiveDefinition_Click(object sender, RoutedEventArgs e) {
      try {
        // Activation only clears IsInactive on the selected items. The manager is then saved,
        // GlobalVariables is told that color coding changed, and the model reloads its color
        // lists.
        foreach (ColorDefinition definition in lbInactiveColorDefinitions.SelectedItems) {
          definition.IsInactive = false;
        }
        model.ColorManager.Save();
        GlobalVariables.ColorCodingChanged();
        model.LoadColorDefinitions();
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuIActivateColorActiveDefinition_Click");
        handler.ShowDialog();
      }
    }

    private void mnuImportColorDefinitions_Click(object sender, RoutedEventArgs e) {
      try {
        Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
        ofd.Multiselect = false;
        ofd.Filter = "Xml Documents|*.xml";
        if (ofd.ShowDialog() == true) {
          try {
            // The first Load only checks that the file parses, and its result is discarded. The
            // file is loaded a second time below for the actual import.
            ColorManager rdNew = ColorManager.Load(ofd.FileName); //if not a note def, will get caught
          } catch (Exception) {
            MessageBox.Show("This is not a valid color code definition file", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            return;
          }
          ColorManager manager = ColorManager.Load(ofd.FileName);
          bool hasInactive = false;
          foreach (ColorDefinition def in manager.Definitions) {
            // Duplicates are found with ColorDefinition.Equals. Yes removes the stored one so the
            // imported copy replaces it; No skips the imported definition entirely.
            if (model.ColorManager.Definitions.Where<ColorDefinition>(d => d.Equals(def)).Count() > 0) {
              MessageBoxResult result = MessageBox.Show("Color definition: " + def + " already exists.  Overwrite?", "Overwrite?", MessageBoxButton.YesNo);
              if (result == MessageBoxResult.No) {
                continue;
              }
              if (result == MessageBoxResult.Yes) {
                ColorDefinition cd = model.ColorManager.Definitions.First<ColorDefinition>(d => d.Equals(def));
                model.ColorManager.Definitions.Remove(cd);
              }
            }
            // A badge path that no longer exists is redirected to a file of the same name in the
            // local badge folder, but only when that file is present. Example: a missing
            // C:\Old\red.png becomes AppDataPath\DorbeRexBadges\red.png if that file exists;
            // otherwise the stored path is kept unchanged.
            if (!string.IsNullOrEmpty(def.BadgeFile) && !File.Exists(def.BadgeFile)) {
              string badgePath = model.AppDataPath + "\\DorbeRexBadges\\";
              FileInfo fi = new FileInfo(def.BadgeFile);
              if (File.Exists(badgePath + fi.Name)) {
                def.BadgeFile = badgePath + fi.Name;
              }
            }
            model.ColorManager.Definitions.Add(def); //overwize, add it
            // hasInactive only decides whether a warning is shown after saving. Inactive
            // definitions are imported with their state unchanged.
            if (def.IsInactive) {
              hasInactive = true;
            }
          }

          // One save and one reload after the loop cover every imported definition. A failure
          // anywhere in the method only shows the exception message.
          model.ColorManager.Save();
          model.LoadColorDefinitions();
          if (hasInactive) {
            MessageBox.Show("Some of the imported color definitions were inactive!", "Achtung!", MessageBoxButton.OK);
          }
          MessageBox.Show("Your color definitions have been imported!");
        }
      } catch (Exception ex) {
        MessageBox.Show(ex.Message);
      }
    }

    private void mnuImportDefinitions_Click(object sender, RoutedEventArgs e) {
      // Progress marker updated as the import advances. It only appears in the message for a file
      // that fails to load or validate; the outer catches do not report it.
      string lastPass = "0";
      try {
        bool yesToAll = false;
        lastPass = "1";
        Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
        // Several files can be picked at once, and yesToAll carries an overwrite answer across the
        // remaining files of the batch.
        ofd.Multiselect = true;
        lastPass = "2";
        ofd.Filter = "DorbeRex definitions (*.xml, *.n2d)|*.xml;*.n2d";
        if (ofd.ShowDialog() == true) {
          lastPass = "3";
          foreach (string file in ofd.FileNames) {
            lastPass = "4";
            ReadDescription rdNew = null;
            try {
              rdNew = ReadDescription.LoadFromFile(file); //if not a note def, will get caught
              lastPass = "5";
              // A binary definition carries license keys and is skipped unless those keys contain
              // the model's key, lowercased and trimmed. Text definitions are not checked here,
              // unlike in ImportCoachDefinition.
              if (rdNew.IsBinary && !rdNew.LicenseKeys.Contains(model.HM2LicenseKey.ToLower().Trim())) {
                MessageBox.Show("Definition: " + file + " is not licensed to you");
                continue;
              }
            } catch (Exception ex) {
              MessageBox.Show(file + " is not a valid note definition: " + ex.Message + ".  Last: " + lastPass);
              continue;
            }
            // The target name drops the source extension, so "Steal.n2d" and "Steal.xml" both map
            // to "Steal". An existing file of either format counts as a clash.
            FileInfo fi = new FileInfo(file);
            lastPass = "6";
            bool exists = false;
            exists = File.Exists(model.DefinitionPath + "\\" + fi.Name.Replace(fi.Extension, "") + ".xml") || File.Exists(model.DefinitionPath + "\\" + fi.Name.Replace(fi.Extension, "") + ".n2d");
            if (exists) {
              lastPass = "7";
              if (!yesToAll) {
                lastPass = "8";
                OverwriteFile overwrite = new OverwriteFile(fi.Name);
                lastPass = "9";
                overwrite.ShowDialog();
                lastPass = "10";
                // An empty or No result skips this file. YesToAll stops the prompt for the rest of
                // the batch; a plain Yes only covers this file.
                if (overwrite.Result.In(new string[] { "", "No" })) {
                  continue;
                }
                lastPass = "11";
                if (overwrite.Result == "YesToAll") {
                  yesToAll = true;
                }
                lastPass = "12";
              }
            }
            lastPass = "13";
            lastPass = "14";
            // Every imported definition starts inactive and gets a ReCalcInstances task in the
            // pending list. Its statistics are cleared, with the instance and opportunity totals
            // set to -1 and the other totals to 0.
            rdNew.State = ReadDescriptionStates.Inactive;
            lastPass = "15";
            lastPass = "16";
            GlobalVariables.PendingTaskManager.PendingTasks.Add(new ProcessTask(rdNew, ProcessTaskTypes.ReCalcInstances, true, Sites.Stars));
            lastPass = "17";
            GlobalVariables.PendingTaskManager.ForceTasksModified();
            lastPass = "18";
            rdNew.TotalInstances = -1;
            rdNew.TotalOpportunities = -1;
            rdNew.TotalNetBigBlinds = 0;
            rdNew.TotalStrength = 0;
            rdNew.StrengthInstances = 0;
            rdNew.TotalRuntime = 0;
            lastPass = "19";
            if (exists) {
              // Replacement removes the old definition from all three model collections, then
              // deletes both possible files before the new one is written.
              if (model.AllNoteDefinitions.Where<ReadDescription>(n => n.Name == fi.Name.Replace(fi.Extension, "")).Count() > 0) {
                ReadDescription replace = model.AllNoteDefinitions.First<ReadDescription>(n => n.Name == rdNew.Name);
                model.AllNoteDefinitions.Remove(replace);
                model.ActiveNoteDefinitions.Remove(replace);
                model.InactiveNoteDefinitions.Remove(replace);
                //must delete the file, because it might not overwrite if not the same type
                if (File.Exists(model.DefinitionPath + "\\" + fi.Name.Replace(fi.Extension, "") + ".xml")) {
                  File.Delete(model.DefinitionPath + "\\" + fi.Name.Replace(fi.Extension, "") + ".xml");
                }
                if (File.Exists(model.DefinitionPath + "\\" + fi.Name.Replace(fi.Extension, "") + ".n2d")) {
                  File.Delete(model.DefinitionPath + "\\" + fi.Name.Replace(fi.Extension, "") + ".n2d");
                }
              }
            }
            // Writing is skipped when DefinitionPath, lowercased, is empty or exactly c:\ or d:\.
            // SaveToFile receives the name without an extension.
            if (!model.DefinitionPath.ToLower().In<string>(new string[] { "", "c:\\", "d:\\" })) {
              rdNew.SaveToFile(model.DefinitionPath + "\\" + fi.Name.Replace(fi.Extension, ""));
            }
            lastPass = "20";
          }
        }
        lastPass = "22";
        // The model reloads its note definitions from disk once after the loop. This also happens
        // when the file dialog was cancelled, since the reload sits outside that if.
        model.LoadNoteDefinitions();
        lastPass = "23";
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuImportDefinitions_Click");
        handler.ShowDialog();
      }
    }

    private void mnuModifyActiveColorDefinition_Click(object sender, RoutedEventArgs e) {
      ModifyColorDefinitions();
    }

    private void mnuModifyInactiveDefinition_Click(object sender, RoutedEventArgs e) {
      ModifyInactiveDefinitions();
    }

    private void mnuNewColorDefinition_Click(object sender, RoutedEventArgs e) {
      try {
        pnlColorDefinition pnl = new pnlColorDefinition();
        // The new color definition exists only in the panel until Save, or the closing prompt,
        // adds it to ColorManager by ID.
        pnl.colorDefinition.SelectedDefinition = new ColorDefinition() { Description = "New Color Definition" };
        this.documentGroup1.Items.Add(pnl);
        this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuNewColorDefinition_Click");
        handler.ShowDialog();
      }
    }

    private void mnuImportHem_Click(object sender, RoutedEventArgs e) {
      try {
        // The confirmation states that the notes will be replaced. frmImportHemNotes does the
        // work, and any exception it raises is swallowed by the empty catch.
        if (MessageBox.Show("WARNING: All the notes in your database will be deleted and whatever is in your backup file will be all the notes you have after performing this process.  Continue?", "continue", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
          frmImportHemNotes frm = new frmImportHemNotes(model);
          frm.ShowDialog();
        }
      } catch {
      }
    }

    private void mnuInactivateColorActiveDefinition_Click(object sender, RoutedEventArgs e) {
      try {
        // Mirrors the activate handler for the active grid: IsInactive is set on the selected
        // rows, then the manager is saved, the color-coding change is announced and the lists are
        // reloaded.
        foreach (ColorDefinition definition in lbActiveColorDefinitions.View.SelectedRows) {
          definition.IsInactive = true;
        }
        model.ColorManager.Save();
        GlobalVariables.ColorCodingChanged();
        model.LoadColorDefinitions();
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuInactivateColorActiveDefinition_Click");
        handler.ShowDialog();
      }
    }

    private void mnuManualColorCoding_Click(object sender, RoutedEventArgs e) {
      try {
        // Manual color coding needs at least one of the two client note locations. With both
        // empty, the user is sent to settings instead: an open Settings tab is reused, or a new
        // one is created, and in both cases the settings tab control is switched to index 2.
        if (string.IsNullOrEmpty(model.Settings.StarsNotes) &&
            string.IsNullOrEmpty(model.Settings.FtpNotes)) {
          MessageBox.Show("You must configure your client note file locations before you can do manual color coding.  Click ok to be taken to settings");
          if (this.documentGroup1.Items.Where<BaseLayoutItem>(d => d.Caption.StartsWith("Settings")).Count() > 0) {
            for (int i = 1; i < this.documentGroup1.Items.Count; i++) {
              if (this.documentGroup1.Items[i].Caption.StartsWith("Settings")) {
                this.documentGroup1.SelectedTabIndex = i;
                ((pnlSettings)this.documentGroup1.Items[i]).tcSettings.SelectedIndex = 2;
                return;
              }
            }
          }
          pnlSettings pnl = new pnlSettings(model);
          pnl.tcSettings.SelectedIndex = 2;
          pnl.Caption = "Settings";
          this.documentGroup1.Items.Add(pnl);
          this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
        } else {
          pnlManualColorCoding pnl = new pnlManualColorCoding(model);
          pnl.Caption = "Manual Color Coding";
          this.documentGroup1.Items.Add(pnl);
          this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
        }
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuManualColorCoding_Click");
        handler.ShowDialog();
      }
    }

    private void mnuNewNoteDefinition_Click(object sender, RoutedEventArgs e) {
      try {
        pnlNoteEditor pnl = new pnlNoteEditor(model);
        // The editor starts from a fresh definition named New_Note_Definition. Nothing reaches the
        // model until the tab is saved with Save or through the closing prompt.
        pnl.ReadDescription = new ReadDescription() { Name = "New_Note_Definition" };
        this.documentGroup1.Items.Add(pnl);
        this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuNewNoteDefinition_Click");
        handler.ShowDialog();
      }
    }

    private void mnuNewCompositeDefinition_Click(object sender, RoutedEventArgs e) {
      try {
        pnlCompositeDefinition pnl = new pnlCompositeDefinition();
        // The composite editor likewise starts from an unsaved definition named
        // New_Composite_Definition.
        pnl.Definition = new ReadDescription() { Name = "New_Composite_Definition" };
        this.documentGroup1.Items.Add(pnl);
        this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuNewNoteDefinition_Click");
        handler.ShowDialog();
      }
    }

    private void mnuSynchronizeTilt_Click(object sender, RoutedEventArgs e) {
      try {
        // The options dialog chooses the copy directions, and each checkbox becomes one flag on a
        // Backup task for Sites.FullTilt. IsChecked is nullable, so comparing it with true maps
        // both unchecked and indeterminate to false. The three handlers below repeat this for
        // other sites.
        frmOptions frm = new ColorCoding.frmOptions(Sites.FullTilt);
        if (frm.ShowDialog() == true) {
          ProcessTask task = new ProcessTask(null, ProcessTaskTypes.Backup, true, Sites.FullTilt);
          task.IsCaddyToClient = frm.cbCaddyToClient.IsChecked == true;
          task.IsClientToManul = frm.cbClientToManual.IsChecked == true;
          task.IsManualToClient = frm.cbManualToClient.IsChecked == true;
          GlobalVariables.ProcessTasksNow(model, new List<ProcessTask>() { task });
        }
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuSynchronizeTilt_Click");
        handler.ShowDialog();
      }
    }

    private void mnuSynchronizeStars_Click(object sender, RoutedEventArgs e) {
      try {
        // Same flow as the FullTilt handler, with the Backup task built for Sites.Stars.
        frmOptions frm = new ColorCoding.frmOptions(Sites.Stars);
        if (frm.ShowDialog() == true) {
          ProcessTask task = new ProcessTask(null, ProcessTaskTypes.Backup, true, Sites.Stars);
          task.IsCaddyToClient = frm.cbCaddyToClient.IsChecked == true;
          task.IsClientToManul = frm.cbClientToManual.IsChecked == true;
          task.IsManualToClient = frm.cbManualToClient.IsChecked == true;
          GlobalVariables.ProcessTasksNow(model, new List<ProcessTask>() { task });
        }
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuSynchronizeStars_Click");
        handler.ShowDialog();
      }
    }

    private void mnuSynchronizeOnGame_Click(object sender, RoutedEventArgs e) {
      try {
        // Same flow, with the Backup task built for Sites.Ongame.
        frmOptions frm = new ColorCoding.frmOptions(Sites.Ongame);
        if (frm.ShowDialog() == true) {
          ProcessTask task = new ProcessTask(null, ProcessTaskTypes.Backup, true, Sites.Ongame);
          task.IsCaddyToClient = frm.cbCaddyToClient.IsChecked == true;
          task.IsClientToManul = frm.cbClientToManual.IsChecked == true;
          task.IsManualToClient = frm.cbManualToClient.IsChecked == true;
          GlobalVariables.ProcessTasksNow(model, new List<ProcessTask>() { task });
        }
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuSynchronizeStars_Click");
        handler.ShowDialog();
      }
    }

    private void mnuSynchronizeParty_Click(object sender, RoutedEventArgs e) {
      try {
        // Same flow, with the Backup task built for Sites.PartyPoker.
        frmOptions frm = new ColorCoding.frmOptions(Sites.PartyPoker);
        if (frm.ShowDialog() == true) {
          ProcessTask task = new ProcessTask(null, ProcessTaskTypes.Backup, true, Sites.PartyPoker);
          task.IsCaddyToClient = frm.cbCaddyToClient.IsChecked == true;
          task.IsClientToManul = frm.cbClientToManual.IsChecked == true;
          task.IsManualToClient = frm.cbManualToClient.IsChecked == true;
          GlobalVariables.ProcessTasksNow(model, new List<ProcessTask>() { task });
        }
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuSynchronizeParty_Click");
        handler.ShowDialog();
      }
    }

    private void mnuTestEnvironment_Click(object sender, RoutedEventArgs e) {
      try {
        // Opens with every active definition except composite ones, regardless of the current grid
        // selection.
        pnlTestEnvironment pnl = new pnlTestEnvironment(model, model.ActiveNoteDefinitions.Where<ReadDescription>(d => !d.IsComposite).ToList<ReadDescription>());
        pnl.Caption = "Test Environment";
        this.documentGroup1.Items.Add(pnl);
        this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuTestEnvironment_Click");
        handler.ShowDialog();
      }
    }

    private void mnuSeek_Click(object sender, RoutedEventArgs e) {
      try {
        // Only the first selected row is used. With no selection the method returns without
        // opening anything.
        if (lbActiveNoteDefinitions.View.SelectedRows.Count == 0) return;
        ReadDescription rd = (ReadDescription)lbActiveNoteDefinitions.View.SelectedRows[0];
        pnlSeek pnl = new pnlSeek(model, rd, rd.IsShowOpportunities);
        this.documentGroup1.Items.Add(pnl);
        this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuSeek_Click");
        handler.ShowDialog();
      }
    }

    private void mnuAnalyze_Click(object sender, RoutedEventArgs e) {
      try {
        // Like seek, analysis uses only the first selected row, and the tab caption carries that
        // definition's name.
        if (lbActiveNoteDefinitions.View.SelectedRows.Count == 0) return;
        ReadDescription rd = (ReadDescription)lbActiveNoteDefinitions.View.SelectedRows[0];
        pnlDefinitionAnalysis pnl = new pnlDefinitionAnalysis(rd);
        pnl.Caption = "Definition Analysis - " + rd.Name;
        documentGroup1.Items.Add(pnl);
        documentGroup1.SelectedTabIndex = documentGroup1.Items.Count - 1;
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuSeek_Click");
        handler.ShowDialog();
      }
    }

    private void mnuNotesFromFiles_Click(object sender, RoutedEventArgs e) {
      if (MessageBox.Show("This will import files from your file system.  You should only use this if you no longer have the files in your HEM or PT3 database.  The players in the imported hands must already exist in your database or no notes will be taken.  Continue?", "Question", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
        System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
        // The task is built before the folder dialog and simply dropped if the dialog is not
        // confirmed. On OK its Directory becomes the chosen folder and it runs at once.
        ProcessTask task = new ProcessTask(null, ProcessTaskTypes.ImportFiles, true, Sites.Stars);
        if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
          task.Directory = folderDialog.SelectedPath;
        } else {
          return;
        }
        GlobalVariables.ProcessTasksNow(model, new List<ProcessTask>() { task });
      }
    }

    private void mnuOpenFolder_Click(object sender, RoutedEventArgs e) {
      try {
        // Starting a process on the folder path opens the definition folder in the shell; any
        // failure is ignored.
        Process.Start(model.DefinitionPath);
      } catch {
      }
    }

    private void mnuTerminal_Click(object sender, RoutedEventArgs e) {
      SQLTerminal frm = new SQLTerminal(model);
      frm.Show();
    }

    private void mnuTestActiveColorDefinition_Click(object sender, RoutedEventArgs e) {
      // A selection is required. The selected rows are copied into a list that the test panel
      // receives together with the model.
      if (lbActiveColorDefinitions.View.SelectedRows.Count == 0) {
        MessageBox.Show("No color definitions are selected");
        return;
      }
      List<ColorDefinition> definitions = new List<ColorDefinition>();
      foreach (ColorDefinition definition in lbActiveColorDefinitions.View.SelectedRows) {
        definitions.Add(definition);
      }
      pnlTestColorDefinitions pnl = new ColorCoding.pnlTestColorDefinitions(definitions, model);
      this.documentGroup1.Items.Add(pnl);
      this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
    }

    private void mnuPlayerNoteHistory_Click(object sender, RoutedEventArgs e) {
      try {
        // The Wait cursor is reset on both exits: when an existing Player Note History tab is
        // reused, and after a new one is added.
        this.Cursor = Cursors.Wait;
        if (this.documentGroup1.Items.Where<BaseLayoutItem>(d => d.Caption.StartsWith("Player Note History")).Count() > 0) {
          for (int i = 1; i < this.documentGroup1.Items.Count; i++) {
            if (this.documentGroup1.Items[i].Caption.StartsWith("Player Note History")) {
              this.documentGroup1.SelectedTabIndex = i;
              this.Cursor = Cursors.Arrow;
              return;
            }
          }
        }
        pnlPlayerNoteHistory pnl = new pnlPlayerNoteHistory();
        pnl.Caption = "Player Note History";
        this.documentGroup1.Items.Add(pnl);
        this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
        this.Cursor = Cursors.Arrow;
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuPlayerNoteHistory_Click");
        handler.ShowDialog();
      }
    }

    private void mnuSettings_Click(object sender, RoutedEventArgs e) {
      try {
        // Same open-or-reuse pattern as the Filters and Player Note History items, matching
        // captions that start with "Settings".
        this.Cursor = Cursors.Wait;
        if (this.documentGroup1.Items.Where<BaseLayoutItem>(d => d.Caption.StartsWith("Settings")).Count() > 0) {
          for (int i = 1; i < this.documentGroup1.Items.Count; i++) {
            if (this.documentGroup1.Items[i].Caption.StartsWith("Settings")) {
              this.documentGroup1.SelectedTabIndex = i;
              this.Cursor = Cursors.Arrow;
              return;
            }
          }
        }
        pnlSettings pnl = new pnlSettings(model);
        pnl.Caption = "Settings";
        this.documentGroup1.Items.Add(pnl);
        this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
        this.Cursor = Cursors.Arrow;
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuSettings_Click");
        handler.ShowDialog();
      }
    }

    private void mnuRunSetupWizard_Click(object sender, RoutedEventArgs e) {
      frmWizard frm = new frmWizard(model);
      frm.ShowDialog();
      // Note definitions are reloaded after the wizard closes, whatever its result.
      model.LoadNoteDefinitions();
    }

    private void mnuRemoveRedBackground_Click(object sender, RoutedEventArgs e) {
      if (MessageBox.Show("This will remove all the red backgrounds from your HEM notes.  IF YOU PUT THE RED BACKGROUNDS THERE FOR YOURSELF THEY WILL ALSO BE REMOVED.  THIS CANNOT BE UNDONE SO PLEASE BE CAREFUL.  Continue?", "Warning!!!!", MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
        this.Cursor = Cursors.Wait;
        // The removal runs on a pool thread. RemoveRedBackground restores the cursor through the
        // dispatcher when it finishes or fails. The false state argument is not read by that
        // method.
        ThreadPool.QueueUserWorkItem(RemoveRedBackground, false);
      }
    }

    private void mnuReset_Click(object sender, RoutedEventArgs e) {
      try {
        MessageBoxResult result = MessageBox.Show("Warning.  This will delete all notes generated by dorberex.  Are you sure you want to do this?", "WARNING!", MessageBoxButton.YesNo, MessageBoxImage.Warning);
        if (result == MessageBoxResult.No) {
          return;
        }
        this.Cursor = Cursors.Wait;
        // model.ResetNotes runs on the thread pool. The Wait cursor stays until model_notesReset
        // sets it back to Arrow on the UI thread.
        ThreadPool.QueueUserWorkItem(model.ResetNotes, false);
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuReset_Click");
        handler.ShowDialog();
      }
    }

    private void mnuRestore_Click(object sender, RoutedEventArgs e) {
      try {
        // Restoring from a safe point is confirmed first; frmRestoreFromSafePoint does the work,
        // and exceptions are swallowed.
        if (MessageBox.Show("WARNING: All the notes in your database will be deleted and whatever is in your safe point will be all the notes you have after performing this process.  Continue?", "continue", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
          frmRestoreFromSafePoint frm = new frmRestoreFromSafePoint();
          frm.ShowDialog();
        }
      } catch {
      }
    }

    private void mnuSeekActiveColorDefinition_Click(object sender, RoutedEventArgs e) {
      if (lbActiveColorDefinitions.View.SelectedRows.Count == 0) {
        MessageBox.Show("No color definitions are selected");
        return;
      }
      List<ColorDefinition> definitions = new List<ColorDefinition>();
      foreach (ColorDefinition definition in lbActiveColorDefinitions.View.SelectedRows) {
        definitions.Add(definition);
      }
      // Both color seek menu items build the same pnlColorSeek from the selected active rows.
      pnlColorSeek pnl = new pnlColorSeek(model, definitions);
      this.documentGroup1.Items.Add(pnl);
      this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
    }

    private void mnuSeekFTPActiveColorDefinition_Click(object sender, RoutedEventArgs e) {
      if (lbActiveColorDefinitions.View.SelectedRows.Count == 0) {
        MessageBox.Show("No color definitions are selected");
        return;
      }
      List<ColorDefinition> definitions = new List<ColorDefinition>();
      foreach (ColorDefinition definition in lbActiveColorDefinitions.View.SelectedRows) {
        definitions.Add(definition);
      }
      pnlColorSeek pnl = new pnlColorSeek(model, definitions);
      this.documentGroup1.Items.Add(pnl);
      this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
    }

    void model_terminating(object sender, EventArgs e) {
      // Layouts are also saved when the model signals termination, in addition to the one-minute
      // timer.
      SaveLayout();
    }

    void SaveLayout() {
      // Writes three layout files into OutputPath, which LoadLayout reads back at startup. All
      // three writes share one try, so a failure skips the files after it and is otherwise
      // ignored.
      try {
        lbActiveNoteDefinitions.SaveLayoutToXml(model.OutputPath + "\\noteDefinitionsLayout.xml");
        lbActiveColorDefinitions.SaveLayoutToXml(model.OutputPath + "\\colorDefinitionsLayout.xml");
        dockManager1.SaveLayoutToXml(model.OutputPath + "\\caddylayout.xml");
      } catch {
      }
    }

    private void mnuExportDefinition_Click(object sender, RoutedEventArgs e) {
      try {
        List<ReadDescription> definitions = new List<ReadDescription>();
        foreach (ReadDescription rd in lbActiveNoteDefinitions.View.SelectedRows) {
          definitions.Add(rd);
        }
        System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
        // The folder dialog starts at the last export folder. The chosen folder is stored in
        // settings and saved before any file is copied.
        if (!string.IsNullOrEmpty(model.Settings.LastExportPath)) {
          fbd.SelectedPath = model.Settings.LastExportPath;
        }
        System.Windows.Forms.DialogResult result = fbd.ShowDialog();
        if (result == System.Windows.Forms.DialogResult.OK) {
          int count = 0;
          model.Settings.LastExportPath = fbd.SelectedPath;
          model.Settings.Save();
          bool yesToAll = false;
          foreach (ReadDescription rd in definitions) {
            // The file name is rebuilt from the definition. A binary definition named Steal is
            // copied from DefinitionPath\Steal.n2d, any other from DefinitionPath\Steal.xml.
            string name = rd.Name;
            if (rd.IsBinary) {
              name += ".n2d";
            } else {
              name += ".xml";
            }
            string location = model.DefinitionPath + "\\" + name;
            // An existing target asks once per file until YesToAll is chosen; after that, existing
            // targets are deleted without asking. File.Copy without an overwrite flag throws when
            // the target exists, which is why every path deletes first.
            if (!yesToAll && File.Exists(fbd.SelectedPath + "\\" + name)) {
              OverwriteFile file = new OverwriteFile(fbd.SelectedPath + "\\" + name);
              file.ShowDialog();
              if (file.Result.In(new string[] { "", "No" })) {
                continue;
              }
              if (file.Result == "YesToAll") {
                yesToAll = true;
              }
              File.Delete(fbd.SelectedPath + "\\" + name);
            }
            if (yesToAll && File.Exists(fbd.SelectedPath + "\\" + name)) {
              File.Delete(fbd.SelectedPath + "\\" + name);
            }
            File.Copy(location, fbd.SelectedPath + "\\" + name);
            count++;
          }
          // Done is only shown when at least one file was copied, so skipping every file ends
          // silently.
          if (count > 0) {
            MessageBox.Show("Done!");
          }
        }
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "mnuTestDefinition_Click");
        handler.ShowDialog();
      }
    }

    void PendingTaskManager_pendingTasksUpdated(object sender, EventArgs e) {
      // Mirrors the pending task count onto the start page each time the manager reports an
      // update.
      startPage.SetTaskAmount(GlobalVariables.PendingTaskManager.PendingTasks.Count);
    }

    /// <summary>
    /// Opens the selected active definitions in editor tabs
    /// </summary>
    void ModifyActiveDefinitions() {
      int x = 1;
      try {
        // A negative FocusedRowHandle means no data row has focus, so nothing is opened.
        if (lbActiveNoteDefinitions.View.FocusedRowHandle < 0) {
          return;
        }
        // The selection is captured with ToArray. A definition already open is switched to only
        // when it is the sole selection; in a multi-selection it is skipped. Tabs match with the
        // asterisk removed, so "Steal*" matches "Steal". Other definitions open in a composite or
        // note editor according to IsComposite.
        foreach (ReadDescription rd in lbActiveNoteDefinitions.View.SelectedRows.ToArray()) {
          if (this.documentGroup1.Items.Where<BaseLayoutItem>(d => d.Caption.Replace("*", "") == rd.Name).Count() > 0) {
            if (lbActiveNoteDefinitions.View.SelectedRows.Count == 1) {
              for (x = 1; x < this.documentGroup1.Items.Count; x++) {
                if (this.documentGroup1.Items[x].Caption.Replace("*", "") == rd.Name) {
                  this.documentGroup1.SelectedTabIndex = x;
                  return;
                }
              }
            }
          } else {
            if (rd.IsComposite) {
              pnlCompositeDefinition pnl = new pnlCompositeDefinition();
              pnl.Definition = rd;
              this.documentGroup1.Items.Add(pnl);
            } else {
              pnlNoteEditor pnl = new pnlNoteEditor(model);
              pnl.ReadDescription = rd;
              this.documentGroup1.Items.Add(pnl);
            }
          }
        }
        // After the loop the last tab is selected. When every selected definition was already
        // open, this is just the last existing tab.
        this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "modifying note definition");
        handler.ShowDialog();
      }
    }

    /// <summary>
    /// Opens the selected inactive definitions in editor tabs
    /// </summary>
    void ModifyInactiveDefinitions() {
      int x = 1;
      try {
        if (lbInactiveNoteDefinitions.SelectedItems.Count == 0) {
          return;
        }
        // Same rules as ModifyActiveDefinitions, but the selection comes from the plain list's
        // SelectedItems and is not captured into an array first.
        foreach (ReadDescription rd in lbInactiveNoteDefinitions.SelectedItems) {
          if (this.documentGroup1.Items.Where<BaseLayoutItem>(d => d.Caption.Replace("*", "") == rd.Name).Count() > 0) {
            if (lbInactiveNoteDefinitions.SelectedItems.Count == 1) {
              for (x = 1; x < this.documentGroup1.Items.Count; x++) {
                if (this.documentGroup1.Items[x].Caption.Replace("*", "") == rd.Name) {
                  this.documentGroup1.SelectedTabIndex = x;
                  return;
                }
              }
            }
          } else {
            if (rd.IsComposite) {
              pnlCompositeDefinition pnl = new pnlCompositeDefinition();
              pnl.Definition = rd;
              this.documentGroup1.Items.Add(pnl);
            } else {
              pnlNoteEditor pnl = new pnlNoteEditor(model);
              pnl.ReadDescription = rd;
              this.documentGroup1.Items.Add(pnl);
            }
          }
        }
        this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "modifying note definition");
        handler.ShowDialog();
      }
    }

    /// <summary>
    /// Shows the mdif to modify a color definition
    /// </summary>
    void ModifyColorDefinitions() {
      int x = 1;
      try {
        if (lbActiveColorDefinitions.View.SelectedRows.Count == 0) {
          return;
        }
        foreach (ColorDefinition def in lbActiveColorDefinitions.View.SelectedRows) {
          // Color tabs are identified by Description + " - " + SubDescription. A definition
          // described "Fish" with sub-description "Loose" matches the caption "Fish - Loose" and
          // also "Fish - Loose*".
          if (this.documentGroup1.Items.Where<BaseLayoutItem>(d => d.Caption.Replace("*", "") == def.Description + " - " + def.SubDescription).Count() > 0) {
            if (lbActiveColorDefinitions.View.SelectedRows.Count == 1) {
              for (x = 1; x < this.documentGroup1.Items.Count; x++) {
                if (this.documentGroup1.Items[x].Caption.Replace("*", "") == def.Description + " - " + def.SubDescription) {
                  this.documentGroup1.SelectedTabIndex = x;
                  return;
                }
              }
            }
          } else {
            pnlColorDefinition pnl = new pnlColorDefinition();
            pnl.colorDefinition.SelectedDefinition = def;
            this.documentGroup1.Items.Add(pnl);
          }
        }
        this.documentGroup1.SelectedTabIndex = this.documentGroup1.Items.Count - 1;
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "modifying color definition");
        handler.ShowDialog();
      }
    }

    void RemoveRedBackground(object param) {
      try {
        // Runs on a pool thread. Only databases whose IsHem is true are cast to HemPostgre and
        // cleared. The UI work after success or failure is queued back to the dispatcher, since
        // this thread may not touch the control.
        foreach (AbstractPostgre db in model.Databases) {
          if (db.IsHem) {
            ((HemPostgre)db).RemoveRedBackground();
          }
        }
        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate {
          this.Cursor = Cursors.Arrow;
          MessageBox.Show("The red background that DorbeRex has added have been removed.", "Background removed");
        }));
      } catch (Exception ex) {
        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate {
          this.Cursor = Cursors.Arrow;
          ErrorHandler handler = new ErrorHandler(false, ex, "removing red background");
          handler.ShowDialog();
        }));
      }
    }

    void LoadLayout() {
      // Each file is restored only when present, and in its own try. A damaged file leaves that
      // part as it was without blocking the other two.
      try {
        if (File.Exists(model.OutputPath + "\\caddylayout.xml")) {
          try {
            dockManager1.RestoreLayoutFromXml(model.OutputPath + "\\caddylayout.xml");
          } catch {
          }
        }
        if (File.Exists(model.OutputPath + "\\noteDefinitionsLayout.xml")) {
          try {
            lbActiveNoteDefinitions.RestoreLayoutFromXml(model.OutputPath + "\\noteDefinitionsLayout.xml");
          } catch {
          }
        }
        if (File.Exists(model.OutputPath + "\\colorDefinitionsLayout.xml")) {
          try {
            lbActiveColorDefinitions.RestoreLayoutFromXml(model.OutputPath + "\\colorDefinitionsLayout.xml");
          } catch {
          }
        }
      } catch {
      }
    }

    private void SaveExecuted(object sender, ExecutedRoutedEventArgs e) {
      // i records the last step reached. It is only written to the log and the error dialog when
      // an unexpected exception occurs.
      int i = 0;
      System.Globalization.CultureInfo bak = System.Threading.Thread.CurrentThread.CurrentCulture;
      try {
        // en-US is set for the whole save and restored in finally, so numeric editor values parse
        // with a dot; a FormatException gives the decimal-format message.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
        i = 1;
        // Each branch checks the selected tab's exact type. SaveCanExecute keeps this from running
        // while tab 0 is selected.
        if (this.documentGroup1.SelectedItem.GetType() == typeof(pnlNoteEditor)) {
          ReadDescription rdNew = ((pnlNoteEditor)this.documentGroup1.SelectedItem).ReadDescription;
          i = 2;
          string oldName = ((pnlNoteEditor)this.documentGroup1.SelectedItem).OriginalName;
          i = 3;
          model.SaveDefinition(rdNew, oldName);
          i = 4;
          lbActiveNoteDefinitions.RefreshData();
          i = 5;
          // The prefix check counts every definition with the same Output and Category, the saved
          // one included, so a count above 1 means a clash. Saving A while B shares both values
          // builds "A,B,", and Substring removes the trailing comma to show "A,B".
          int prefixCount = 0;
          string strDefs = "";
          i = 6;
          foreach (ReadDescription rd in model.AllNoteDefinitions) {
            if (rd.Output == rdNew.Output && rd.Category == rdNew.Category) {
              strDefs += rd.Name + ",";
              prefixCount++;
            }
          }
          i = 7;
          if (prefixCount > 1) {
            MessageBox.Show("You have the same prefix and 'Description' for definitions: " + strDefs.Substring(0, strDefs.Length - 1) + ".  This will cause them to be combined into a single note.  THIS WILL CAUSE ALL BUT ONE OF THE DEFINITIONS TO APPEAR TO HAVE NO NOTES!", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
          }
          // OriginalName becomes the trimmed new name, so the next save treats that name as the
          // one being replaced.
          i = 8;
          ((pnlNoteEditor)this.documentGroup1.SelectedItem).IsChanged = false;
          ((pnlNoteEditor)this.documentGroup1.SelectedItem).OriginalName = rdNew.Name.Trim();
          i = 9;
        }
        if (this.documentGroup1.SelectedItem.GetType() == typeof(pnlCompositeDefinition)) {
          i = 10;
          pnlCompositeDefinition pnl = (pnlCompositeDefinition)this.documentGroup1.SelectedItem;
          i = 11;
          ReadDescription rdNew = pnl.Definition;
          string oldName = pnl.OriginalName;
          i = 12;
          pnl.Caption = pnl.Caption.Replace("*", "");
          model.SaveDefinition(rdNew, oldName);
          lbActiveNoteDefinitions.RefreshData();
          i = 13;
          // As with note editors, the composite panel's OriginalName follows the saved, trimmed
          // name.
          pnl.OriginalName = rdNew.Name.Trim();
        }
        if (this.documentGroup1.SelectedItem.GetType() == typeof(pnlSettings)) {
          ((pnlSettings)this.documentGroup1.SelectedItem).Save();
        }
        i = 14;
        if (this.documentGroup1.SelectedItem.GetType() == typeof(pnlFilters)) {
          ((pnlFilters)this.documentGroup1.SelectedItem).Save();
        }
        i = 15;
        if (this.documentGroup1.SelectedItem.GetType() == typeof(pnlColorDefinition)) {
          pnlColorDefinition pnl = (pnlColorDefinition)this.documentGroup1.SelectedItem;
          i = 16;
          ColorDefinition definition = pnl.colorDefinition.SelectedDefinition;
          i = 17;
          // The edited definition replaces any entry with the same ID in both
          // ColorManager.Definitions and ActiveColorDefinitions, or is appended to both when the
          // ID is new. Either way the model's requestStatValue handler is attached.
          if (model.ColorManager.Definitions.Where<ColorDefinition>(d => d.ID == definition.ID).Count() > 0) {
            ColorDefinition cd = model.ColorManager.Definitions.First<ColorDefinition>(d => d.ID == definition.ID);
            i = 18;
            model.ColorManager.Definitions.Remove(cd);
            i = 19;
            model.ActiveColorDefinitions.Remove(cd);
            i = 20;
            cd = definition;
            i = 21;
            model.ColorManager.Definitions.Add(cd);
            i = 22;
            model.ActiveColorDefinitions.Add(cd);
            i = 23;
            cd.requestStatValue += new EventHandler<HM2StatValueRequestEventArgs>(GlobalVariables.Model.cd_requestStatValue);
            i = 24;
          } else {
            model.ColorManager.Definitions.Add(definition);
            definition.requestStatValue += new EventHandler<HM2StatValueRequestEventArgs>(GlobalVariables.Model.cd_requestStatValue);
            model.ActiveColorDefinitions.Add(definition);
          }
          i = 25;
          pnl.colorDefinition.IsChanged = false;
          i = 26;
          // The manager is saved and the color lists reloaded after either path.
          model.ColorManager.Save();
          i = 27;
          model.LoadColorDefinitions();
          i = 28;
        }
        if (this.documentGroup1.SelectedItem.GetType() == typeof(pnlAliasEditor)) {
          pnlAliasEditor pnl = (pnlAliasEditor)this.documentGroup1.SelectedItem;
          pnl.SaveAliases();
        }
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (FormatException) {
        //bad numeric entry
        MessageBox.Show("You must enter numeric values in the format 1.23.  1,23 won't work");
      } catch (Exception ex) {
        Logger.WriteLog("save executed: " + i, true);
        Logger.WriteError("save executed: " + i);
        ErrorHandler handler = new ErrorHandler(false, ex, "saving: " + i);
        handler.ShowDialog();
      } finally {
        System.Threading.Thread.CurrentThread.CurrentCulture = bak;
      }
    }

    private void SaveAsExecuted(object sender, ExecutedRoutedEventArgs e) {
      try {
        if (this.documentGroup1.SelectedItem.GetType() == typeof(pnlNoteEditor)) {
          // Save As clones the definition and puts the clone into the editor. From here on the
          // editor edits the copy, while the original object stays as it was; SaveDefinitionAs
          // stores the clone. Only note editors have a Save As branch.
          ReadDescription rdNew = (ReadDescription)((pnlNoteEditor)this.documentGroup1.SelectedItem).ReadDescription.Clone();
          ((pnlNoteEditor)this.documentGroup1.SelectedItem).ReadDescription = rdNew;
          model.SaveDefinitionAs(rdNew);
          lbActiveNoteDefinitions.RefreshData();
          int prefixCount = 0;
          string strDefs = "";
          foreach (ReadDescription rd in model.AllNoteDefinitions) {
            if (rd.Output == rdNew.Output && rd.Category == rdNew.Category) {
              strDefs += rd.Name + ",";
              prefixCount++;
            }
          }
          if (prefixCount > 1) {
            MessageBox.Show("You have the same prefix and 'Description' for definitions: " + strDefs.Substring(0, strDefs.Length - 1) + ".  This will cause them to be combined into a single note.  THIS WILL CAUSE ALL BUT ONE OF THE DEFINITIONS TO APPEAR TO HAVE NO NOTES!", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
          }
          ((pnlNoteEditor)this.documentGroup1.SelectedItem).IsChanged = false;
          ((pnlNoteEditor)this.documentGroup1.SelectedItem).OriginalName = rdNew.Name.Trim();
        }
      } catch (NonFatalException ex) {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      } catch (Exception ex) {
        ErrorHandler handler = new ErrorHandler(false, ex, "save new executed");
        handler.ShowDialog();
      }
    }

    private void SaveCanExecute(object sender, CanExecuteRoutedEventArgs e) {
      // Save is disabled only while tab 0 is selected. Every other tab enables it, including panel
      // types that SaveExecuted has no branch for.
      e.CanExecute = this.documentGroup1.SelectedTabIndex != 0;
    }

    private void SaveAsCanExecute(object sender, CanExecuteRoutedEventArgs e) {
      // Enabled by a substring match on the selected item's type name, so only types whose full
      // name contains pnlNoteEditor qualify.
      e.CanExecute = this.documentGroup1.SelectedItem.GetType().ToString().Contains("pnlNoteEditor");
    }

    public void CheckForUpdate(bool showUpToDate) {
      try {
        // Only when a newer version is reported and the update dialog returns true is
        // IsApplicationClosing set, the updater started and the application shut down.
        if (GlobalController.IsNewCaddyVersionAvailable()) {
          UpdateDialog updateDialog = new UpdateDialog();
          updateDialog.Topmost = true;
          updateDialog.ShowDialog();
          if (updateDialog.DialogResult == true) {
            GlobalController.IsApplicationClosing = true;
            Process process = new Process();
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            path = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            // The updater executable is expected in the folder of the running process's main
            // module.
            process.StartInfo.FileName = path + "\\DorbeRex.HM2Update.exe";
            process.Start();
            Application.Current.Shutdown();
          }
        } else {
          // With showUpToDate false, nothing is shown when no update is available.
          if (showUpToDate)
            MessageBox.Show("Your DorbeRex is up to date");
        }
      } catch (Exception ex) {
        MessageBox.Show("Error: " + ex.Message);
      }
    }

    /// <summary>
    /// imports the advantage package
    /// </summary>
    private void mnuImportAdvantage_Click(object sender, RoutedEventArgs e) {
      try {
        // Files that are not definitions, badges, settings or a loadable color file end up in this
        // desktop folder, and hasBadFile switches the final message to mention it.
        string unPackedPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\DorbeRex Coaching Pack Files\\";
        bool hasBadFile = false;
        Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
        ofd.Multiselect = false;
        ofd.Filter = "DorbeRex coaching packages|*.zip";
        if (ofd.ShowDialog() == true) {
          // The work folder temp_files is relative to the current directory. Leftovers from an
          // earlier import are deleted first, and a failure to remove the folder itself is
          // ignored.
          if (Directory.Exists("temp_files")) {
            foreach (string s in Directory.GetFiles("temp_files")) {
              File.Delete(s);
            }
            try {
              Directory.Delete("temp_files");
            } catch {
            }
          }
          ZipFile file = ZipFile.Read(ofd.FileName);
          string location = "temp_files";
          Directory.CreateDirectory(location);
          string locationRoot = System.IO.Path.GetFullPath(location) + System.IO.Path.DirectorySeparatorChar;
          // Each entry's resolved path must lie under the temp folder's full path. Entries that
          // resolve elsewhere, such as a name beginning with ..\, are skipped instead of
          // extracted.
          foreach (ZipEntry entry in file) {
            string target = System.IO.Path.GetFullPath(System.IO.Path.Combine(location, entry.FileName));
            if (!target.StartsWith(locationRoot, StringComparison.OrdinalIgnoreCase)) {
              continue;
            }
            entry.Extract(location, ExtractExistingFileAction.OverwriteSilently);
          }
          //import the new ones and reload
          string[] files = Directory.GetFiles(location);
          // Only the top-level files of temp_files are processed, because GetFiles does not
          // descend into subfolders. en-US is set before the definition and settings files are
          // read.
          System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
          foreach (string s in files) {
            FileInfo fi = new FileInfo(s);
            // Files are dispatched by name. A file ending in .n2d (a case-sensitive match) goes
            // through ImportCoachDefinition, and any exception from it ends the whole import in
            // the outer catch. .png and .gif files go to the badge folder, overwriting existing
            // ones.
            if (s.EndsWith(".n2d")) {
              ImportCoachDefinition(s);
            } else if (s.ToLower().EndsWith(".png")
                    || s.ToLower().EndsWith(".gif")) {
              string outPath = model.AppDataPath + "\\DorbeRexBadges\\";
              if (!Directory.Exists(outPath)) {
                Directory.CreateDirectory(outPath);
              }
              File.Copy(s, outPath + "\\" + fi.Name, true);
            } else if (s.ToLower().Contains("caddysettings.xml")) {
              // Groupings is a semicolon-separated list. OrderedPrefixes is rebuilt so each prefix
              // maps to its position: "A;B;C" gives A=0, B=1, C=2.
              CaddySettings load = CaddySettings.Load(s);
              model.Settings.Groupings = load.Groupings;
              GlobalController.OrderedPrefixes.Clear();
              int i = 0;
              foreach (string prefix in load.Groupings.Split(';')) {
                GlobalController.OrderedPrefixes.Add(prefix, i++);
              }
              model.Settings.PriorityList = load.PriorityList;
              model.Settings.Save();
            } else if (fi.Name.ToLower() == "colordefinitions.xml") {
              try {
                ColorManager manager = ColorManager.Load(s);
                foreach (ColorDefinition def in manager.Definitions) {
                  // Equal definitions are replaced. Every badge path is pointed at the local badge
                  // folder by file name, where this loop copies the package's images. A color file
                  // that fails to load is handled like an unknown file.
                  if (model.ColorManager.Definitions.Where<ColorDefinition>(d => d.Equals(def)).Count() > 0) {
                    model.ColorManager.Definitions.Remove(model.ColorManager.Definitions.First<ColorDefinition>(d => d.Equals(def)));
                  }
                  if (!string.IsNullOrEmpty(def.BadgeFile)) {
                    string badgePath = model.AppDataPath + "\\DorbeRexBadges\\";
                    FileInfo badgeFi = new FileInfo(def.BadgeFile);
                    def.BadgeFile = badgePath + badgeFi.Name;
                  }
                  model.ColorManager.Definitions.Add(def); //overwize, add it
                }
              } catch {
                if (!Directory.Exists(unPackedPath)) {
                  Directory.CreateDirectory(unPackedPath);
                }
                File.Copy(s, unPackedPath + fi.Name, true);
                hasBadFile = true;
              }
            } else {
              if (!Directory.Exists(unPackedPath)) {
                Directory.CreateDirectory(unPackedPath);
              }
              File.Copy(s, unPackedPath + fi.Name, true);
              hasBadFile = true;
            }
          }
          // After all files: note definitions are reloaded from disk, then the merged color
          // manager is saved and its lists reloaded.
          model.LoadNoteDefinitions();
          model.ColorManager.Save();
          model.LoadColorDefinitions();
          if (Directory.Exists("temp_files")) {
            foreach (string s in Directory.GetFiles("temp_files")) {
              File.Delete(s);
            }
            try {
              Directory.Delete("temp_files");
            } catch {
            }
          }
          if (!hasBadFile) {
            MessageBox.Show("Your DorbeRex coaching package has been successfully imported.  Please run any pending tasks to make sure your notes are up to date.");
          } else {
            MessageBox.Show("Your DorbeRex coaching package has been successfully imported.  Please run any pending tasks to make sure your notes are up to date.\r\nSome files were copied to your desktop to a folder named DorbeRex Coaching Pack Files.  These are either documentation or files that need to be imported into HM2");
          }
          // Shows the latest-package item that the constructor hides when no binary definitions
          // exist.
          mnuAdvantageLatest.Visibility = System.Windows.Visibility.Visible;
        }
      } catch (Exception ex) {
        MessageBox.Show("Error: " + ex.Message);
      }
    }

    void ImportCoachDefinition(string file) {
      FileInfo fi = new FileInfo(file);
      // Unlike the plain file import, the license check here applies to every definition, binary
      // or not.
      ReadDescription rdNew = ReadDescription.LoadFromFile(file); //if not a note def, will get caught
      // Passes when the model's key, lowercased and trimmed, is in LicenseKeys or equals the first
      // key. Otherwise the common prefix with the first key is measured: lastIdentical is the last
      // index where both keys match, or -1 when the first characters already differ.
      if (!rdNew.LicenseKeys.Contains(model.HM2LicenseKey.ToLower().Trim()) && rdNew.LicenseKeys[0].ToLower().Trim() != model.HM2LicenseKey.ToLower().Trim()) {
        int lastIdentical = -1;
        for (int i = 0; i < model.HM2LicenseKey.Length; i++) {
          if (model.HM2LicenseKey.ToLower().Trim()[i] != rdNew.LicenseKeys[0].ToLower()[i]) {
            break;
          }
          lastIdentical = i;
        }
        // The mismatch is still accepted for the four listed keys, or when lastIdentical is at
        // least 39, meaning the first 40 characters match. Any other mismatch is logged, the logs
        // are flushed, and an exception is thrown that the caller reports.
        if (!model.HM2LicenseKey.In(new string[] { "LICENSE-KEY-PLACEHOLDER-1", "LICENSE-KEY-PLACEHOLDER-2", "LICENSE-KEY-PLACEHOLDER-3", "LICENSE-KEY-PLACEHOLDER-4" }) && lastIdentical < 39) {
          Logger.WriteLog("license key mismatch, last identical: " + lastIdentical, false);
          Logger.WriteError("license key mismatch, last identical: " + lastIdentical);
          Logger.FlushLogs(null);
          throw new Exception("This pack is not licensed to you");
        }
      }
      // The target file name comes from the definition's Name plus .n2d or .xml, not from the
      // package entry's file name.
      string newFileName = rdNew.Name;
      if (rdNew.IsBinary) {
        newFileName += ".n2d";
      } else {
        newFileName += ".xml";
      }
      bool exists = File.Exists(model.DefinitionPath + "\\" + newFileName);
      // An existing file is overwritten without asking. The file is deleted, the definition marked
      // Modified, the old definition removed from the three model collections, and a Delete task
      // queued ahead of the recalculation.
      if (exists) {
        File.Delete(model.DefinitionPath + "\\" + newFileName); //since user chose to overwrite, just delete it
        rdNew.State = ReadDescriptionStates.Modified;
        ReadDescription replace = model.AllNoteDefinitions.First<ReadDescription>(n => n.Name == rdNew.Name);
        model.AllNoteDefinitions.Remove(replace);
        model.ActiveNoteDefinitions.Remove(replace);
        model.InactiveNoteDefinitions.Remove(replace);
        GlobalVariables.PendingTaskManager.PendingTasks.Add(new ProcessTask(rdNew, ProcessTaskTypes.Delete, true, Sites.Stars));
      } else {
        rdNew.State = ReadDescriptionStates.Inactive;
      }
      // Every imported definition gets a ReCalcInstances task and zeroed statistics, whether it is
      // new or a replacement.
      GlobalVariables.PendingTaskManager.PendingTasks.Add(new ProcessTask(rdNew, ProcessTaskTypes.ReCalcInstances, true, Sites.Stars));
      GlobalVariables.PendingTaskManager.ForceTasksModified();
      rdNew.TotalInstances = 0;
      rdNew.TotalOpportunities = 0;
      rdNew.TotalStrength = 0;
      rdNew.TotalNetBigBlinds = 0;
      rdNew.TotalRuntime = 0;
      // Badge paths are rewritten to the local badge folder by file name, matching where the
      // package's images are copied.
      if (!string.IsNullOrEmpty(rdNew.BadgeFile)) {
        string badgePath = model.AppDataPath + "\\DorbeRexBadges\\";
        FileInfo badgeFi = new FileInfo(rdNew.BadgeFile);
        rdNew.BadgeFile = badgePath + badgeFi.Name;
      }
      // Same directory guard as the file import: nothing is written when DefinitionPath is empty
      // or exactly c:\ or d:\.
      if (!model.DefinitionPath.ToLower().In<string>(new string[] { "", "c:\\", "d:\\" })) {
        rdNew.SaveToFile(model.DefinitionPath + "\\" + rdNew.Name);
      }
    }

    private void mnuAdvantage_Click(object sender, RoutedEventArgs e) {
      try {
        Process.Start("http://www.vendor.example/DorbeRexCoachingPacks.aspx");
      } catch {
        MessageBox.Show("http://www.vendor.example/DorbeRexCoachingPacks.aspx", "", MessageBoxButton.OK, MessageBoxImage.Information);
      }
    }

    private void mnuAdvantageLatest_Click(object sender, RoutedEventArgs e) {
      try {
        // Sends the model's license key with the request. The confirmation text is shown only if
        // the call does not throw.
        GlobalController.RequestNewAdvantageDownloads(model.HM2LicenseKey);
        MessageBox.Show("Your DorbeRex Advantage is now being rebuilt.  You will receive an email within 30 minutes with the new download URL");
      } catch (Exception ex) {
        MessageBox.Show("Error: " + ex.Message);
      }
    }

    private void mnuLogSubscriber_Click(object sender, RoutedEventArgs e) {
      frmLogSubscriber frm = new frmLogSubscriber();
      frm.Show();
    }

    private void mnuTagEditor_Click(object sender, RoutedEventArgs e) {
      frmTagEditor frm = new frmTagEditor();
      frm.ShowDialog();
    }

    private void TableView_SelectionChanged(object sender, GridSelectionChangedEventArgs e) {
      try {
        if (lbActiveNoteDefinitions.View.SelectedRows.Count == 0) {
          return;
        }
        // The three menu items are hidden only when every selected row is composite; one
        // non-composite row shows them again. An empty selection leaves them as they are.
        bool isAllComposite = true;
        foreach (ReadDescription rd in lbActiveNoteDefinitions.View.SelectedRows.ToArray()) {
          if (!rd.IsComposite) {
            isAllComposite = false;
          }
        }
        if (isAllComposite) {
          this.mnuSeek.Visibility = Visibility.Collapsed;
          this.mnuTestDefinition.Visibility = Visibility.Collapsed;
          this.mnuAnalyze.Visibility = Visibility.Collapsed;
        } else {
          this.mnuSeek.Visibility = Visibility.Visible;
          this.mnuTestDefinition.Visibility = Visibility.Visible;
          this.mnuAnalyze.Visibility = Visibility.Visible;
        }
      } catch {
      }
    }

    private void mnuProfiler_Click(object sender, RoutedEventArgs e) {
      // Adds a new Profiler tab through GlobalVariables.MainPage, which the constructor set to
      // this control, and selects it as the last tab.
      pnlProfiler pnl = new pnlProfiler() { Caption = "Profiler" };
      GlobalVariables.MainPage.documentGroup1.Items.Add(pnl);
      GlobalVariables.MainPage.documentGroup1.SelectedTabIndex = GlobalVariables.MainPage.documentGroup1.Items.Count - 1;
    }
  }
}
