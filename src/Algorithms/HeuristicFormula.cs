/*
 * Lists the heuristic formulas for path cost estimates, numbered from one.
 */
namespace Algorithms
{
    public enum HeuristicFormula
    {
        Manhattan = 1,
        MaxDXDY = 2,
        DiagonalShortCut = 3,
        Euclidean = 4,
        EuclideanNoSQR = 5,
        Custom1 = 6
    }
}
