using System;

namespace RennoRio.Business
{
    /// <summary>
    /// An error caused by the user's input or environment: shown to the user as its message,
    /// without the error window.
    /// </summary>
    public class NonFatalException : Exception
    {
        public NonFatalException(string message) : base(message) { }
    }
}
