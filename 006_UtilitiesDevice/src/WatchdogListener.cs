using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Utilities.Device
{
	/// <summary>
	/// Answers the watchdog of a monitored process.
	/// Speaks the watchdog's named-event protocol: an alive request is answered with a life sign
	/// when the process says it is alive, a stop request runs the cleanup and ends Run.
	/// </summary>
	public class WatchdogListener
	{
		#region Private data members

		private const string EventNamePrefix = "Solvitra.Watchdog.";

		private readonly Func<bool> onCleanup;
		private readonly Func<bool> onIsAlive;

		private readonly EventWaitHandle aliveRequestWaitHandle;
		private readonly EventWaitHandle lifeSignWaitHandle;
		private readonly EventWaitHandle stopProcessWaitHandle;
		private readonly EventWaitHandle cleanupDoneWaitHandle;

		#endregion // Private data members
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="WatchdogListener"/> class for a process that has
		/// nothing to clean up. The process is named after its executable file.
		/// </summary>
		/// <param name="onIsAlive">Tells if the process is alive.</param>
		public WatchdogListener(Func<bool> onIsAlive)
			: this(Path.GetFileName(Assembly.GetEntryAssembly().Location), null, onIsAlive)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WatchdogListener"/> class.
		/// </summary>
		/// <param name="processName">Name of the process, as the watchdog settings name it (MonitoredProcessName).</param>
		/// <param name="onCleanup">Called when the watchdog stops the process.</param>
		/// <param name="onIsAlive">Tells if the process is alive.</param>
		public WatchdogListener(string processName, Func<bool> onCleanup, Func<bool> onIsAlive)
		{
			this.onCleanup = onCleanup;
			this.onIsAlive = onIsAlive;

			this.aliveRequestWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, EventNamePrefix + "AliveRequest." + processName);
			this.lifeSignWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, EventNamePrefix + "LifeSign." + processName);
			this.stopProcessWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, EventNamePrefix + "StopProcess." + processName);
			this.cleanupDoneWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, EventNamePrefix + "CleanupDone." + processName);
		}

		#endregion // Constructor
		#region Methods

		/// <summary>
		/// Answers the watchdog until it stops the process. Blocks.
		/// </summary>
		public void Run()
		{
			// The stop request comes first, so it wins over an alive request set at the same time.
			WaitHandle[] handles = new WaitHandle[] { this.stopProcessWaitHandle, this.aliveRequestWaitHandle };

			while (WaitHandle.WaitAny(handles) != 0)
			{
				this.aliveRequestWaitHandle.Reset();

				if (this.onIsAlive())
				{
					this.lifeSignWaitHandle.Set();
				}
			}

			if (this.onCleanup != null)
			{
				this.onCleanup();
			}

			this.cleanupDoneWaitHandle.Set();
		}

		#endregion // Methods
	}
}
