using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Experience
{
    /// <summary>
    /// Holds information about an experience level.
    /// </summary>
    public interface IExperienceLevelInfo
    {
        /// <summary>
        /// Gets or sets the total experience level.
        /// </summary>
        uint Level { get; set; }

        /// <summary>
        /// Gets or sets the current experience points for the level.
        /// </summary>
        ulong Experience { get; set; }

        /// <summary>
        /// Gets or sets the experience points given for this <see cref="Level"/>.
        /// </summary>
        uint ExperiencePoints { get; set; }

        /// <summary>
        /// Gets the life phase for this particular experience level.
        /// </summary>
        uint LifePhase { get; }
    }

    /// <summary>
    /// Provides experience information.
    /// </summary>
    public interface IExperienceLevelProvider
    {
        /// <summary>
        /// Gets the experience levels between the old and new info. This
        /// can return a list of multiple levels because the old value did not
        /// equal the new experience level.
        /// </summary>
        /// <param name="oldInfo">The old experience value.</param>
        /// <param name="newInfo">The new experience value.</param>
        /// <returns>Returns a collection of experience level.</returns>
        IEnumerable<IExperienceLevelInfo> GetExperienceLevels(IExperienceInfo oldInfo, IExperienceInfo newInfo);

        /// <summary>
        /// Gets the level info for a given experience info. If the experience is not matching
        /// a level, an exception will be thrown.
        /// </summary>
        /// <param name="info">The experience info.</param>
        /// <returns>Returns the matching experience level info.</returns>
        IExperienceLevelInfo GetExperienceLevelInfo(IExperienceInfo info);

        /// <summary>
        /// Gets the actual experience info for a given level. If the level is not matching
        /// a certain experience level, an exception will be thrown.
        /// </summary>
        /// <param name="level">The requested level.</param>
        /// <returns>Returns the matching experience level info.</returns>
        IExperienceLevelInfo GetExperienceLevelInfo(uint level);

        /// <summary>
        /// Gets the maximum amount of experience for a given life phase.
        /// </summary>
        /// <param name="lifePhase">The requested life phase.</param>
        /// <returns>Returns the maximum amount of experience for the requested life phase.</returns>
        ulong GetMaxExperience(uint lifePhase);
    }
}
