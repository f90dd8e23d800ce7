/*
 * Sorts players into color-definition categories, keeping a per-category count in definitionHits
 * and a row per result in results. Work can start in either of two ways. The constructor that
 * takes a site builds a ColorCoder and gets one playerProcessed event per player. The other
 * constructor starts a thread running PlayerLoader, which tests each player from each database
 * itself. A one-second timer rebuilds the pie chart from definitionHits and refreshes the grid.
 * The timer sets isRefresh while the pie rebuild is pending, and coder_playerProcessed waits on
 * that flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using DorbeRex.Business;
using RennoRio.Business;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Charts;
using DorbeRex.Business.Synchronization;
using DorbeRex.Business.ColorCoding;
using RennoRio.Business.Database;
using System.Windows.Navigation;
using System.Threading;
using DevExpress.Xpf.Core;
using RennoRio.Controls;
using System.Windows;

namespace DorbeRex.Contents.ColorCoding
{
	public partial class pnlColorSeek : DocumentPanel
	{
		/// <summary>
		/// Displayed results, ones that are part of a list or a colorcoded group
		/// </summary>
		public ObservableCollection<ReportItem> results { get; set; }

		/// <summary>
		/// A DispatcherTimer, so Tick runs on the UI thread. Both full constructors start it, and
		/// each tick redraws the pie and the grid from the current counts.
		/// </summary>
		DispatcherTimer refreshTimer = new DispatcherTimer();

		/// <summary>
		/// Only coder_playerProcessed takes this lock, so its calls update definitionHits and
		/// results one at a time. PlayerLoader does not use the lock.
		/// </summary>
		object lockObj = new object();

		/// <summary>
		/// A no-op, invoked at Render priority so the dispatcher works through pending work up to
		/// that priority and the chart redraws before isRefresh is cleared.
		/// </summary>
		private static Action EmptyDelegate = delegate() { };

		/// <summary>
		/// Builds only the XAML. results, definitionHits, the timer and the palette are not set up,
		/// so they stay null or unused.
		/// </summary>
		public pnlColorSeek()
		{
			InitializeComponent();
		}

		public pnlColorSeek(CaddyModel model, List<ColorDefinition> definitions, Sites site)
		{
			try
			{
				this.model = model;
				InitializeComponent();
				// results can be filled off the UI thread while it is bound to the grid, so the
				// grid's cross-thread detection is turned off.
				DXGridDataController.DisableThreadingProblemsDetection = true;
				DataContext = this;

				results = new ObservableCollection<ReportItem>();
				gcPlayers.DataSource = results;

                if (site == Sites.OnGame)
                    base.Caption = "Color Seek OnGame";
                else
                    base.Caption = "Color Seek PokerStars";
                
                        
				this.definitions = definitions;
				this.site = site;

				// Palette colors are added in the same order as keys enter definitionHits, one per
				// distinct Description, and the tick adds pie points by enumerating that
				// dictionary. For definitions A (desc X), B (desc Y) and C (desc X), the palette
				// is [A's color, B's color, Black] and the keys are X, Y, uncolored. C shares A's
				// color.
				customPalette.Colors.Clear();

				definitionHits = new Dictionary<string, int>();
                foreach (ColorDefinition d in definitions)
                {
                    if (!definitionHits.ContainsKey(d.Description))
                    {
                        customPalette.Colors.Add((Color)ColorConverter.ConvertFromString(PokerStarsNotes.MapLabelToColor(d.StarsColorIndex)));
                        definitionHits.Add(d.Description, 0);
                    }
                }
                customPalette.Colors.Add(Colors.Black);
				definitionHits.Add("uncolored", 0);

				refreshTimer.Interval = new TimeSpan(0, 0, 1);
				refreshTimer.Tick += refreshTimer_Tick;
				refreshTimer.Start();

                // With filters off the range stays wide open. Settings replace it only when
                // UseFilters is true, and an exception while reading them keeps these defaults.
                DateTime maximumDate = DateTime.MaxValue;
                DateTime minimumDate = new DateTime(2000, 1, 1);

				try
				{
					if (model.Settings.UseFilters)
					{
						maximumDate = model.Settings.MaximumDate;
						minimumDate = model.Settings.MinimumDate;
					}
				}
				catch { }

                // Copies the definitions sorted with the highest Priority first and leaves the
                // caller's list in its original order.
                List<ColorDefinition> newDefinitions = new List<ColorDefinition>(definitions.OrderByDescending(d => d.Priority));
				coder = new ColorCoder(newDefinitions, minimumDate, maximumDate, model.Databases, site, model.Settings.ColorCodeCashGamePlayer, model.Settings.ColorCodeTournamentPlayers, "", 0, model.Settings.Vips, model.Settings.Blacks, model.Settings.MinimumSample, model.Settings.MaximumSample, model.Settings.ThreadCount, model.Settings.UseFilters, GlobalController.IsLogging);

				// Both handlers are attached before StartProcessing, so events raised as soon as
				// processing begins are not missed.
				coder.playerProcessed += coder_playerProcessed;
				coder.processComplete += coder_processComplete;
				coder.StartProcessing();

				pieSeries.Points.Clear();
			}
			catch (NonFatalException ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			catch (Exception ex)
			{
				ErrorHandler Err = new ErrorHandler(false, ex, "pnlColorSeek constructor ");
				Err.ShowDialog();
			}
		}


		public pnlColorSeek(CaddyModel model, List<ColorDefinition> definitions)
		{
			try
			{
				this.model = model;
				// No coder exists in this path, so coder_playerProcessed is never subscribed, and
				// PlayerLoader produces the results instead.
				this.coder = null;
				InitializeComponent();
				DXGridDataController.DisableThreadingProblemsDetection = true;
				DataContext = this;

				results = new ObservableCollection<ReportItem>();
				gcPlayers.DataSource = results;

				base.Caption = "Color Seek";
				this.definitions = definitions;

				this.customPalette.Colors.Clear();

				definitionHits = new Dictionary<string, int>();
                foreach (ColorDefinition d in definitions)
                {
                    if (!definitionHits.ContainsKey(d.Description))
                    {
                        customPalette.Colors.Add((Color)ColorConverter.ConvertFromString(PokerStarsNotes.MapLabelToColor(d.StarsColorIndex)));
                        definitionHits.Add(d.Description, 0);
                    }
                }
				customPalette.Colors.Add(Colors.Black);
				definitionHits.Add("uncolored", 0);

				refreshTimer.Interval = new TimeSpan(0, 0, 1);
				refreshTimer.Tick += refreshTimer_Tick;
				refreshTimer.Start();

				pieSeries.Points.Clear();

				// IsBackground is left false. PlayerLoader ends early when
				// GlobalController.IsApplicationClosing is set.
				Thread playerLoader = new Thread(new ThreadStart(PlayerLoader));
				playerLoader.Start();
			}
			catch (NonFatalException ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			catch (Exception ex)
			{
				ErrorHandler Err = new ErrorHandler(false, ex, "pnlColorSeek constructor ");
				Err.ShowDialog();
			}
		}

        public ColorCoder coder;

        /// <summary>
        /// Maps a definition Description (plus "uncolored") to its player count, and is the only
        /// source of the pie values.
        /// </summary>
        Dictionary<string, int> definitionHits;

        List<ColorDefinition> definitions;

        /// <summary>
        /// True from the start of a tick until its queued pie rebuild finishes.
        /// coder_playerProcessed spins on it.
        /// </summary>
        bool isRefresh;

        CaddyModel model;

        List<Player> currentPlayers;

        Sites site;

		void refreshTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				// Set on the UI thread before the rebuild is queued. The grid refresh below runs
				// first, before the queued lambda.
				isRefresh = true;
				pieSeries.Dispatcher.BeginInvoke((Action)(() =>
				{
					// I know this looks stupid but trust me, the whole series must be
					// refreshed or the legend doesnt refresh properly, just updating values
					// will not work :(
					pieSeries.Points.Clear();
					
					try
					{
						// Enumeration can throw if the loader changes a count at the same moment.
						// The catch then leaves the pie partly filled until the next tick.
						foreach (var kvp in this.definitionHits)
						{
							pieSeries.Points.Add(new SeriesPoint(kvp.Key, kvp.Value));
						}
					}
					catch { } // just incase the pie changed before i could do this
					pieSeries.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, EmptyDelegate);
					isRefresh = false;
				}));

				gcPlayers.RefreshData();
			}
			catch (NonFatalException ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			catch (Exception ex)
			{
				ErrorHandler Err = new ErrorHandler(false, ex, "pnlColorSeek refreshTimer_Tick ");
				Err.ShowDialog();
			}
		}

        void coder_processComplete(object sender, System.EventArgs e)
        {
            // Jumps the bar to its maximum. PlayerLoader's path never raises this event.
            this.pbStatus.Value = this.pbStatus.Maximum;
        }
        /// <summary>
        /// Runs on its own thread. For each database it loads every player and tests each one
        /// against each definition, highest priority first. Each match adds a row and a count, and
        /// a player with no match adds one "Uncolored" row under the "uncolored" key.
        /// </summary>
        private void PlayerLoader()
        {
            ReportItem rItem;
            try
            {
            foreach (AbstractPostgre database in model.Databases)
            {
                // currentPlayers is overwritten per database, so the progress below is worked
                // out before the hop to the UI thread, from this database's list and index.
                currentPlayers = database.GetAllPlayers(0);
                int index = 0;
                foreach (Player player in currentPlayers)
                {
                    // i dont want this to be separated by db but will leave the logic even if it might be useless
                    bool found = false;
                    // The loop does not stop at the first match. A player who meets two
                    // definitions gets two rows and raises both counts, so the pie can total more
                    // than the number of players.
                    foreach (ColorDefinition cd in definitions.OrderByDescending(d => d.Priority))
                    {
                        // Checked before every test, so a shutdown stops the thread quietly,
                        // without the error dialog.
                        if (GlobalController.IsApplicationClosing)
                            return;
                        if (cd.IsStatsMeetCriteria(player))
                        {
                            found = true;
                            definitionHits[cd.Description] = definitionHits[cd.Description] + 1;
                            rItem = new ReportItem();
                            rItem.PlayerName = player.Name;
                            rItem.Player = player;
                            rItem.Category = cd.Description;
                            rItem.SiteName = player.SiteAsString;
                            rItem.DatabaseName = database.Name;

                            results.Add(rItem);
                        }
                    }

                    if (!found)
                    {
                        definitionHits["uncolored"] = definitionHits["uncolored"] + 1;
                        rItem = new ReportItem();
                        rItem.PlayerName = player.Name;
                        rItem.Player = player;
                        rItem.Category = "Uncolored";
                        rItem.SiteName = player.SiteAsString;
                        rItem.DatabaseName = database.Name;
                        results.Add(rItem);
                    }
                    
                    // Computed per iteration into a local, so each queued update shows its own
                    // value. With 250 players, index 0 gives 0 and index 249 gives 249*100/250 =
                    // 99, so this path tops out below 100. The bar restarts for each database. An
                    // empty list skips the loop, so there is no division by zero.
                    int completion = index * 100 / currentPlayers.Count;
                    this.pbStatus.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        this.pbStatus.Value = completion;
                    }));
                    
                    index++;
                    
                }
            }
            }
            catch (Exception ex)
            {
                // This runs on its own thread, so the error is shown on the UI thread.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ErrorHandler Err = new ErrorHandler(false, ex, "pnlColorSeek PlayerLoader ");
                    Err.ShowDialog();
                }));
            }
        }

		/// <summary>
		/// Handler for when a player is color coded
		/// </summary>
		void coder_playerProcessed(object sender, ColorCodeArgs e)
		{
			try
			{
				// Serializes handler calls. The wait below happens while holding the lock, so
				// other callers queue behind it.
				lock (lockObj)
				{
					// Holds back count changes while a tick's pie rebuild is pending, so the
					// rebuild reads stable values.
					while (this.isRefresh)
						Thread.Sleep(10);

					ReportItem rItem = null;

					// A null ColorCode means no definition matched. Rows from this handler carry
					// only the name and category; Player, SiteName and DatabaseName stay null.
					if (e.ColorCode == null)
					{
						definitionHits["uncolored"] = definitionHits["uncolored"] + 1;
						rItem = new ReportItem();
						rItem.PlayerName = e.PlayerName;
						rItem.Category = "Uncolored";
						results.Add(rItem);
					}
					else
					{	
						definitionHits[e.ColorCode.Description] = definitionHits[e.ColorCode.Description] + 1;
						rItem = new ReportItem();
						rItem.PlayerName = e.PlayerName;
						rItem.Category = e.ColorCode.Description;
						results.Add(rItem);
						
					}

					// Progress within the coder's current database. For example, CurrentPlayer 30
					// of 120 gives 25. If CurrentDatabasePlayers is zero, the division throws and
					// the general catch shows the error dialog.
					int completion = (coder.CurrentPlayer * 100) / coder.CurrentDatabasePlayers;

					this.pbStatus.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(()=>
					{
						this.pbStatus.Value = completion;
					}));
				}
			}
			catch (NonFatalException ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			catch (Exception ex)
			{
				ErrorHandler Err = new ErrorHandler(false,ex, "pnlColorSeek coder_playerProcessed ");
				Err.ShowDialog();
			}
		}

		/// <summary>
		/// Sees why a player matches or does not metc riteria
		/// </summary>
		private void lblExplain_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			try
			{
				// The hyperlink's Tag must hold the row's Player. Any other value makes the cast
				// throw and is reported by the general catch.
				Player player = (Player)((Hyperlink)sender).Tag;
				this.txtExplain.Text = "";
				string str = "";

				// For each definition, in priority order, tests every stats entry across four
				// collections. Each test records SUCCESS or FAIL with the reason that
				// IsStatsMeetCriteria reports.
				foreach (ColorDefinition cd in definitions.OrderByDescending(d => d.Priority))
				{
					str += "testing color definition: " + cd.Description + "\r\n";
					foreach (KeyValuePair<GameSizes, PlayerStats> kvp in player.HoldemCashStats)
					{
						str += "Found stats for : " + kvp.Value.GameType.ToString() + " game size " + kvp.Value.GameSize.ToString() + " ";
						string reason = "";
						if (cd.IsStatsMeetCriteria(player.Name, player.Site, kvp.Value, model.Databases, GlobalController.IsLogging, out reason, true))
						{
							str += "OUTPUT: SUCCESS\r\n\r\n";
						}
						else
						{
							str += "OUTPUT: FAIL - reason: " + reason + "\r\n\r\n";
						}
					}

					foreach (KeyValuePair<GameSizes, PlayerStats> kvp in player.HoldemTournamentStats)
					{
						str += "Found stats for : " + kvp.Value.GameType.ToString() + " game size " + kvp.Value.GameSize.ToString() + " ";
						string reason = "";
						if (cd.IsStatsMeetCriteria(player.Name, player.Site, kvp.Value, model.Databases, GlobalController.IsLogging, out reason, true))
						{
							str += "OUTPUT: SUCCESS\r\n\r\n";
						}
						else
						{
							str += "OUTPUT: FAIL - reason: " + reason + "\r\n\r\n";
						}
					}
					// Omaha lines end with a single line break, while Hold'em lines above end with
					// a blank line.
					foreach (KeyValuePair<GameSizes, PlayerStats> kvp in player.OmahaCashStats)
					{
						str += "Found stats for : " + kvp.Value.GameType.ToString() + " game size " + kvp.Value.GameSize.ToString() + " ";
						string reason = "";
						if (cd.IsStatsMeetCriteria(player.Name, player.Site, kvp.Value, model.Databases, GlobalController.IsLogging, out reason, true))
						{
							str += "OUTPUT: SUCCESS\r\n";
						}
						else
						{
							str += "OUTPUT: FAIL - reason: " + reason + "\r\n";
						}
					}

					foreach (KeyValuePair<GameSizes, PlayerStats> kvp in player.OmahaTournamentStats)
					{
						str += "Found stats for : " + kvp.Value.GameType.ToString() + " game size " + kvp.Value.GameSize.ToString() + " ";
						string reason = "";
						if (cd.IsStatsMeetCriteria(player.Name, player.Site, kvp.Value, model.Databases, GlobalController.IsLogging, out reason, true))
						{
							str += "OUTPUT: SUCCESS\r\n";
						}
						else
						{
							str += "OUTPUT: FAIL - reason: " + reason + "\r\n";
						}
					}

					// Appended once per definition when all four collections are empty, with no
					// line break after it.
					if (player.HoldemCashStats.Count == 0 && player.HoldemTournamentStats.Count == 0 && player.OmahaCashStats.Count == 0 && player.OmahaTournamentStats.Count == 0)
					{
						str += "No stats found for player";
					}
				}

				// The text is built in full first and assigned once, replacing the text cleared
				// above.
				this.txtExplain.Text = str;
			}
			catch (NonFatalException ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			catch (Exception ex)
			{
				ErrorHandler Err = new ErrorHandler(false, ex, "pnlColorSeek lblExplain_RequestNavigate ");
				Err.ShowDialog();
			}
		}
	}
}
