/*
 * Loads icon sprites from Resources under Sprites/Icons, falling back to a placeholder sprite for
 * missing names, and looks up upgrade icons for huts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    public static class IconUtils
    {
        /// <summary>
        /// Maps a current hut and an upgrade stage to an icon name: grass hut with stage 1 gives
        /// building_wooden_hut.
        /// </summary>
        private static Dictionary<string, Dictionary<int,string>> LivingPlaceIconMap = new Dictionary<string, Dictionary<int, string>>
        {
            { "building_grass_hut", new Dictionary<int, string> {{ 0, "building_leather_hut" }, { 1, "building_wooden_hut" }, { 2, "building_clay_hut" } } },
            { "building_leather_hut", new Dictionary<int, string> { { 0, "building_wooden_hut" }, { 1, "building_clay_hut" } } },
            { "building_wooden_hut", new Dictionary<int, string> { { 0, "building_clay_hut" } } }
        };
        
        public static Sprite GetIcon(string name)
        {
            Sprite sprite =  Resources.Load<Sprite>("Sprites/Icons/" + name);
            if (sprite != null)
                return sprite;
            
            return Resources.Load<Sprite>("Sprites/Icons/icon_sprite_missing");
        }
        
        public static Sprite GetLivingPlaceUpgradeIcon(string name, int stage)
        {
            // An unknown building name gives null, but a known name with a stage missing from its
            // map throws KeyNotFoundException.
            if (LivingPlaceIconMap.TryGetValue(name, out var dictionary))
            {
                return Resources.Load<Sprite>("Sprites/Icons/buildings/" + dictionary[stage]);
            }
            return null;
        }
    }
}
