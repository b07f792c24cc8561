using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace SolvoTix
{
	public class CAsyncThread
	{
		public event ErrorEventHandler ErrorEvent;
		/// <summary> Called once when the task queue is empty.</summary>
		public event Action QueueEmptyEventOnce
		{
			add
			{
				queueEmptyEventOnce += value;
				// Wakes the worker so a handler added while the queue is already empty runs
				// without a new task.
				PulseThread();
			}
			remove
			{
				queueEmptyEventOnce -= value;
				PulseThread();
			}
		}
		private event Action queueEmptyEventOnce;

		public double AverageTaskTime { get { return -1; } }

		public double MaximumTaskTime { get { return -1; } }

		public double QueueSize
		{
			get
			{
				lock (asyncThreadQueue)
				{
					return asyncThreadQueue.Count;
				}
			}
		}

		public void StartAsyncThread()
		{
			asyncThreadRunning = true;
			Thread thread = new Thread(ThreadUpdate);
			thread.Name = "AsyncWorker";
			thread.Start();
		}

		public void StopAsyncThread()
		{
			asyncThreadRunning = false;
			PulseThread();
		}

		public void Enqueue(Action pAction)
		{
			Enqueue(actionInvoker, pAction);
		}

		public void Enqueue(WaitCallback pTask, object pArgs = null)
		{
			lock (asyncThreadQueue)
			{
				asyncThreadQueue.Enqueue(new TaskInfo(pTask, pArgs));
				Monitor.PulseAll(asyncThreadQueue);
			}
		}

		private readonly WaitCallback actionInvoker = delegate (object action) { (action as Action)(); };

		private readonly Queue<TaskInfo> asyncThreadQueue = new Queue<TaskInfo>();
		private bool asyncThreadRunning;

		private void ThreadUpdate()
		{
			while (true)
			{
				//Protect the queue
				TaskInfo taskInfo;
				lock (asyncThreadQueue)
				{
					//Wait for tasks or exit signal
					while (true)
					{
						if (asyncThreadQueue.Count > 0)
						{
							taskInfo = asyncThreadQueue.Dequeue();
							break;
						}
						else if (queueEmptyEventOnce != null)
						{
							// The handler is copied and cleared before the call, so each
							// subscriber runs once and a handler that subscribes again waits for
							// the next time the queue is empty. It runs as a task, outside the
							// lock, so a handler that throws is caught as a task is.
							Action queueEmpty = queueEmptyEventOnce;
							queueEmptyEventOnce = null;
							taskInfo = new TaskInfo(actionInvoker, queueEmpty);
							break;
						}

						// Checked before waiting too, so a stop sent while a task ran is not missed.
						if (!asyncThreadRunning)
							return;
						Monitor.Wait(asyncThreadQueue);
						if (!asyncThreadRunning)
							return;
					}
				} //No more queue
				// The task runs outside the lock, so Enqueue is not blocked while it runs.
				try
				{
					taskInfo.Invoke();
				}
				// Note: It is important that any code that can throw is here and NOT inside of any monitor to avoid nesting
				catch (Exception e)
				{
					CDebug.LogError(e.Message + "\n" + e.StackTrace);
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new ErrorEventArgs(e));
					}
				}
			}
		}

		private void PulseThread()
		{
			lock (asyncThreadQueue)
			{
				Monitor.PulseAll(asyncThreadQueue);
			}
		}

		private struct TaskInfo
		{
			private readonly WaitCallback callback;
			private readonly object args;

			public TaskInfo(WaitCallback pTask, object pArgs = null)
			{
				callback = pTask;
				args = pArgs;
			}

			public void Invoke()
			{
				callback(args);
			}
		}

		public void ResetStats()
		{
		}
	}
}
