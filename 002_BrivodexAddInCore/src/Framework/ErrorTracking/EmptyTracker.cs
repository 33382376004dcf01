/*
 * Error tracker that discards every exception passed to it.
 */
namespace Brivodex.AddIn.Core.Framework.ErrorTracking
{
    using System;

    public class EmptyTracker : IErrorTracker
    {
        public void Track(Exception e)
        {
        }
    }
}
