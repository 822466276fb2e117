/*
 * A drop handler typed to IUserProduct payloads. It adds only an empty constructor to the generic
 * DropHandler base.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using GalsaNia.Scripts.UI;
using GalsaNia.Core.Messages;

using GalsaNia.Quatatia.Modules.Items.Products.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Products.DragDrop
{
	public class DropProductHandler : DropHandler<IUserProduct>
	{
		public DropProductHandler ()
		{
		}
	
	}
}
