using System.Runtime.InteropServices;

namespace Algorithms
{
	/// <summary>
	/// Class used to provide high resolution time measurement. In other words: it's a stop watch that is very easy to use!
	/// </summary>
	/// <example>
	/// The example below shows the typical use pattern: 
	/// start the clock and read the elapsed time after the test is run. Remember -- time is in seconds! 
	/// <code>
	///   HighResolutionTime.Start();
	///   // Some important calculation to time...
	///   double t = HighResolutionTime.GetTime(); 
	/// </code>
	/// </example>
	public static class HighResolutionTime
	{
		/// <summary>
		/// Contains the value of the start time of the clock. Value of mStartCounter is retrieved 
		/// by calling the performance counter.
		/// </summary>
		private static long mStartCounter = 0;

		/// <summary>
		/// Contains the frequency of the (CPU) clock - and gets set in constructor.
		/// </summary>
		private static long mFrequency;

		#region Constructor
		/// <summary>
		/// Static constructor: gets the frequency of the (CPU) clock to be used later on in calculations.
		/// </summary>
		static HighResolutionTime()
		{
			// The frequency is read once, because every GetTime divides by it.
			QueryPerformanceFrequency(out mFrequency); // Get frequency of the (CPU) clock
		}
		#endregion // Constructor

		#region Public methods
		/// <summary>
		/// Starts the clock: sets start time.
		/// </summary>
		public static void Start()
		{
			// There is a single shared start value, so any Start call restarts timing for every
			// caller in the process.
			QueryPerformanceCounter(out mStartCounter); // Get new start time
		}

		/// <summary>
		/// Gets the time in seconds that has passed since Start() was called.
		/// </summary>
		public static double GetTime()
		{
			// Get the end time
			long endCounter;
			// Before any Start call the start value is 0, so the result counts from the counter's
			// origin.
			QueryPerformanceCounter(out endCounter);

			// ...and subtract CPU clock at call of Start() from end time to get the span used:
			long t = (endCounter - mStartCounter);

			// ...and scale it using the frequency, to get the time in seconds and return it
			return (double)t / (double)mFrequency;
		}
		#endregion // Public methods

		#region DLL Imports 
		/// <summary>
		/// Returns the current number of ticks on the performance counter (if it exists).
		/// </summary>
		/// <param name="perfcount">Number of ticks - out parameter</param>
		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceCounter(out long perfcount);

		/// <summary>
		/// Retrieves the frequency of the (CPU) clock in ticks per second (if the hardware supports a high-resolution performance counter)
		/// </summary>
		/// <param name="freq">Frequency - out parameter</param>
		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceFrequency(out long freq);
		#endregion // DLL Imports 
	}



}
