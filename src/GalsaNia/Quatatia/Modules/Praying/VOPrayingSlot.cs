/*
 * Holds one praying slot's state, shared by the module, the info panel and the commands that
 * start, finish or cancel a prayer. The id, building id, completion time and work bonus map to
 * named JSON fields. The other properties use Newtonsoft's default member names.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Praying
{
	public class VOPrayingSlot : IWorkingPlaceData
	{
		#region IWorkingPlaceData

		[JsonProperty("_id")]               public MongoId Id                { get; set; }
		[JsonProperty("building_instance_id")]              
											public string  BuildingInstanceId   { get; set; }
		/// <summary>
		/// A non-null value means a prayer is timed; the finish and cancel commands set it back to
		/// null.
		/// </summary>
		[JsonProperty("completion_time")]   public EpochTime CompletionTime     { get; set; }
		[JsonProperty("work_bonus")]        public float  WorkBonus           	{ get; set; }
		/// <summary>
		/// Cleared with CompletionTime by the finish and cancel commands, and either one being set
		/// makes IsPraying true.
		/// </summary>
		public bool Started																		{ get; set; }
		public float  DropBonus																	{ get; set; }

		public int? WorkingOption																{ get; set; }

		#endregion
		
		public VOPrayingSlot()
		{
		}
	}
}
