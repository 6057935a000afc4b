/// <summary>
/// Picks the fee amount column: Kunde uses fee, Allgemein uses gross.
/// </summary>
enum GebuehrArt
{
    Kunde,
    Allgemein
}
