using System;
using System.Diagnostics;

namespace Utilities.Device
{
	/// <summary>
	/// Keeps a process alive for its watchdog while it initializes.
	/// Each initialization step is given a time; the process is alive while the current step is
	/// within its time.
	/// </summary>
	public class WatchdogProcessInit
	{
		#region Private data members

		private readonly object syncLock = new object();
		private readonly Stopwatch stepWatch = new Stopwatch();
		private TimeSpan stepTime = TimeSpan.Zero;
		private bool initCompleted;

		#endregion // Private data members
		#region Public properties

		/// <summary>
		/// Gets a value indicating whether the initialization is completed.
		/// </summary>
		/// <value><c>true</c> once Complete was called.</value>
		public bool InitCompleted
		{
			get
			{
				lock (this.syncLock)
				{
					return this.initCompleted;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the current step is within its time.
		/// </summary>
		/// <value><c>true</c> if alive; otherwise, <c>false</c>.</value>
		public bool IsAlive
		{
			get
			{
				lock (this.syncLock)
				{
					return this.stepWatch.Elapsed < this.stepTime;
				}
			}
		}

		#endregion // Public properties
		#region Methods

		/// <summary>
		/// Starts an initialization step.
		/// </summary>
		/// <param name="stepTime">The time the step may take.</param>
		public void StartStep(TimeSpan stepTime)
		{
			lock (this.syncLock)
			{
				this.stepTime = stepTime;
				this.stepWatch.Restart();
			}
		}

		/// <summary>
		/// Marks the initialization as completed.
		/// </summary>
		public void Complete()
		{
			lock (this.syncLock)
			{
				this.initCompleted = true;
			}
		}

		#endregion // Methods
	}
}
