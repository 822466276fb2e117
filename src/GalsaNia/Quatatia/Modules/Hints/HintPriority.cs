/*
 * Hint priority levels, from Low through Normal and Important to the tutorial levels.
 */
namespace GalsaNia.Quatatia.Modules.Hints
{
    public enum HintPriority { Low, Normal, Important, Tutorial, TutorialFinished }
}
