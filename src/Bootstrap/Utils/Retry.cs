/*
 * Runs work repeatedly until it succeeds or the attempt budget is spent, waiting longer after each
 * failure. Both Do overloads pass their work to DoInternal. The Action form counts any run without
 * an exception as success. The Func<bool> form also retries on a false result unless
 * retryOnlyOnException is set. The last caught exception comes back through the ref parameter, and
 * repeated identical exceptions are logged in full only once.
 */
using System;
using System.Threading;
using JetBrains.Annotations;
using Quaretix.Installer.Extensions;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Bootstrap.Utils
{
    /// <summary>
    /// Class Retry.
    /// </summary>
    public static class Retry
    {
        //-------------------------------------------------------------------------
        /// <summary>
        /// Class NoException
        /// </summary>
        /// <seealso cref="Exception" />
        //-------------------------------------------------------------------------
        public class NoException : Exception
        {
            //-------------------------------------------------------------------------
            public NoException()
            {
            }
        }

        /// <summary>
        /// Do as an action predicate, taking the preferred number of attempts and
        /// the interval between attempts as parameters.
        /// </summary>
        /// <param name="work">The work.</param>
        /// <param name="latestException">The latest exception.</param>
        /// <param name="attempts">The attempts.</param>
        /// <param name="interval">The interval.</param>
        /// <param name="retryOnlyOnException">if set to <c>true</c> [retry only on exception].</param>
        // https://stackoverflow.com/questions/1563191/cleanest-way-to-write-retry-logic
        //-------------------------------------------------------------------------
        public static bool Do([NotNull]Action work, [CanBeNull] ref Exception latestException, int attempts = 3, int interval = 500, bool retryOnlyOnException = false) 
                                    => DoInternal(() => { work(); return true; }, ref latestException, attempts, interval, retryOnlyOnException); 


        //-------------------------------------------------------------------------
        public static bool Do([NotNull]Func<bool> work, [CanBeNull] ref Exception latestException, int attempts = 3, int interval = 500, bool retryOnlyOnException = false)
                                    => DoInternal(() => work(), ref latestException, attempts, interval, retryOnlyOnException);


        //-------------------------------------------------------------------------
        private static bool DoInternal([NotNull] Func<bool> work, [CanBeNull] ref Exception latestException, int attempts = 3, int interval = 500, bool retryOnlyOnException = false)
        {
            // Passing a NoException in asks for the last exception to be logged again if every run
            // fails. Any other incoming value is only checked here and then overwritten.
            bool latestExceptionClearAllowed = latestException is NoException;
            bool res = false;
            latestException = null;
            int latestExceptionId = 0;

            if (attempts < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(attempts));
            }            

            // we want 3 RETRIES i.e. 4 attempts in total by default
            var counter = attempts;
            // With attempts = 3 the counter goes 3, 2, 1, 0, -1, so work runs four times. The
            // waits between runs are 1, 2 and 3 times interval: 500, 1000 and 1500 ms by default,
            // with none after the last run.
            do
            {
                try
                {
                    res = work();                    
                    // With retryOnlyOnException, a false result also ends the loop at once, so
                    // only exceptions lead to another run.
                    if ((retryOnlyOnException) || (res))
                    {
                        // no further retry required
                        latestException = null;
                        // stop condition                        
                        break;
                    }                                        
                }
                // IMPORTANT! never catch ThreadAbortException while doing retries !!            
                catch (ThreadAbortException)
                {
                    // This is rethrown before the general catch so an aborted thread is not
                    // counted as a failed attempt, logged or put to sleep.
                    throw;
                }
                catch (Exception ex)
                {
                    // The identifier is compared with the previous attempt's, so a series of
                    // identical exceptions is logged in full once and afterwards only as a short
                    // warning.
                    int newHashCode = ex.GetUniqueIdentifier();
                    latestException = ex;                    
                    if (newHashCode != latestExceptionId)
                    {
                        ex.Log(true, false);
                    }
                    else
                    {
                        // The counter has not been decremented yet, so the delay shown equals the
                        // coming sleep, e.g. 1000 ms after the second of four default runs. After
                        // the last run the suffix is empty.
                        Logger.Log(
                            $"Same exception thrown. {((counter-1 >= 0) ? $"Next atempt in {(attempts - (counter - 1)) * interval} ms" : "")}", "BOOT",
                            Logger.Level.Warning);
                    }


                    latestExceptionId = newHashCode;
                }

                counter--;
                // wait between retries
                if (counter >= 0)
                {
                    Thread.Sleep((attempts - counter) * interval);
                }
            }
            while (counter >= 0);

            // final cleanup
            if (!res)
            {
                // latestException may come from an earlier run even if later runs only returned
                // false, since it is cleared only when the loop breaks.
                if ((latestException != null) && (latestExceptionClearAllowed))
                {
                    latestException.Log();
                }
                else
                {
                    // After a full loop the counter is -1, so the message reports attempts + 1
                    // runs, e.g. 4 with the defaults.
                    if (!retryOnlyOnException)
                        Logger.Log($"Retry.Do() failed after {attempts - counter} attempts", "BOOT", Logger.Level.Info);
                }
            }

            return res;
        }
    }
}
