/*
 * Maps a spell type to the unlock object id that EnergyWidget checks; any type without a case maps
 * to an empty string.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Energy
{
   public static class ManaSpells
   {
      public static string GetObjectId(SpellType spell)
      {
         switch (spell)
         {
            case SpellType.Default:
               return "default";
            case SpellType.Love:
               return "spell_love";
         }
         return string.Empty;
      }
   }
}
