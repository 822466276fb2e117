/*
 * Template data for an enclosure, adding its animal capacity.
 */
using System;

using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Modules.Enclosures
{


	
	[Serializable]
	public class VOEnclosureTemplate : VOParkObjectTemplate
	{
		public VOEnclosureTemplate()
		{
		}
		
		/// <summary>
		/// Compared with the summed space the animals need to show usage.
		/// </summary>
		public int Space { get; set; }
	}
}
