/*
 * Adds two research-specific job results to the inherited result set, each created once in the
 * static constructor through Add.
 */
using GalsaNia.Quatatia.Modules.Jobs;

namespace GalsaNia.Quatatia.Modules.Research
{
	public class ResearchHasJobType : HasJobResultType
	{
		static ResearchHasJobType()
		{
			ResearchNotStarted = Add();
			Researching = Add();
		}

		public static HasJobResultType ResearchNotStarted { get; private set; }
		public static HasJobResultType Researching { get; private set; }
	}
}
