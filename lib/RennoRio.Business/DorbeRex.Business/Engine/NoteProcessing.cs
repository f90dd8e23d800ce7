using System;
using System.Collections.Generic;
using RennoRio.Business;
using RennoRio.Business.Database;

namespace DorbeRex.Business
{
    /// <summary>
    /// The notes a hand gave.
    /// </summary>
    public class NotesFoundEventArgs : EventArgs
    {
        public Hand Hand { get; private set; }
        public List<NoteDetails> Notes { get; private set; }
        public NotesFoundEventArgs(Hand hand, List<NoteDetails> notes) { Hand = hand; Notes = notes; }
    }

    /// <summary>
    /// A note of the live session, for the caddy report.
    /// </summary>
    public class CaddyReportEventArgs : EventArgs
    {
        public Hand Hand { get; private set; }
        public NoteDetails Note { get; private set; }
        public string PlayerName { get; private set; }
        public CaddyReportEventArgs(Hand hand, NoteDetails note, string playerName) { Hand = hand; Note = note; PlayerName = playerName; }
    }

    /// <summary>
    /// Evaluates definitions on the hands a hand processor reads and reports the notes found.
    /// </summary>
    public class NoteProcessor : HandProcessor
    {
        public event EventHandler<NotesFoundEventArgs> handProcessed;
        public event EventHandler<NotesFoundEventArgs> notesFound;

        public List<ReadDescription> Definitions { get; protected set; }

        /// <summary>
        /// True when the processor only seeks hands and writes no notes.
        /// </summary>
        public bool IsSeek { get; set; }

        public long TotalHandsProcessed { get; protected set; }

        protected void OnHandProcessed(Hand hand, List<NoteDetails> notes) { handProcessed?.Invoke(this, new NotesFoundEventArgs(hand, notes)); }
        protected void OnNotesFound(Hand hand, List<NoteDetails> notes) { notesFound?.Invoke(this, new NotesFoundEventArgs(hand, notes)); }
    }

    /// <summary>
    /// Makes notes from the hands of the databases (or of hand history files) and writes them.
    /// </summary>
    public class NoteTaker : NoteProcessor
    {
        public DatabaseHandStreamer Streamer { get; protected set; }
        public string LongStatus { get; protected set; }
        public int ThreadCount { get; set; }
    }
}
