/*
 * Runs queued WorkThreadFun items on a fixed set of threads, three by default. Each thread polls a
 * concurrent queue and sleeps 50 ms when it is empty. Nothing runs until Start is called. Stop
 * lets the threads finish the queue before they exit.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace WSocke2
{
    public  class WThread
    {
        private   List<Thread> ListWorkThread { get; set; }
        private  ConcurrentQueue<WorkThreadFun> QueueWork { get; set; }
        
        private bool stopflag { get; set; }
        public WThread(int threadsum = 3)
        {

            ListWorkThread = new List<Thread>();
            for (var i = 0; i < threadsum; i++)
                ListWorkThread.Add(new Thread(Work));
            stopflag = false;

            QueueWork = new ConcurrentQueue<WorkThreadFun>();
        }

        public  void Work()
        {
            while (true)
            {
                // A thread exits only once stop is requested and the queue is empty, so work
                // queued before Stop still runs.
                if (stopflag&& QueueWork.Count==0) return;
                WorkThreadFun ms;
                if (QueueWork.TryDequeue(out ms))
                {
                    ms.workcall(ms.Sc, ms.Mh, ms.Buffer);
                }
                else
                {
                    Thread.Sleep(50);
                }
            }
        }

        public  void Start()
        {
            foreach (var workThread in ListWorkThread)
            {
                workThread.Start();
            }
        }
        public  void AddWork( WorkThreadFun ac)
        {
            
            QueueWork.Enqueue(ac);
           
        }

        public  void Stop()
        {
            stopflag = true;
            // Stop waits only 100 ms; it does not wait for the threads to end.
            Thread.Sleep(100);
        }
        
    }
}
