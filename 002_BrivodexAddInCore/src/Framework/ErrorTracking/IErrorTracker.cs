/*
 * Declares one call that hands a caught exception to error tracking.
 */
namespace Brivodex.AddIn.Core.Framework.ErrorTracking
{
    using System;

    public interface IErrorTracker
    {
        void Track(Exception e);
    }
}
