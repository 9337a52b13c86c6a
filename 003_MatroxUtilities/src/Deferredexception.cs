using System;

namespace Matrox.Utilities
{
    // A DeferredException is an exception that occured in the past, and has been deferred to the future. Typically, the newer callstack is logged as the inner exception.
    [Serializable]
    public class DeferredException : Exception
    {
       /// <summary>
       /// The earlier exception is kept as the inner exception, so its own stack trace stays with
       /// it.
       /// </summary>
       public DeferredException(Exception ex) : base("The inner exception was deferred in time", ex) { }
    }
}
