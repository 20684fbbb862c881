/*
 * Base for data sources that pass received frames to a single background thread, which raises
 * OnDataReceived for each queued item in arrival order. Subclasses call AddData from their own
 * threads, which puts the item into a locked queue and signals an auto-reset handle to wake the
 * worker. Initialise starts that worker thread. Shutdown sets the quit flag, wakes the worker and
 * waits up to two seconds for it to end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Dashboard
{
    public abstract class DataCollect
    {
        public delegate void OnDataReceivedDelegate(byte[] data, float frequency, int errorCount, System.DateTime receivedTime);

        Thread worker = null;
        /// <summary>
        /// Set by Shutdown and read by the worker without a lock; the worker checks it only at the
        /// start of each loop pass.
        /// </summary>
        bool quit = false;

        private Queue<WorkItem> workQueue = new Queue<WorkItem>();
        /// <summary>
        /// Auto-reset means one Set releases one wait, so several AddData calls made before the
        /// worker waits collapse into a single wake. The worker still takes every item, one per
        /// pass, and waits only when the queue is empty.
        /// </summary>
        private EventWaitHandle workToDo = new EventWaitHandle(false, EventResetMode.AutoReset);

        public event OnDataReceivedDelegate OnDataReceived;

        public virtual bool Initialise()
        {
            worker = new Thread(DoWork);
            worker.Start();

            return true;
        }

        /// <summary>
        /// The devices are not used here; this starts the worker exactly as the parameterless
        /// overload does.
        /// </summary>
        public virtual bool Initialise(AudioDevice inputDevice, AudioDevice outputDevice)
        {
            return this.Initialise();
        }

        public virtual bool Initialise(string fileName)
        {
            return this.Initialise();
        }

        public virtual bool Shutdown()
        {
            quit = true;
            workToDo.Set();

            // True when no worker was started or when it ended within 2000 ms; false means the
            // thread is still running.
            return worker == null || worker.Join(2000);
        }

        protected void AddData(byte[] data, float frequency, int errorCount, System.DateTime receivedTime)
        {
            lock (workQueue)
            {
                workQueue.Enqueue(new WorkItem(data, frequency, errorCount, receivedTime));
                workToDo.Set();
            }
        }

        protected void AddData(byte[] data, float frequency, int errorCount)
        {
            lock (workQueue)
            {
                // This overload stamps local time at the moment of queuing.
                workQueue.Enqueue(new WorkItem(data, frequency, errorCount, System.DateTime.Now));
                workToDo.Set();
            }
        }

        private void DoWork()
        {
            WorkItem workItem = null;
            while (!quit)
            {
                // take an item from the work queue
                lock (workQueue)
                {
                    if (workQueue.Count() > 0)
                        workItem = workQueue.Dequeue();
                    else
                        workItem = null;
                }

                // With no handler attached, the item already taken from the queue is dropped and
                // the loop waits, so data that arrives before anyone subscribes is lost.
                if (workItem != null && OnDataReceived != null)
                {
                    OnDataReceived(workItem.Data, workItem.Frequency, workItem.ErrorCount, workItem.ReceivedTime);
                } 
                else
                {
                    // we don't have any work to do so just wait a bit before checking again
                    workToDo.WaitOne(5000);
                }
            }
        }

        /// <summary>
        /// Holds the arguments of one AddData call until the worker passes them to handlers; the
        /// byte array is stored by reference.
        /// </summary>
        private class WorkItem
        {
            public byte[] Data;
            public float Frequency;
            public int ErrorCount;
            public System.DateTime ReceivedTime;

            public WorkItem(byte[] data, float frequency, int errorCount, System.DateTime receivedTime)
            {
                this.Data = data;
                this.Frequency = frequency;
                this.ErrorCount = errorCount;
                this.ReceivedTime = receivedTime;
            }
        }
    }
}
