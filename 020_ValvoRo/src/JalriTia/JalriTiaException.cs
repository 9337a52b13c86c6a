/*
 * Exception type carrying a message, optionally wrapping the exception that caused it as
 * InnerException.
 */
using System;

namespace ValvoRo.JalriTia
{
    public class JalriTiaException : Exception
    {
        public JalriTiaException(string message) : base(message)
        {
        }
        public JalriTiaException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
