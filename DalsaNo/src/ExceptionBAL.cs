using System;
using System.Diagnostics;
using ShuttleQDAL;

namespace DalsaNo
{
    public static class ExceptionBAL
    {
        /// <summary>
        /// Writes one ExceptionLog row for an exception caught in the business layer: the method
        /// that caught it and the class or page it ran in. It is called from catch blocks, so a
        /// failure to log is only traced and never replaces the caller's result.
        /// </summary>
        public static void Exception(Exception ex, string methodName, string addParam)
        {
            try
            {
                ExceptionDAL.Exception(ex.Message, ex.Source, ex.TargetSite?.ToString(), ex.StackTrace, addParam, methodName);
            }
            catch (Exception logError)
            {
                Trace.WriteLine("Exception log failed: " + logError.Message);
            }
        }
    }
}
