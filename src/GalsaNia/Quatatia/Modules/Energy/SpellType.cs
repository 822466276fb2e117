namespace GalsaNia.Quatatia.Modules.Energy
{
    /// <summary>
    /// Defines the energy spell types.
    /// </summary>
    public enum SpellType
    {
        /// <summary>
        /// Spell that has no special effect.
        /// </summary>
        Default,
        Love
    }

}
