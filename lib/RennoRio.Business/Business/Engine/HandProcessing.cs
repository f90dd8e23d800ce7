using System;
using System.Collections.Generic;
using RennoRio.Business.Database;

namespace RennoRio.Business
{
    /// <summary>
    /// Where a hand streamer stands.
    /// </summary>
    public enum StreamStates
    {
        Stopped,
        Streaming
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
    /// Reads the hands of the databases in order, from where the last run stopped, within the
    /// user's filters.
    /// </summary>
    public class DatabaseHandStreamer
    {
        public StreamStates State { get; protected set; }
        public List<AbstractPostgre> Databases { get; protected set; }
        public bool IsPersistenceRequired { get; protected set; }

        public DatabaseHandStreamer(List<AbstractPostgre> databases, bool isTribbles, bool isProcessedHands, bool useFilters, bool includeTournaments, bool includeCash,
            bool isHoldem, bool isOmaha, List<Sites> allowedSites, List<decimal> allowedStakes, DateTime minimumDate, DateTime maximumDate, bool isPersistenceRequired)
        {
            throw new NotImplementedException("Hand streaming comes with step 5 of 7");
        }

        public DataHand GetNextHand()
        {
            throw new NotImplementedException("Hand streaming comes with step 5 of 7");
        }
    }

    /// <summary>
    /// Streams hands from the databases and parses them on several threads.
    /// </summary>
    public class HandProcessor
    {
        public event EventHandler<HandReadyEventArgs> handReady;
        public event EventHandler<ErrorEventArgs> errorFound;

        public double HandsPerSecond { get; protected set; }
        public double PercentComplete { get; protected set; }

        protected HandProcessor() { }

        public HandProcessor(int threadCount, bool isProcessedHands, List<AbstractPostgre> databases, bool isTribbles, bool isUnprocessedOnly, bool useFilters,
            bool includeTournaments, bool includeCash, bool isHoldem, bool isOmaha, List<Sites> allowedSites, List<decimal> allowedStakes, DateTime minimumDate, DateTime maximumDate, bool isPersistenceRequired)
        {
            throw new NotImplementedException("Hand processing comes with step 5 of 7");
        }

        public virtual void Start()
        {
            throw new NotImplementedException("Hand processing comes with step 5 of 7");
        }

        public virtual void Stop()
        {
            throw new NotImplementedException("Hand processing comes with step 5 of 7");
        }

        protected void OnHandReady(Hand hand) { handReady?.Invoke(this, new HandReadyEventArgs(hand)); }
        protected void OnErrorFound(Exception error, string hand) { errorFound?.Invoke(this, new ErrorEventArgs(error, hand)); }
    }
}
