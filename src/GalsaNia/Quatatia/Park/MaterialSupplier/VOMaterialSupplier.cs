/*
 * Holds the saved state of one placed material supplier and reads it from JSON. VOMaterialSupplier
 * exposes the quarry count, completion time, work bonus, working option, rewards and potion ids
 * through the working place and reward interfaces, with the supplier id as its template id.
 * MaterialSupplierConverter builds it by walking the tokens itself rather than by default binding,
 * so only the keys it names are filled.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park.MaterialSupplier
{
    public class VOMaterialSupplier : VOParkObject, IWorkingPlaceData, IRandomRewardProvider
    {
        public VOMaterialSupplier() { }

        // Called from json data
        public string material_supplier_id { get; set; }

        public int quarries_left { get; set; }

        public int move_price { get; set; }

        /// <summary>
        /// The data provider and info module read this as the end of the running work; null is
        /// treated as no running work.
        /// </summary>
        [JsonProperty("quarry_completion_delta_time")]
        public EpochTime CompletionTime { get; set; }

        [JsonProperty("work_bonus")]
        public float WorkBonus { get; set; }

        /// <summary>
        /// Has no JSON key; the data provider sets it to 1 when it is created.
        /// </summary>
        public float DropBonus { get; set; }

        [JsonProperty("working_option")]
        public int? WorkingOption { get; set; }

        public override string TemplateId
        {
            get
            {
                return material_supplier_id;
            }
        }

        #region IRandomRewardProvider implementation

        public List<VOReward> next_rewards { get; set; }

        #endregion
        [JsonProperty("potion_ids")]
        public List<String> PotionIds { get; set; }
    }

    public class MaterialSupplierConverter : JsonCreationConverter<VOMaterialSupplier>
    {
        #region implemented abstract members of GalsaNiaJsonConverter
        public MaterialSupplierConverter() : base ()
        {
        }

        protected override VOMaterialSupplier Create(Type objectType, JObject jObject)
        {
            return new VOMaterialSupplier();
        }

        /// <summary>
        /// Returns a new object filled only with cell position, quarries left, move price, work
        /// bonus, scale, rotation, supplier id and flipped; every other property keeps its default.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            VOMaterialSupplier result = new VOMaterialSupplier();

            string propName = string.Empty;
            object val;
            // The reader starts on the object's StartObject, so its EndObject is the first one
            // shallower than its properties. For an object at depth 0 the limit is 1: a nested
            // EndObject at depth 1 is passed over, and the outer one at depth 0 ends the loop.
            int depth = reader.Depth+1;
            while(reader.Read()){
                // Structural tokens and JSON nulls carry no value and are skipped, so a null
                // leaves the default; propName keeps the last property name seen, including names
                // inside nested objects.
                if(reader.Value != null){
                    val = reader.Value;
                    if(reader.TokenType == JsonToken.PropertyName){
                        propName = val.ToString();
                    }
                    // Each key is only read under its expected token type. For example, work_bonus,
                    // scale and rotation are read whether written as an integer or a float.
                    if(reader.TokenType==JsonToken.Integer){
                        if(propName=="cell_x"){
                            result.cell_x = CastToInt(val);
                        }else if(propName=="cell_y"){
                            result.cell_y = CastToInt(val);
                        }else if(propName=="quarries_left"){
                            result.quarries_left = CastToInt(val);
                        }else if(propName=="move_price"){
                            result.move_price = CastToInt(val);
                            UnityEngine.Debug.Log("Move price set");
                        }else if(propName=="work_bonus"){
                            result.WorkBonus = CastToFloat(val);
                        }else if(propName=="scale"){
                            result.Scale = CastToFloat(val);
                        }else if(propName=="rotation"){
                            result.Rotation = CastToFloat(val);
                        }
                    }else if(reader.TokenType==JsonToken.Float){
                        if(propName=="scale"){
                            result.Scale = CastToFloat(val);
                        }else if(propName=="rotation"){
                            result.Rotation = CastToFloat(val);
                        }else if(propName=="work_bonus"){
                            result.WorkBonus = CastToFloat(val);
                        }
                    }else if(reader.TokenType==JsonToken.String){
                        if(propName=="material_supplier_id"){
                            result.material_supplier_id = val.ToString();
                        }
                    }else if(reader.TokenType==JsonToken.Boolean){
                        if(propName=="flipped"){
                            result.flipped = Boolean.Parse(val.ToString());
                        }
                    }
                }
                
                if(reader.Depth<depth && reader.TokenType == JsonToken.EndObject){ break; }
            }
            
            return result;
        }

        private int CastToInt(object value)
        {
            // Parses through the string form; a whole number outside the int range throws
            // OverflowException.
            return Int32.Parse(value.ToString());
        }

        private float CastToFloat(object value)
        {
            return Single.Parse(value.ToString());
        }

        #endregion
    }
}
