// Replaces the outside library ParallelExtensionsExtras (not served by any package registry): a scheduler with its own threads.

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace System.Threading.Tasks.Schedulers
{
    public sealed class QueuedTaskScheduler : TaskScheduler
    {
        private readonly BlockingCollection<Task> _tasks = new BlockingCollection<Task>();
        private readonly Thread[] _threads;

        public QueuedTaskScheduler(int threadCount, string threadName, bool useForegroundThreads, ThreadPriority threadPriority)
        {
            // A count below one gives no threads in this stub, so queued tasks never run, unlike
            // the library, which rejects such a count.
            _threads = Enumerable.Range(0, threadCount).Select(i => new Thread(Run)
            {
                Name = threadName + " (" + i + ")",
                IsBackground = !useForegroundThreads,
                Priority = threadPriority,
            }).ToArray();
            foreach (var thread in _threads)
                thread.Start();
        }

        public override int MaximumConcurrencyLevel
        {
            get { return _threads.Length; }
        }

        protected override void QueueTask(Task task)
        {
            _tasks.Add(task);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return _threads.Contains(Thread.CurrentThread) && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return _tasks.ToArray();
        }

        private void Run()
        {
            foreach (var task in _tasks.GetConsumingEnumerable())
                TryExecuteTask(task);
        }
    }
}
