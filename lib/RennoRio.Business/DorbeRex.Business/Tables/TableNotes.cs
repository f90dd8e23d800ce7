using System;
using System.Collections.Generic;
using System.Linq;
using RennoRio.Business;

namespace DorbeRex.Business.Tables
{
    /// <summary>
    /// For each table played in the session, from when its notes are shown: all notes, the whole
    /// session at the table, or since a moment.
    /// </summary>
    public class SessionNotes
    {
        private readonly Dictionary<string, DateTime> sessionStarts = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, DateTime> since = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, string> descriptions = new Dictionary<string, string>();

        /// <summary>
        /// Each table with the description of what is shown for it.
        /// </summary>
        public List<KeyValuePair<string, string>> TableSessionStates
        {
            get { lock (since) { return sessionStarts.Keys.OrderBy(t => t).Select(t => new KeyValuePair<string, string>(t, descriptions.TryGetValue(t, out string d) ? d : "Entire Session")).ToList(); } }
        }

        /// <summary>
        /// Records a hand played at a table; the first one starts the table's session.
        /// </summary>
        public void SeenTable(string tableName, DateTime time)
        {
            lock (since)
            {
                if (!sessionStarts.ContainsKey(tableName))
                {
                    sessionStarts[tableName] = time;
                }
            }
        }

        /// <summary>
        /// From when the notes of a table are shown (DateTime.MinValue: all).
        /// </summary>
        public DateTime GetSince(string tableName)
        {
            lock (since)
            {
                return since.TryGetValue(tableName ?? "", out DateTime time) ? time : sessionStarts.TryGetValue(tableName ?? "", out time) ? time : DateTime.MinValue;
            }
        }

        public void ClearTableSessionNotes() { ForAll(ClearTableSessionNotes); }
        public void ClearTableSessionNotes(string tableName) { Set(tableName, DateTime.Now, "Since " + DateTime.Now.ToShortTimeString()); }
        public void EntireTableSession() { ForAll(EntireTableSession); }
        public void EntireTableSession(string tableName) { lock (since) { since.Remove(tableName); descriptions.Remove(tableName); } }
        public void LastTableMinutes(int minutes) { ForAll(t => LastTableMinutes(t, minutes)); }
        public void LastTableMinutes(string tableName, int minutes) { Set(tableName, DateTime.Now.AddMinutes(-minutes), "Since " + minutes + " Minutes"); }
        public void SetAllNotes() { ForAll(SetAllNotes); }
        public void SetAllNotes(string tableName) { Set(tableName, DateTime.MinValue, "All Notes"); }

        private void Set(string tableName, DateTime time, string description)
        {
            lock (since)
            {
                since[tableName] = time;
                descriptions[tableName] = description;
            }
        }

        private void ForAll(Action<string> action)
        {
            List<string> tables;
            lock (since)
            {
                tables = sessionStarts.Keys.ToList();
            }
            tables.ForEach(action);
        }
    }

    /// <summary>
    /// The notes earned in the hands being played now (the "cyborg" notes), by table.
    /// </summary>
    public class CyborgNotes
    {
        private readonly List<Tuple<string, NoteDetails, DateTime>> notes = new List<Tuple<string, NoteDetails, DateTime>>();

        /// <summary>
        /// Keeps a note earned at a table in a hand played at that time.
        /// </summary>
        public void Add(string tableName, NoteDetails note, DateTime time)
        {
            lock (notes)
            {
                notes.Add(Tuple.Create(tableName, note, time));
            }
        }

        /// <summary>
        /// The notes earned at a table in this session, in hands played since that time.
        /// </summary>
        public List<NoteDetails> GetNotes(string tableName, DateTime since)
        {
            lock (notes)
            {
                return notes.Where(n => n.Item1 == tableName && n.Item3 >= since).Select(n => n.Item2).ToList();
            }
        }

        public void ClearAllCyborgNotes()
        {
            lock (notes)
            {
                notes.Clear();
            }
        }
    }
}
