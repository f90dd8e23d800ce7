using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RennoRio.Business.Database;
using RennoRio.Business.Tables;

namespace RennoRio.Business
{
    /// <summary>
    /// Where a hand streamer stands.
    /// </summary>
    public enum StreamStates
    {
        Stopped,
        /// <summary>
        /// Reading the hands stored since the streamer caught up (the session being played).
        /// </summary>
        Streaming,
        /// <summary>
        /// Reading the hands stored before the streamer was made.
        /// </summary>
        CatchingUp
    }

    /// <summary>
    /// A hand as read from a database: its ID, site and hand history text.
    /// </summary>
    public class DataHand
    {
        public AbstractPostgre Database { get; set; }
        public long ID { get; set; }
        public Sites Site { get; set; }
        public string Text { get; set; }
        public DateTime Date { get; set; }
        public TableTypes TableType { get; set; }
    }

    /// <summary>
    /// Which hands of a database are read: the user's filters.
    /// </summary>
    public class HandFilter
    {
        public bool UseFilters { get; set; }
        public bool IncludeTournaments { get; set; } = true;
        public bool IncludeCash { get; set; } = true;
        public bool IsHoldem { get; set; } = true;
        public bool IsOmaha { get; set; } = true;
        public List<Sites> AllowedSites { get; set; } = new List<Sites>();
        public List<decimal> AllowedStakes { get; set; } = new List<decimal>();
        public DateTime MinimumDate { get; set; } = DateTime.MinValue;
        public DateTime MaximumDate { get; set; } = DateTime.MaxValue;
    }

    /// <summary>
    /// A hand read and parsed, ready for the definitions.
    /// </summary>
    public class HandReadyEventArgs : EventArgs
    {
        public Hand Hand { get; private set; }
        public HandReadyEventArgs(Hand hand) { Hand = hand; }
    }

    /// <summary>
    /// A hand that could not be processed.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        public Exception Error { get; private set; }
        public string Hand { get; private set; }
        public ErrorEventArgs(Exception error, string hand) { Error = error; Hand = hand; }
    }

    /// <summary>
    /// Reads the hands of the databases in the order they were stored, a page at a time, within
    /// the user's filters: all of them, or only those after the point where the last run
    /// stopped.
    /// </summary>
    public class DatabaseHandStreamer
    {
        /// <summary>
        /// How many hands are read from the database at once.
        /// </summary>
        public const int PageSize = 200;

        private readonly HandFilter filter;
        private readonly bool isAllHands;
        private readonly Dictionary<AbstractPostgre, long> lastIds = new Dictionary<AbstractPostgre, long>();
        private readonly Dictionary<AbstractPostgre, long> untilIds = new Dictionary<AbstractPostgre, long>();
        private readonly Queue<DataHand> buffer = new Queue<DataHand>();
        private int databaseIndex;

        public StreamStates State { get; internal set; }
        public List<AbstractPostgre> Databases { get; private set; }

        /// <summary>
        /// True when the notes made from the hands are written to the databases.
        /// </summary>
        public bool IsPersistenceRequired { get; private set; }

        /// <summary>
        /// The number of hands to read, counted when the streamer is made.
        /// </summary>
        public int TotalHands { get; private set; }

        public int HandsRead { get; private set; }

        /// <summary>
        /// Makes a streamer. isProcessedHands: read every hand, not only those after the point
        /// where note taking stopped; with isPersistenceRequired (a task that writes notes) only
        /// up to that point, as the main note taking reads the hands after it. isTribbles is not
        /// used by this edition.
        /// </summary>
        public DatabaseHandStreamer(List<AbstractPostgre> databases, bool isTribbles, bool isProcessedHands, bool useFilters, bool includeTournaments, bool includeCash,
            bool isHoldem, bool isOmaha, List<Sites> allowedSites, List<decimal> allowedStakes, DateTime minimumDate, DateTime maximumDate, bool isPersistenceRequired)
        {
            Databases = databases.ToList();
            isAllHands = isProcessedHands;
            IsPersistenceRequired = isPersistenceRequired;
            filter = new HandFilter
            {
                UseFilters = useFilters, IncludeTournaments = includeTournaments, IncludeCash = includeCash, IsHoldem = isHoldem, IsOmaha = isOmaha,
                AllowedSites = allowedSites ?? new List<Sites>(), AllowedStakes = allowedStakes ?? new List<decimal>(), MinimumDate = minimumDate, MaximumDate = maximumDate
            };
            foreach (AbstractPostgre database in databases)
            {
                lastIds[database] = isAllHands ? 0 : database.GetLastHandID();
                untilIds[database] = isAllHands && isPersistenceRequired ? database.GetLastHandID() : long.MaxValue;
                TotalHands += database.CountHands(lastIds[database], filter) - (untilIds[database] == long.MaxValue ? 0 : database.CountHands(untilIds[database], filter));
            }
            State = StreamStates.CatchingUp;
        }

        /// <summary>
        /// A streamer that only counts the hands given to its processor from elsewhere.
        /// </summary>
        protected DatabaseHandStreamer(List<AbstractPostgre> databases, int totalHands)
        {
            Databases = databases.ToList();
            TotalHands = totalHands;
            IsPersistenceRequired = true;
            State = StreamStates.CatchingUp;
        }

        /// <summary>
        /// Starts over at the first database, from where each one stands, to read the hands
        /// stored since; the total grows by their number.
        /// </summary>
        public void Rewind()
        {
            lock (lastIds)
            {
                databaseIndex = 0;
                foreach (AbstractPostgre database in Databases)
                {
                    TotalHands += database.CountHands(lastIds[database], filter);
                }
                State = StreamStates.Streaming;
            }
        }

        /// <summary>
        /// The next hand, or null when every database has been read.
        /// </summary>
        public DataHand GetNextHand()
        {
            lock (buffer)
            {
                if (buffer.Count == 0)
                {
                    foreach (DataHand hand in GetNextPage())
                    {
                        buffer.Enqueue(hand);
                    }
                }
                return buffer.Count > 0 ? buffer.Dequeue() : null;
            }
        }

        /// <summary>
        /// The next hands of the current database; empty when every database has been read.
        /// </summary>
        public List<DataHand> GetNextPage()
        {
            lock (lastIds)
            {
                while (databaseIndex < Databases.Count)
                {
                    AbstractPostgre database = Databases[databaseIndex];
                    List<DataHand> page = database.GetHands(lastIds[database], PageSize, filter).Where(h => h.ID <= untilIds[database]).ToList();
                    if (page.Count > 0)
                    {
                        lastIds[database] = page.Max(h => h.ID);
                        HandsRead += page.Count;
                        return page;
                    }
                    databaseIndex++;
                }
                State = StreamStates.Stopped;
                return new List<DataHand>();
            }
        }
    }

    /// <summary>
    /// Reads the hands of the databases and parses them on several threads, a page at a time.
    /// </summary>
    public class HandProcessor
    {
        public event EventHandler<HandReadyEventArgs> handReady;
        public event EventHandler<ErrorEventArgs> errorFound;

        /// <summary>
        /// Raised once every hand has been read and processed (not when stopped).
        /// </summary>
        public event EventHandler allHandsProcessed;

        /// <summary>
        /// Held while an event is raised, so that a subscriber gets one event at a time.
        /// </summary>
        protected readonly object EventLock = new object();

        private Thread thread;
        private readonly Stopwatch clock = new Stopwatch();

        /// <summary>
        /// True on the threads that process hands, where Stop must not wait for them.
        /// </summary>
        [ThreadStatic]
        private static bool isProcessingThread;
        private long handsDone;

        /// <summary>
        /// Set to stop: no further hand of the page being processed is started.
        /// </summary>
        protected volatile bool IsStopRequested;

        /// <summary>
        /// False in PageDone when the page was cut short by a stop.
        /// </summary>
        protected bool IsPageComplete { get; private set; }

        public DatabaseHandStreamer Streamer { get; protected set; }
        public int ThreadCount { get; set; } = 1;

        public double HandsPerSecond
        {
            get { return clock.Elapsed.TotalSeconds > 0 ? Math.Round(Interlocked.Read(ref handsDone) / clock.Elapsed.TotalSeconds, 1) : 0; }
        }

        public double PercentComplete
        {
            get
            {
                if (Streamer == null || Streamer.State == StreamStates.Stopped && thread != null && !thread.IsAlive) return 100;
                return Streamer.TotalHands == 0 ? 0 : Math.Min(100, Math.Floor(100.0 * Interlocked.Read(ref handsDone) / Streamer.TotalHands));
            }
        }

        protected HandProcessor() { }

        /// <summary>
        /// isProcessedHands: every hand, not only those not yet taken notes from;
        /// isUnprocessedOnly overrules it.
        /// </summary>
        public HandProcessor(int threadCount, bool isProcessedHands, List<AbstractPostgre> databases, bool isTribbles, bool isUnprocessedOnly, bool useFilters,
            bool includeTournaments, bool includeCash, bool isHoldem, bool isOmaha, List<Sites> allowedSites, List<decimal> allowedStakes, DateTime minimumDate, DateTime maximumDate, bool isPersistenceRequired)
        {
            ThreadCount = threadCount;
            Streamer = new DatabaseHandStreamer(databases, isTribbles, isProcessedHands && !isUnprocessedOnly, useFilters, includeTournaments, includeCash, isHoldem, isOmaha,
                allowedSites, allowedStakes, minimumDate, maximumDate, isPersistenceRequired);
        }

        public virtual void Start()
        {
            IsStopRequested = false;
            clock.Start();
            thread = new Thread(Run) { IsBackground = true, Name = GetType().Name };
            thread.Start();
        }

        /// <summary>
        /// Stops within the page being processed and waits for its hands under way, unless called
        /// from a handler of the processor's own events (then it only asks to stop).
        /// </summary>
        public virtual void Stop()
        {
            IsStopRequested = true;
            if (thread != null && !isProcessingThread)
            {
                thread.Join();
            }
            clock.Stop();
            if (Streamer != null)
            {
                Streamer.State = StreamStates.Stopped;
            }
        }

        /// <summary>
        /// True once the processor has ended, stopped or done.
        /// </summary>
        public bool IsFinished
        {
            get { return thread != null && !thread.IsAlive; }
        }

        private void Run()
        {
            isProcessingThread = true;
            try
            {
                while (!IsStopRequested && !GlobalController.IsApplicationClosing)
                {
                    List<DataHand> page = NextPage();
                    if (page.Count == 0)
                    {
                        if (!IsStopRequested)
                        {
                            allHandsProcessed?.Invoke(this, EventArgs.Empty);
                        }
                        break;
                    }
                    ParallelLoopResult result = Parallel.ForEach(page, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, ThreadCount) }, (data, loop) =>
                    {
                        if (IsStopRequested)
                        {
                            loop.Stop();
                            return;
                        }
                        // counted before its events, so that the last hand's events see 100 percent
                        Interlocked.Increment(ref handsDone);
                        bool wasProcessingThread = isProcessingThread;
                        isProcessingThread = true;
                        try
                        {
                            Hand hand = Parse(data);
                            ProcessHand(hand);
                            lock (EventLock)
                            {
                                handReady?.Invoke(this, new HandReadyEventArgs(hand));
                            }
                        }
                        catch (Exception ex)
                        {
                            lock (EventLock)
                            {
                                errorFound?.Invoke(this, new ErrorEventArgs(ex, data.Text));
                            }
                        }
                        finally
                        {
                            isProcessingThread = wasProcessingThread;
                        }
                    });
                    IsPageComplete = result.IsCompleted;
                    PageDone(page);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("Hand processing stopped: " + ex);
                errorFound?.Invoke(this, new ErrorEventArgs(ex, ""));
            }
            finally
            {
                if (Streamer != null)
                {
                    Streamer.State = StreamStates.Stopped;
                }
                Finished();
            }
        }

        /// <summary>
        /// The next hands to process.
        /// </summary>
        protected virtual List<DataHand> NextPage()
        {
            return Streamer.GetNextPage();
        }

        /// <summary>
        /// Called for each parsed hand, on a worker thread.
        /// </summary>
        protected virtual void ProcessHand(Hand hand) { }

        /// <summary>
        /// Called when every hand of a page has been processed.
        /// </summary>
        protected virtual void PageDone(List<DataHand> page) { }

        /// <summary>
        /// Called once when processing ends.
        /// </summary>
        protected virtual void Finished() { }

        /// <summary>
        /// Turns a hand history into a hand, the way the test environment does.
        /// </summary>
        public static Hand Parse(DataHand data, bool isLogging = false)
        {
            MineTable table = MineTable.GetTableFromHandText(data.Text, isLogging);
            if (table.GetType().In(new Type[] { typeof(IPokerMineTable), typeof(MicroGamingMineTable), typeof(MergeMineTable), typeof(BossMineTable), typeof(EverestMineTable) }))
            {
                foreach (TableAction action in table.GetActionSequence(data.Text))
                {
                    table.ProcessAction(action, false);
                }
            }
            else
            {
                foreach (string line in data.Text.Split('\n').Where(l => l.Trim() != ""))
                {
                    table.ProcessLine(line.Trim(), false);
                }
            }
            Hand hand = table.CurrentHand;
            hand.FinalizeHand();
            hand.ID = data.ID;
            hand.Database = data.Database;
            return hand;
        }
    }
}
