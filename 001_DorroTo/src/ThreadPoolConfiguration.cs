/*
 * Owns one SmartThreadPool. CreatePool builds it from app settings, PoolInstance hands it out and
 * is null until CreatePool has run, and DestroyPool shuts it down. Call DestroyPool before another
 * CreatePool, because CreatePool overwrites the field without shutting down the pool it replaces.
 */
using System;
using log4net;
using log4net.Appender;
using log4net.Layout;
using Amib.Threading;
using Amib.Threading.Internal;
using System.Configuration;

namespace DorroTo
{
    /// <summary>
    /// Summary description for ThreadPoolConfiguraion.
    /// </summary>
    public class ThreadPoolConfiguration
    {
        #region declarations

        private SmartThreadPool smartThreadPool = null;
        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(ThreadPoolConfiguration));

        #endregion

        #region public methods

        /// <summary>
        /// Reads the pool bounds from MaxWorkerThreads and MinWorkerThreads; a missing or bad value
        /// falls back to the library defaults.
        /// </summary>
        public void CreatePool()
        {
            int maxWorkerThreads = 0;
            int minWorkerThreads = 0;
            try
            {
                // A missing setting makes int.Parse throw on null, and a non-numeric one throws
                // FormatException. Either way both bounds are reset to 0, even if the first one
                // parsed.
                maxWorkerThreads = int.Parse(System.Configuration.ConfigurationManager.AppSettings["MaxWorkerThreads"]);
                minWorkerThreads = int.Parse(System.Configuration.ConfigurationManager.AppSettings["MinWorkerThreads"]);
            }
            catch (Exception)
            {
                maxWorkerThreads = 0;
                minWorkerThreads = 0;
            }
            try
            {
                log.Debug("Max Worker Thread : " + maxWorkerThreads);
                log.Debug("Min Worker Thread : " + minWorkerThreads);
                STPStartInfo stpStartInfo = new STPStartInfo();
                stpStartInfo.MaxWorkerThreads = maxWorkerThreads;
                stpStartInfo.MinWorkerThreads = minWorkerThreads;
                // Custom bounds are used only when both are above zero; for example, Max 10 with
                // Min 0 still gives a default pool.
                if (maxWorkerThreads > 0 && minWorkerThreads > 0)
                {
                    smartThreadPool = new SmartThreadPool(stpStartInfo);
                }
                else 
                {
                    smartThreadPool = new SmartThreadPool();
                }
            }
            catch (Exception ex)
            {
                // If the configured pool cannot be built, the error is logged at Debug level and a
                // default pool is used, so PoolInstance is not left null.
                log.Debug("Error in CreateSmartThread Method : ", ex);
                smartThreadPool = new SmartThreadPool();
            }

        }

        public void DestroyPool()
        {
            // DestroyPool leaves the field set, so PoolInstance still returns the shut-down pool
            // afterward.
            if (!object.ReferenceEquals(this.smartThreadPool, null))
            {
                try
                {
                    smartThreadPool.Shutdown();
                }
                catch(Exception e)
                {
                    log.Error(e);
                }
            }
        }

        #endregion

        #region Accessors

        public SmartThreadPool PoolInstance
        {
            get { return this.smartThreadPool; }
        }
        #endregion

    }
}
