namespace GalsaNia.Quatatia.Modules.Effects.Interfaces
{
	/// <summary>
	/// Effect that goes on a certain event
	/// </summary>
	public interface IEffect
	{
		#region Public methods

		/// <summary>
		/// Start this effect
		/// </summary>
		void Start();
		
		#endregion
	}
}
