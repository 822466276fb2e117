/*
 * Bus message whose receipt makes LoadingScreen keep itself up behind a skip button instead of
 * closing.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Scripts
{
	public class ShowIntroMessage : MessageBase
	{
		public ShowIntroMessage ( object sender ) : base ( sender )
		{
		}
	}
}
