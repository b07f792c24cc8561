/*
 * Passes actions between Unity's main thread and one CAsyncThread. Awake records the main thread
 * id. InvokeMain runs an action at once on that thread, or queues it under a lock for Update to
 * drain. InvokeAsync does the reverse, queuing to the async thread from the main thread and
 * running inline elsewhere. StartAsyncThread must run before any async enqueue.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace SolvoTix {

	//Usage: 
	// in code: CSingleton<CThreadController>.Instance.InvokeMain(() => callMethod());
	// or: 	CSingleton<CThreadController>.Instance.InvokeAsync(() => callMethod());
	public class CThreadController : MonoBehaviour {

		public CAsyncThread asyncThread {get;private set;}

		/// <summary>
		/// Before Awake, mainThreadId is 0, which no managed thread id matches.
		/// </summary>
		public bool inMainThread {
			get { return Thread.CurrentThread.ManagedThreadId == mainThreadId; }
		}

		private int mainThreadId;
		private readonly Queue<Action> mainThreadQueue = new Queue<Action>();
		
		void Awake() {
			mainThreadId = Thread.CurrentThread.ManagedThreadId;
		}

		/// <summary>
		/// Creates the worker once, restarts the same instance on later calls, and returns this for
		/// chaining.
		/// </summary>
		public CThreadController StartAsyncThread() {
			if (asyncThread == null) {
				asyncThread = new CAsyncThread();
			}
			asyncThread.StartAsyncThread();
			return this;
		}

		public CThreadController StopAsyncThread() {
			if (asyncThread != null) {
				asyncThread.StopAsyncThread();
			}
			return this;
		}

		/// <summary>
		/// The lock is held only for each dequeue. Actions can therefore queue more work, and that
		/// work runs this same frame. A throwing action is logged and the remaining actions still
		/// run.
		/// </summary>
		private void Update() {
			while (true) {
				Action vAction;
				lock (mainThreadQueue) {
					if (mainThreadQueue.Count == 0) {
						break;
					}
					vAction = mainThreadQueue.Dequeue();
				}
				try {
					vAction();
				}
				catch (Exception vEx) {
					CDebug.LogError(vEx.Message + "\n" + vEx.StackTrace);
				}
			}
		}

		public void InvokeMain(Action pAction) {
			if (inMainThread) {
				pAction();
				return;
			}
			AddToMainThread(pAction);
		}
		public void InvokeAsync(Action pAction) {
			if (inMainThread) {
				asyncThread.Enqueue(pAction);
				return;
			}
			pAction();
		}

		public void InvokeAsync(WaitCallback pTask, object pArgs = null) {
			if (inMainThread) {
				asyncThread.Enqueue(pTask, pArgs);
				return;
			}
			pTask(pArgs);
		}

		public void AddToMainThread(Action pAction) {
			lock (mainThreadQueue) {
				mainThreadQueue.Enqueue(pAction);
			}
		}

		public void AddToAsyncThread(Action pAction) {
			asyncThread.Enqueue(pAction);
		}
		public void AddToAsyncThread(WaitCallback pTask, object pArgs = null) {
			asyncThread.Enqueue(pTask, pArgs);
		}
	}
}
