// Stand-in for the Amib.Threading SmartThreadPool library, which no package registry serves.
// Only what the project calls: the two constructors, STPStartInfo's bounds and Shutdown.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Amib.Threading
{
    public class STPStartInfo
    {
        private int maxWorkerThreads = SmartThreadPool.DefaultMaxWorkerThreads;
        private int minWorkerThreads = SmartThreadPool.DefaultMinWorkerThreads;

        public int MaxWorkerThreads { get { return maxWorkerThreads; } set { maxWorkerThreads = value; } }
        public int MinWorkerThreads { get { return minWorkerThreads; } set { minWorkerThreads = value; } }
    }

    /// <summary>
    /// Keeps MinWorkerThreads worker threads running, within MaxWorkerThreads, until Shutdown.
    /// </summary>
    public class SmartThreadPool
    {
        public const int DefaultMaxWorkerThreads = 25;
        public const int DefaultMinWorkerThreads = 0;

        private readonly List<Thread> workers = new List<Thread>();
        private readonly ManualResetEvent stopped = new ManualResetEvent(false);

        public SmartThreadPool() : this(new STPStartInfo())
        {
        }

        public SmartThreadPool(STPStartInfo startInfo)
        {
            if (startInfo.MaxWorkerThreads <= 0 || startInfo.MinWorkerThreads < 0 || startInfo.MinWorkerThreads > startInfo.MaxWorkerThreads)
            {
                throw new ArgumentOutOfRangeException("startInfo", "Expected 0 <= MinWorkerThreads <= MaxWorkerThreads and MaxWorkerThreads > 0.");
            }
            for (int i = 0; i < startInfo.MinWorkerThreads; i++)
            {
                Thread worker = new Thread(delegate() { stopped.WaitOne(); });
                worker.IsBackground = true;
                worker.Start();
                workers.Add(worker);
            }
        }

        /// <summary>
        /// Stops every worker thread and waits for each to end.
        /// </summary>
        public void Shutdown()
        {
            stopped.Set();
            foreach (Thread worker in workers)
            {
                worker.Join();
            }
            workers.Clear();
        }
    }
}

namespace Amib.Threading.Internal
{
    // ThreadPoolConfiguration imports this namespace; a namespace exists in an assembly only
    // through a type.
    internal static class WorkerThreads
    {
    }
}
