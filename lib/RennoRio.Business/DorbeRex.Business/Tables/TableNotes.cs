using System;
using System.Collections.Generic;
using RennoRio.Business;

namespace DorbeRex.Business.Tables
{
    /// <summary>
    /// The notes made during the current session, per table, for the caddy report.
    /// </summary>
    public class SessionNotes
    {
        public List<KeyValuePair<string, string>> TableSessionStates { get; private set; } = new List<KeyValuePair<string, string>>();

        public void ClearTableSessionNotes() { throw new NotImplementedException("Session notes come with step 5 of 7"); }
        public void ClearTableSessionNotes(string tableName) { throw new NotImplementedException("Session notes come with step 5 of 7"); }
        public void EntireTableSession() { throw new NotImplementedException("Session notes come with step 5 of 7"); }
        public void EntireTableSession(string tableName) { throw new NotImplementedException("Session notes come with step 5 of 7"); }
        public void LastTableMinutes(int minutes) { throw new NotImplementedException("Session notes come with step 5 of 7"); }
        public void LastTableMinutes(string tableName, int minutes) { throw new NotImplementedException("Session notes come with step 5 of 7"); }
        public void SetAllNotes() { throw new NotImplementedException("Session notes come with step 5 of 7"); }
        public void SetAllNotes(string tableName) { throw new NotImplementedException("Session notes come with step 5 of 7"); }
    }

    /// <summary>
    /// The notes of the hands being played now (the "cyborg" notes).
    /// </summary>
    public class CyborgNotes
    {
        public void ClearAllCyborgNotes() { throw new NotImplementedException("Cyborg notes come with step 5 of 7"); }
    }
}
