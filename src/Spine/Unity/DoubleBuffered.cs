namespace Spine.Unity {
	/// <summary>This class allows you to get the current and next object, with the intention that the current object is used for
	/// reading and the next object for writing. This allows multiple threads to read and write without conflict.</summary>
	public class DoubleBuffered<T> where T : new () {
		/// <summary>
		/// Both buffers are created up front, and usingA starts false, so GetCurrent first returns
		/// bufferB.
		/// </summary>
		private readonly T bufferA = new T(), bufferB = new T();
		private bool usingA;

		/// <summary>The current object, to use for reading.</summary>
		public T GetCurrent () {
			return usingA ? bufferA : bufferB;
		}

		/// <summary>Returns the NEW current object. Before calling this, the current object is for reading. After calling this,
		/// the current object is for writing.</summary>
		public T GetNext () {
			// Each call swaps the buffers, so two calls in a row return the same buffer again.
			usingA = !usingA;
			return usingA ? bufferA : bufferB;
		}
	}
}
