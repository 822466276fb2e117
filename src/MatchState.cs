/// <summary>
/// Match flags; HasSymbolAndMatch, 3, equals HasSymbol 1 plus HasMatch 2.
/// </summary>
enum MatchState
{
    HasSymbol = 1,
    HasMatch = 2,
    HasSymbolAndMatch = 3
}
