/*
 * Runs queued work on background threads under a concurrency cap. AddTask queues, StartAll opens
 * the gate, and Next, called after each add, start and completion, launches threads up to the cap.
 * When nothing is queued or running, Next fires AllTaskFinished and closes the gate again, so
 * later tasks need another StartAll.
 */
using System;
using System.Collections.Generic;
using System.Threading;
namespace SpiderLibrary.TaskMgr
{
	/// <summary>
	/// 任务管理：同时最多运行 MaxRunningTaskCount 个线程，全部任务运行完后触发一次 AllTaskFinished
	/// </summary>
	public class TaskManager
	{
		class TaskItem
		{
			public ParameterizedThreadStart Work;
			public object Arg;
			public string Name;
		}

		public int MaxRunningTaskCount = 10;
		public event EventHandler<EventArgs> AllTaskFinished;
		readonly Queue<TaskItem> waiting = new Queue<TaskItem>();
		readonly List<Thread> running = new List<Thread>();
		readonly object sync = new object();
		bool started;

		public void AddTask(ParameterizedThreadStart work, object arg, string taskName)
		{
			lock (sync)
				waiting.Enqueue(new TaskItem { Work = work, Arg = arg, Name = taskName });
			Next();
		}

		public void StartAll()
		{
			lock (sync)
				started = true;
			Next();
		}

		/// <summary>
		/// 丢弃等待的任务并中止运行中的任务，不触发 AllTaskFinished
		/// </summary>
		public void RemoveAll()
		{
			List<Thread> threads;
			lock (sync)
			{
				waiting.Clear();
				threads = new List<Thread>(running);
				running.Clear();
				started = false;
			}
			foreach (Thread t in threads)
				t.Abort();
		}

		void Next()
		{
			bool finished = false;
			lock (sync)
			{
				if (!started)
					return;
				// A cap of 0 or less is treated as 1.
				while (running.Count < Math.Max(1, MaxRunningTaskCount) && waiting.Count > 0)
				{
					TaskItem item = waiting.Dequeue();
					Thread t = null;
					// t is captured by the lambda and assigned before Start, so Run receives its
					// own Thread.
					t = new Thread(() => Run(t, item)) { IsBackground = true, Name = item.Name };
					running.Add(t);
					t.Start();
				}
				// StartAll with an empty queue fires AllTaskFinished at once.
				if (running.Count == 0 && waiting.Count == 0)
				{
					started = false;
					finished = true;
				}
			}
			// Raised outside the lock, on the thread of the last finishing task, so handlers may
			// call AddTask or StartAll.
			if (finished && AllTaskFinished != null)
				AllTaskFinished(this, EventArgs.Empty);
		}

		void Run(Thread self, TaskItem item)
		{
			try
			{
				item.Work(item.Arg);
			}
			catch (ThreadAbortException)
			{
				// An aborted task came from RemoveAll, which already dropped it, so Next is not
				// called.
				return;
			}
			catch (Exception)
			{
			}
			bool mine;
			lock (sync)
				mine = running.Remove(self);
			if (mine)
				Next();
		}
	}
}
