using System;

namespace CALVERA.Errors
{
    /// <summary>
    /// An exception that carries the error to show the user in their language.
    /// </summary>
    public class LocalizableException : Exception
    {
        public LocalizableException(ELocalizableError error) : base(error.ToString())
        {
            Error = error;
        }

        public ELocalizableError Error { get; private set; }
    }
}
