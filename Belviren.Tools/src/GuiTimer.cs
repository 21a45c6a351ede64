/*
 * Provides a timer driven by window messages. Each GuiTimer owns a private TimerWindow, a hidden
 * native window that holds a Win32 timer, and the window's message procedure raises the owner's
 * Tick event. GuiTimer keeps the interval, the mode, Tag and the handlers, and forwards start,
 * stop and interval changes to the window under a lock. A one-shot timer stops itself before
 * raising Tick, while a continuous one keeps running. A stop requested from a thread that does not
 * own the window is posted back to that window's thread.
 */
using System;
using System.Drawing.Design;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Belviren.Tools
{
	/// <summary>
	/// Represents a representation-independent timer for Windows Forms applications.
	/// </summary>
	public class GuiTimer : IDisposable
	{
		private int interval;
		private bool isRunning;
		/// <summary>
		/// Tick only adds handlers to and removes them from this delegate, and OnTick invokes it.
		/// </summary>
		internal EventHandler TickHandler;

		private GCHandle selfReference;
		private bool isContinuos;
		private TimerWindow controlTimer;
		private object tag;

		/// <summary>
		/// The window is created right away, so the timer's messages arrive on the thread that
		/// constructs the GuiTimer. The interval given here skips the lower limit of 1 that the
		/// Interval setter enforces.
		/// </summary>
		public GuiTimer(bool bContinuos = false, int intervalMsec = 100)
		{
			isContinuos = bContinuos;
			interval = intervalMsec;

			if (controlTimer == null)
				controlTimer = new TimerWindow(this);
			selfReference = GCHandle.Alloc(this);
		}

		/// <summary>Gets or sets the object that contains data about the Timer object.</summary>
		/// <returns>An <see cref="T:System.Object"></see> that contains data about the Timer object.</returns>
		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		private readonly object _lock = new object();

		/// <summary>Occurs when the specified timer interval has elapsed and the timer is enabled.</summary>
		public event EventHandler Tick
		{
			add { TickHandler += value; }
			remove { TickHandler -= value; }
		}

		void IDisposable.Dispose()
		{
			// Stop2 kills the timer and destroys the window. Enabled = false then calls Stop3, which
			// finds no timer and does nothing. Only after that is controlTimer cleared, so later reads of Enabled
			// fall back to the isRunning field.
			if (controlTimer != null) { controlTimer.Stop2(true, IntPtr.Zero); }
			Enabled = false;
			controlTimer = null;
			if (selfReference.IsAllocated) { selfReference.Free(); }
		}

		/// <summary>Gets or sets a value indicating whether the timer is running.</summary>
		/// <returns>true if the timer is running; otherwise, false. The default is false.</returns>
		public virtual bool Enabled
		{
			get
			{
				// After Dispose there is no window, so the last value written to isRunning is
				// reported. Otherwise the answer comes from whether the window holds a timer id,
				// which also turns false after a one-shot tick.
				if (controlTimer == null) { return isRunning; }
				return controlTimer.IsRunning();
			}
			set
			{
				lock (_lock)
				{
					isRunning = value;

					// Starting while a timer is already set leaves the current timer running
					// unchanged, because Start2 returns when timerID is non-zero. A new period
					// only takes effect through the Interval setter.
					if (value)
						controlTimer.Start2(isContinuos, interval);
					else
						controlTimer.Stop3();
				}
			}
		}

		/// <summary>Gets or sets the time, in milliseconds, before the <see cref="E:Tick"></see> event occurs.</summary>
		/// <returns>The time, in milliseconds, before the <see cref="E:Tick"></see> event occurs. The default value is 100.</returns>
		/// <exception cref="T:System.ArgumentOutOfRangeException">The specified interval is less than one.</exception>
		public int Interval
		{
			get { return interval; }
			set
			{
				lock (_lock)
				{
					if (value < 1)
						throw new ArgumentOutOfRangeException("Interval" + " is not valid");

					if (interval != value)
					{
						interval = value;

						// While the timer runs, a new value restarts the window's timer, so the
						// new period counts from the moment of the change. When stopped, the value
						// is used by the next Start.
						if (Enabled)
							if (controlTimer != null)
								controlTimer.ChangeInterval(value);
					}
				}
			}
		}

		/// <summary>Raises the <see cref="E:Tick"></see> event. </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data. </param>
		protected virtual void OnTick(EventArgs e)
		{
			if (TickHandler != null)
				TickHandler(this, e);
		}

		/// <summary>Starts the timer.</summary>
		public void Start()
		{
			Enabled = true;
		}

		/// <summary>Stops the timer.</summary>
		public void Stop()
		{
			Enabled = false;
		}

		/// <summary>Returns a string that represents the current object.</summary>
		/// <returns>A string consisting of the fully qualified name of this class, plus the <see cref="P:Interval"></see> value, in the form: 
		/// TypeName: Interval = X 
		/// where X is the value of <see cref="P:Interval"></see> .</returns>
		public override string ToString()
		{
			return base.ToString() + ": Interval = " + this.Interval.ToString(CultureInfo.CurrentCulture);
		}

		// Nested Types
		private sealed class TimerWindow : NativeWindow
		{
			private GuiTimer owner;
			private int timerID;
			private bool stopping;
			private bool isContinuos;

			internal TimerWindow(GuiTimer owner)
			{
				this.owner = owner;
				this.CreateStuff();
			}

			/// <summary>
			/// Shared by all TimerWindow instances and incremented on every Start2 that reaches
			/// SetTimer, so successive requests pass the ids 1, 2, 3 and so on.
			/// </summary>
			private static int globalTimerID = 1;
			/// <summary>
			/// The finalizer runs on a thread other than the window's, so Stop2(true, ...) normally
			/// posts message 16 to the window instead of killing the timer directly.
			/// </summary>
			~TimerWindow() { Stop2(true, Handle); }

			// Methods
			public bool IsRunning()
			{
				return ((this.timerID != 0) && (this.Handle != IntPtr.Zero));
			}

			/// <summary>
			/// Creates the window once and reuses it afterwards. If no handle can be created it
			/// returns false, and Start2 then sets no timer.
			/// </summary>
			private bool CreateStuff()
			{
				if (this.Handle == IntPtr.Zero)
				{
					CreateParams createParams = new CreateParams();
					createParams.Style = 0;
					createParams.ExStyle = 0;
					createParams.ClassStyle = 0;
					createParams.Caption = this.GetType().Name;
					if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
						createParams.Parent = GupWinAPI.HWND_MESSAGE;
					this.CreateHandle(createParams);
				}
				return (this.Handle != IntPtr.Zero);
			}

			private bool IsCallerOtherThread(IntPtr hwnd)
			{
				if (!(hwnd != IntPtr.Zero))
					return false;

				uint unused;
				uint otherThread = GupWinAPI.GetWindowThreadProcessId(new HandleRef(this, hwnd).Handle, out unused);
				uint currentThread = GupWinAPI.GetCurrentThreadId();
				return otherThread != currentThread;
			}

			/// <summary>
			/// Stop2 clears timerID, which lets Start2 set a new timer with the stored mode and the
			/// new interval.
			/// </summary>
			public void ChangeInterval(int interval)
			{
				Stop2(false, IntPtr.Zero);
				this.Start2(this.isContinuos, interval);
			}

			public void Start2(bool bContinuos, int interval)
			{
				isContinuos = bContinuos;

				if (this.timerID == 0 && !this.stopping)
				{
					if (this.CreateStuff())
					{
						// timerID keeps whatever SetTimer returns. Zero means no timer, and
						// IsRunning, Start2 and Stop2 all rely on that.
						this.timerID = (int)GupWinAPI.SetTimer(new HandleRef(this, this.Handle).Handle, new IntPtr(TimerWindow.globalTimerID++), (uint)interval, IntPtr.Zero);
					}
				}
			}

			public void Stop3()
			{
				Stop2(false, IntPtr.Zero);
			}

			public void Stop2(bool inDisposing, IntPtr hwnd)
			{
				if (hwnd == IntPtr.Zero)
					hwnd = this.Handle;

				// Only the disposing path checks threads. A caller on a foreign thread posts
				// message 16, and WndProc then calls Stop2 again on the window's own thread, where
				// the timer is killed and the handle destroyed.
				if (inDisposing && this.IsCallerOtherThread(hwnd))
				{
					GupWinAPI.PostMessage(new HandleRef(this, hwnd).Handle, 16, IntPtr.Zero, IntPtr.Zero);
				}
				else
				{
					lock (this)
					{
						// The stopping flag blocks re-entry while KillTimer runs. A zero or
						// already destroyed handle means there is nothing left to stop.
						if (this.stopping || hwnd == IntPtr.Zero || !GupWinAPI.IsWindow(new HandleRef(this, hwnd).Handle))
							return;
						if (this.timerID != 0)
						{
							try
							{
								this.stopping = true;
								GupWinAPI.KillTimer(new HandleRef(this, hwnd).Handle, new IntPtr(this.timerID));
							}
							finally
							{
								this.timerID = 0;
								this.stopping = false;
							}
						}
						// Only the disposing path destroys the window; a plain stop keeps it for
						// the next Start2.
						if (inDisposing) { base.DestroyHandle(); }
					}
				}
			}

			/// <summary>
			/// Both handle-release overrides kill the timer first, so no timer stays set on a
			/// handle that is going away.
			/// </summary>
			public override void DestroyHandle()
			{
				this.Stop2(false, IntPtr.Zero);
				base.DestroyHandle();
			}

			protected override void OnThreadException(Exception e)
			{
				Application.OnThreadException(e);
			}

			public override void ReleaseHandle()
			{
				this.Stop2(false, IntPtr.Zero);
				base.ReleaseHandle();
			}

			protected override void WndProc(ref Message m)
			{
				// A WM_TIMER message whose WParam equals the current timerID counts as a tick of this
				// timer. Anything else falls through to default processing.
				if (m.Msg == GupWinAPI.WM_TIMER)
				{
					if (((int)((long)m.WParam)) == this.timerID)
					{
						// Because the timer is stopped before OnTick runs, a handler sees Enabled
						// as false and may call Start again for another single tick.
						if (!isContinuos) { this.Stop2(false, m.HWnd); } //одноразовый
						this.owner.OnTick(EventArgs.Empty);
						return;
					}
				}
				else if (m.Msg == 16)
				{
					// This is the message Stop2 posts from other threads. Handling it here
					// finishes the stop and destroys the window on the thread that owns it.
					this.Stop2(true, m.HWnd); //это таймер в GUI треде
					return;
				}
				base.WndProc(ref m);
			}
		}
	}
}
