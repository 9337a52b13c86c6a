using System.Timers;

namespace Utilities.Device
{
	/// <summary>
	/// Daemon base class.
	/// </summary>
	public class DaemonBase
	{
		#region Public properties

		/// <summary>
		/// Gets the name of the daemon.
		/// </summary>
		/// <value>The name of the daemon.</value>
		public string Name { get; protected set; }

		#endregion // Public properties

		#region Private properties

		/// <summary>
		/// Gets the verify daemon state timer.
		/// </summary>
		/// <value>The verify daemon state timer.</value>
		protected Timer VerifyDaemonStateTimer { get; private set; }

		#endregion // Private properties
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="DaemonBase"/> class.
        /// This constructor use a timer to periodically verify the state of the daemon.
		/// </summary>
		/// <param name="name">daemon name.</param>
        /// <param name="interval">Interval at wich the daemon is checked.</param>
		public DaemonBase(string name, int interval)
		{
			this.Name = name;

			// Instanciate and set the daemon verification timer
			this.VerifyDaemonStateTimer = new Timer();
			// The interval is in milliseconds and has to be greater than zero, or setting the
			// Timer interval throws.
			this.VerifyDaemonStateTimer.Interval = interval;
			// Enabling the timer here starts it ticking, but no Elapsed handler is attached in
			// this class. Subclasses have to hook ElapsedTimerCallback up themselves.
			this.VerifyDaemonStateTimer.Enabled = true;
			// With AutoReset on, the check keeps repeating at every interval instead of firing
			// only once.
			this.VerifyDaemonStateTimer.AutoReset = true;
		}

		#endregion // Constructor
		#region Methods

		/// <summary>
		/// Starts the daemon. If returns false, the start failed.
		/// </summary>
		/// <returns><c>true</c>, if daemon is started, <c>false</c> otherwise.</returns>
		public virtual bool StartDaemon()
		{
			// The base does nothing and reports success, so subclasses that don't override this
			// one always say they started.
			return true;
		}

		/// <summary>
		/// Stops the daemon. If returns false, the stop failed.
		/// </summary>
		/// <returns><c>true</c>, if daemon is stopped, <c>false</c> otherwise.</returns>
		public virtual bool StopDaemon()
		{
			return true;
		}

		/// <summary>
		/// Verifies the daemon state.
		/// If daemon is not running, a restart attempt will be done.
		/// </summary>
		/// <returns><c>true</c>, if daemon is still running, <c>false</c> if not.</returns>
		public virtual bool VerifyDaemonState()
		{
			return true;
		}

		/// <summary>
		/// Called by the VerifyDaemonStateTimer when the interval time has elapsed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		protected virtual void ElapsedTimerCallback(object sender, ElapsedEventArgs args)
		{
		}

		#endregion // Methods
	}
}
