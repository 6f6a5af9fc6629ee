using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;

namespace SOLRELIO.Util
{
	/// <summary>
	/// Timer functions using the high-resolution performance counter
	/// (System.Diagnostics.Stopwatch), which every platform has.
	/// </summary>
	public class HiPerfTimer
	{
		private static bool QueryPerformanceCounter(out long lpPerformanceCount)
		{
			lpPerformanceCount = System.Diagnostics.Stopwatch.GetTimestamp();
			return true;
		}

		private static bool QueryPerformanceFrequency(out long lpFrequency)
		{
			lpFrequency = System.Diagnostics.Stopwatch.Frequency;
			return true;
		}

		long _startTime;
		long _expiryTime, _frequency;
		bool _started;

		/// <summary>
		/// Initializes a new instance of the HiPerfTimer class.
		/// </summary>
		public HiPerfTimer()
		{
			_startTime = 0;	
			
			// Get frequency.
			if(QueryPerformanceFrequency(out _frequency) == false)
				throw new Win32Exception();
		}

		/// <summary>
		/// Start the timer.
		/// </summary>
		public void Start()
		{
			Thread.Sleep(0); // Let thread gain full quantum
		
			// Get start time.
			QueryPerformanceCounter(out _startTime);

			_expiryTime = long.MaxValue;
			_started = true;
		}

        /// <summary>
        /// Stop Timer
        /// </summary>
        public void Stop() {
            _started = false;
        }

		/// <summary>
		/// Start the timer and stop it after a predetermined number of milliseconds.
		/// </summary>
		/// <param name="milliSeconds">
		/// The time before the timer expires in milliseconds.
		/// </param>
		public void Start(int milliSeconds)
		{
			// Get start time.
			QueryPerformanceCounter(out _startTime);

			_expiryTime = _startTime + ((_frequency * milliSeconds) / 1000);
			_started = true;
		}

        /// <summary>
		/// Checks whether the timer has expired.
		/// </summary>
		/// <returns>True when timer has expired, otherwise false</returns>
		public bool IsExpired
		{
			get
			{
				if(!_started) return true;

				long l;
				QueryPerformanceCounter(out l);
				if(_expiryTime <= l) return true;				
				
				return false;
			}
		}
	}
}
