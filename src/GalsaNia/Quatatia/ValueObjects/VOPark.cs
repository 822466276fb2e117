/*
 * Holds the deserialized state of one park and reads it from JSON with a hand-written Json.NET
 * converter. VOParkConverter walks the token stream and remembers the last property name. It
 * assigns integers for known scalar keys and hands known array keys to list helpers, which
 * deserialize each element through RemoteServices.Converter; material suppliers use their own
 * converter. GetAllObjectsPackageWise hands out park objects in two batches: material suppliers
 * first, then every other placed object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Agriculture.Park;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction.Park;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Pets;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using Newtonsoft.Json;
using Object = UnityEngine.Object;
using GalsaNia.Core.WebServices;
using Quatatia.Modules.Container;

namespace GalsaNia.Quatatia.ValueObjects
{
	public class VOPark : IPark {

		public DateTime last_sim_update { get; set; }

		public int last_sim_tick { get; set; }

		[JsonProperty("current_food")]
		public int CurrentFood { get; set;}

		[JsonProperty("max_food")]
		public int MaxFood { get; set; }

		[JsonProperty("may_spawn_external_stonies")]
		public int MaySpawnExternalStoniesCounter { get; set; }

		[JsonProperty("current_population")]
		public int CurrentPopulation { get; set; }

	public List<VOAnimal> Animals { get; set;}

		public List<VOBuilding> Buildings { get; set; }

		public List <VODecoration> Decoration { get; set; }

		public List <VOEnclosure> Enclosures { get; set; }

		[JsonProperty("material_suppliers")]
		public List<VOMaterialSupplier> MaterialSuppliers {get; set;}

		public List <VOConstruction> Constructions { get; set; }

		public List<VOEmployee> Employees { get; set; }

		public List<VOField> Fields { get; set; }

		public List<VOPets> Pets { get; set; }

		public List<VOContainer> Containers { get; set; }

		[JsonProperty("unlocked_extensions")]
		public List<string> UnlockedExtensions { get; set; }

		[JsonProperty("material_supplier_respawn_remainings")]
		public Dictionary<string, VOMaterialSupplierRespawnRemaining> MaterialSupplierRespawnRemainings {get; set;}

		/// <summary>
		/// Lazy iterator: the second batch, including the loop over enclosures, is built only when
		/// the caller asks for it. Animals, Pets and Containers may be null and count as empty.
		/// MaterialSuppliers, Buildings, Decoration, Constructions, Enclosures, Fields and each
		/// enclosure's Animals must be non-null, or enumeration throws.
		/// </summary>
		public IEnumerable<IEnumerable<VOParkObject>> GetAllObjectsPackageWise()
		{
			yield return MaterialSuppliers.Cast<VOParkObject>();

			IEnumerable<VOParkObject> animalsInEnclosures = new List<VOParkObject>();

			// Gathers the animals inside enclosures, so they follow the enclosures in the second
			// batch, ahead of fields and free animals.
			foreach (VOEnclosure enc in Enclosures)
			{
				animalsInEnclosures = animalsInEnclosures.Concat(enc.Animals.Cast<VOParkObject>());
			}
			
			yield return Buildings.Cast<VOParkObject>()
				.Concat(Decoration.Cast<VOParkObject>())
				.Concat(Constructions.Cast<VOParkObject>())
				.Concat(Enclosures.Cast<VOParkObject>())
				.Concat(animalsInEnclosures)
				.Concat(Fields.Cast<VOParkObject>())
				.Concat((Animals ?? Enumerable.Empty<VOAnimal>()).Cast<VOParkObject>())
				.Concat((Pets ?? Enumerable.Empty<VOPets>()).Cast<VOParkObject>())
				.Concat((Containers ?? Enumerable.Empty<VOContainer>()).Cast<VOParkObject>());

		}

	}

	internal class VOParkConverter : JsonCreationConverter<VOPark> 
	{
		protected override VOPark Create(Type objectType, Newtonsoft.Json.Linq.JObject jObject)
		{
			return new VOPark ();
		}


		/// <summary>
		/// Ignores objectType, existingValue and serializer and fills a new VOPark. A token with a
		/// value sets key or is assigned; a valueless token such as StartArray dispatches on key
		/// and then clears it. Example: for "max_food": 50, the PropertyName token sets key to
		/// "max_food" and the Integer token assigns 50.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {

				VOPark park = new VOPark ();

				string key = string.Empty;
				while(reader.Read())
				{
					if(reader.Value != null)
					{
						var value = reader.Value;

						if (reader.TokenType == JsonToken.PropertyName)
						{
							key = value.ToString ();
						}

						// Only Integer tokens are assigned, so a float or string under these keys
						// is skipped.
						if (reader.TokenType == JsonToken.Integer)
						{
							if (key == "last_sim_update")
							{
								// The cast reads the integer token as a long; it holds a Unix
								// timestamp that DateUtils.FromUnixTime converts.
								var unix = (long)reader.Value;
								park.last_sim_update = DateUtils.FromUnixTime(unix);
							}else if (key == "last_sim_tick")
							{
								park.last_sim_tick = CastToInt(value);
							}else if (key == "current_food")
							{
								park.CurrentFood = CastToInt(value);
							}else if (key == "max_food")
							{
								park.MaxFood = CastToInt(value);
							}else if (key == "may_spawn_external_stonies")
							{
								park.MaySpawnExternalStoniesCounter = CastToInt(value);
							}else if (key == "current_population")
							{
								park.CurrentPopulation = CastToInt(value);
							}
						}
						
					}else
					{
						if (key == "material_suppliers")
						{
							park.MaterialSuppliers = this.ParseObjectList<VOMaterialSupplier>(reader, new MaterialSupplierConverter());
						}else if (key == "animals")
						{
							park.Animals = this.ParseObjectList<VOAnimal>(reader);
						}else if (key == "buildings")
						{
							park.Buildings = this.ParseObjectList<VOBuilding>(reader);
						}else if (key == "employees")
						{
							park.Employees = this.ParseObjectList<VOEmployee>(reader);
						}else if (key == "enclosures")
						{
							park.Enclosures = this.ParseObjectList<VOEnclosure>(reader);
						}else if (key == "decoration")
						{
							park.Decoration = this.ParseObjectList<VODecoration>(reader);
						}else if (key == "fields")
						{
							park.Fields = this.ParseObjectList<VOField>(reader);
						}else if (key == "constructions")
						{
							park.Constructions = this.ParseObjectList<VOConstruction>(reader);
						}else if (key == "unlocked_extensions")
						{
							park.UnlockedExtensions = ParseStringList(reader);
						}else if (key == "pets") 
						{
							park.Pets = this.ParseObjectList<VOPets>(reader);
						}else if (key == "containers")
						{
							park.Containers = this.ParseObjectList<VOContainer>(reader);
						}else if (key == "material_supplier_respawn_remainings" && reader.TokenType == JsonToken.StartObject)
						{
							var respawnObj = Newtonsoft.Json.Linq.JObject.Load (reader);
							park.MaterialSupplierRespawnRemainings = RemoteServices.Converter.DeserializeObject<Dictionary<string, VOMaterialSupplierRespawnRemaining>> (respawnObj.ToString (Formatting.None));
						}
						// Stops at an EndObject only when no property name is pending; key is
						// cleared after every valueless token.
						if (reader.TokenType == JsonToken.EndObject && key == string.Empty)
						{
							break;
						}

						key = string.Empty;

					}
				
				}
				return park;

		}

		/// <summary>
		/// Goes through the string form, so 120L becomes "120" and then 120. A value outside the
		/// int range makes int.Parse throw OverflowException.
		/// </summary>
		private int CastToInt(object value)
		{
			return int.Parse (value.ToString ());
		}

		/// <summary>
		/// Collects every String token from the current position on, and stops once the reader's
		/// depth drops below the depth recorded on entry.
		/// </summary>
		private List<string> ParseStringList(JsonReader reader)
		{
			var list = new List<string> ();
			var startingDepth = reader.Depth;

			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.String)
				{
					list.Add (reader.Value.ToString ());
				}

				if (reader.Depth < startingDepth)
				{
					break;
				}
			}
			return list;
		}

		/// <summary>
		/// Each StartObject is loaded whole into a JObject, which leaves the reader on that
		/// element's EndObject. The JObject is then written back to compact text and deserialized
		/// as T.
		/// </summary>
		private List<T> ParseObjectList<T>(JsonReader reader) {
			var list = new List<T> ();
			var startingDepth = reader.Depth;

			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.StartObject)
				{
					
					var obj = Newtonsoft.Json.Linq.JObject.Load (reader);
					var instance = RemoteServices.Converter.DeserializeObject<T> (obj.ToString (Formatting.None));
					list.Add (instance);

				}
				
				if (reader.Depth < startingDepth)
				{
					break;
				}
			}
			return list;
		}

		/// <summary>
		/// Same walk, but each element is read directly by the given converter, with null for
		/// objectType, existingValue and serializer.
		/// </summary>
		private List<T> ParseObjectList<T>(JsonReader reader, JsonCreationConverter<T> converter) {
			var list = new List<T> ();
			var startingDepth = reader.Depth;

			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.StartObject)
				{
					list.Add ((T)converter.ReadJson (reader, null, null, null));

				}

				if (reader.Depth < startingDepth)
				{
					break;
				}
			}
			return list;
		}

		private Dictionary<TKey, TValue> ParseDictionary<TKey, TValue>(JsonReader reader)
		{
			var dict = new Dictionary<TKey, TValue> ();
			var startingDepth = reader.Depth;

			while (reader.Read())
			{
				if (reader.Depth < startingDepth)
				{
					break;
				}
			}
			return dict;

		}

	}
}
