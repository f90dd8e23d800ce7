using System;

namespace RennoRio.Business
{
    /// <summary>
    /// Carries one log or error message.
    /// </summary>
    public class GlobalLogEventArgs : EventArgs
    {
        public string Contents { get; private set; }

        public GlobalLogEventArgs(string contents)
        {
            Contents = contents;
        }
    }
}
