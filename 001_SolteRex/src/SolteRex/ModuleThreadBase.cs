using System;
using System.Threading;


namespace SolteRex
{
	/// <summary>
	/// A worker thread: the body is OnExecute (or the Action given to the constructor); StopThread
	/// signals EventInterruptThread, which the body sees through WaitEvent, IsRun and the links
	/// it passes the event to. Callback and Finished are delivered on the thread that created the
	/// object when it has a synchronization context (the UI dispatcher), else on the thread pool.
	/// </summary>
	public class ModuleThreadBase
	{
		/// <summary>
		/// Pause between two passes of a polling loop, in milliseconds.
		/// </summary>
		public const int TIMEOUT_DEFAULT = 1000;

		/// <summary>
		/// Interval of the keep-alive of an idle GPRS link, in milliseconds.
		/// </summary>
		public const int TIMEOUT_PING = 60000;

		private readonly string					_name;
		private readonly Action					_execute;
		private readonly SynchronizationContext	_context;
		private Thread							_thread;
		private volatile ModuleThreadState		_threadState;


		public event ModuleThreadDelegate Callback;

		public event ModuleThreadDelegate Finished;


		public ManualResetEvent EventInterruptThread { get; private set; }

		public ModuleThreadState ThreadState
		{
			get { return _threadState; }
		}

		/// <summary>
		/// The thread runs and no stop was asked for.
		/// </summary>
		public bool IsRun
		{
			get { return _thread != null && _thread.IsAlive && _threadState == ModuleThreadState.Runing; }
		}

		/// <summary>
		/// The thread is not running (never started, or ended), so it can be started.
		/// </summary>
		public bool IsStop
		{
			get { return _thread == null || !_thread.IsAlive; }
		}


		public ModuleThreadBase(string name)
		{
			_name = name;
			_context = SynchronizationContext.Current;
			_threadState = ModuleThreadState.Stop;
			EventInterruptThread = new ManualResetEvent(false);
		}


		public ModuleThreadBase(string name, Action execute) : this(name)
		{
			_execute = execute;
		}


		public void StartThread()
		{
			if (!IsStop)
			{
				return;
			}

			EventInterruptThread.Reset();
			_threadState = ModuleThreadState.Runing;
			_thread = new Thread(Run) { Name = _name, IsBackground = true };
			_thread.Start();
		}


		/// <summary>
		/// Asks the thread to stop and returns at once; Finished follows when the body has ended.
		/// </summary>
		public void StopThread()
		{
			if (IsStop)
			{
				return;
			}

			_threadState = ModuleThreadState.Stoping;
			OnSuspendingThread();
			EventInterruptThread.Set();
		}


		/// <summary>
		/// Waits up to ms milliseconds: Break when the thread is asked to stop (also under the
		/// names StopEvent, Interrupted and EventInterrupt), Timeout otherwise.
		/// </summary>
		public ThreadWaitResult WaitEvent(int ms)
		{
			return EventInterruptThread.WaitOne(ms) ? ThreadWaitResult.Break : ThreadWaitResult.Timeout;
		}


		public void RaiseCallbackAsync(object data)
		{
			Deliver(Callback, data);
		}


		protected virtual void OnExecute()
		{
			_execute?.Invoke();
		}


		/// <summary>
		/// Called when a stop is asked for, before the thread is signalled.
		/// </summary>
		protected virtual void OnSuspendingThread()
		{
		}


		private void Run()
		{
			try
			{
				OnExecute();
			}
			catch (Exception ex)
			{
				SLibX.TraceMod(DebugLevel.Error, _name, "Ошибка потока: " + ex.Message);
			}
			finally
			{
				_threadState = ModuleThreadState.Stop;
				Deliver(Finished, null);
			}
		}


		private void Deliver(ModuleThreadDelegate handler, object data)
		{
			if (handler == null)
			{
				return;
			}

			if (_context != null)
			{
				_context.Post(state => handler(this, data), null);
			}
			else
			{
				ThreadPool.QueueUserWorkItem(state => handler(this, data));
			}
		}
	}
}
