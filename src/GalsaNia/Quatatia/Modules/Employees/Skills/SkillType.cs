/*
 * Defines a closed set of named skill types, each created once in the static constructor and kept
 * in a string-keyed registry. Strings convert to these shared instances through an implicit cast,
 * and equality compares the stored type string. CreateSkillBySkillType turns a type into a new
 * skill object, picking the skill class and, for loot skills, its generic provider type.
 */
using GalsaNia.Quatatia.Modules.Animals.Collect;
using GalsaNia.Quatatia.Modules.Animals.Hunt;
using System;
using System.Collections.Generic;
using UnityEngine;

using GalsaNia.Quatatia.Modules.Agriculture.Park;
using GalsaNia.Quatatia.Modules.Employees.Skills.SkillTypes;

namespace GalsaNia.Quatatia.Modules.Employees.Skills
{
	[Serializable]
	[Newtonsoft.Json.JsonObject]
	public class SkillType
	{
		/// <summary>
		/// Static field initializers run before the static constructor body, so this registry
		/// exists by the time Add is called below.
		/// </summary>
		private static Dictionary<string, SkillType> _types = new Dictionary<string, SkillType>();

		static SkillType()
		{
			// Each string must be unique, because Dictionary.Add throws on a duplicate key, which
			// would fail type initialization.
			NONE = Add("none");

			HARVEST_FOOD = Add("harvest_food");
			HARVEST_MATERIAL = Add("harvest_material");
			PRODUCE = Add("produce");

			CONSTRUCT = Add("construct");

			WISDOM_SCIENCE = Add("wisdom_science");
			WISDOM_RELIGION = Add("wisdom_religion");

			FARMING_STOCKS = Add("farming_stocks");
			FARMING_CROPS = Add("farming_crops");

			HUNTING_WEAPONS = Add("hunting_weapons");
			HUNTING_TRAPS = Add("hunting_traps");
		}

		public static SkillType NONE { get; private set; }
		public static SkillType HARVEST_FOOD { get; private set; }
		public static SkillType HARVEST_MATERIAL { get; private set; }
		public static SkillType PRODUCE { get; private set; }
		public static SkillType CONSTRUCT { get; private set; }
		public static SkillType WISDOM_SCIENCE { get; private set; }
		public static SkillType WISDOM_RELIGION { get; private set; }
		public static SkillType FARMING_STOCKS { get; private set; }
		public static SkillType FARMING_CROPS { get; private set; }
		public static SkillType HUNTING_WEAPONS { get; private set; }
		public static SkillType HUNTING_TRAPS { get; private set; }

		private SkillType(string type)
		{
			this.TypeString = type;
		}

		/// <summary>
		/// Returns null for NONE, HUNTING_TRAPS and any type not matched below, so callers must
		/// handle a null skill.
		/// </summary>
		public static ISkill CreateSkillBySkillType(SkillType type, VOSkillTemplate template = null)
		{
			ISkill skill = null;

			if (type == HARVEST_FOOD)
			{
				skill = new HarvestFoodSkill();
			}
			else if (type == HARVEST_MATERIAL)
			{
				skill = new HarvestMaterialSkill();
			}
			else if (type == CONSTRUCT || type == PRODUCE || type == WISDOM_RELIGION || type == WISDOM_SCIENCE)
			{
				// These four types share the same skill class.
				skill = new WorkBonusSkill();
			}
			else if (type == FARMING_CROPS)
			{
				skill = new LootAndWorkBonusSkill<FieldDataProvider>();
			}
			else if (type == FARMING_STOCKS)
			{
				skill = new LootAndWorkBonusSkill<AnimalCollectModule>();
			}
			else if (type == HUNTING_WEAPONS)
			{
				skill = new LootAndWorkBonusSkill<LootProvider>();
			}

			// The template is assigned only when a skill was created.
			if (skill != null && template != null)
				skill.Template = template;
			return skill;
		}

		public string TypeString { get; private set; }

		protected static SkillType Add(string type)
		{
			var t = new SkillType(type);
			_types.Add(type, t);
			return t;
		}

		/// <summary>
		/// Two instances are equal when their type strings match ordinally.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is SkillType)
			{
				var st = (SkillType)obj;
				if (st.TypeString != null && st.TypeString.Equals(this.TypeString))
					return true;
			}

			return false;
		}

		public override int GetHashCode()
		{
			return TypeString.GetHashCode();
		}

		public static implicit operator SkillType(string s)
		{
			// For example, the string "construct" returns the shared CONSTRUCT instance, and an
			// unregistered string throws InvalidCastException.
			if (_types.ContainsKey(s))
			{
				return _types[s];
			}

			throw new InvalidCastException("Cannot cast " + s + " to SkillType: no type found for " + s);
		}

		public static bool operator ==(SkillType a, SkillType b)
		{
			// This returns false whenever either side is null, including when both are null.
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return false;

			return a.Equals(b);
		}

		public static bool operator ==(SkillType a, String b)
		{
			if (ReferenceEquals(a, null) || b == null)
				return false;

			// For example, CONSTRUCT == "construct" is true, but a string missing from the
			// registry throws instead of returning false.
			if (!_types.ContainsKey(b))
			{
				throw new InvalidCastException("Cannot cast " + b + " to SkillType: no type found for " + b);
			}

			return a.Equals(_types[b]);
		}

		public static bool operator !=(SkillType a, SkillType b)
		{
			// Because == returns false on any null, this returns true when either side is null.
			return !(a == b);
		}

		public static bool operator !=(SkillType a, String b)
		{
			return !(a == b);
		}
	}

}
