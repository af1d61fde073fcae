using ArCalcCad;

namespace ArCalcCost
{
    /// <summary>
    /// Auswertungen der Ausgabe BIM2COST (hier nicht installiert): die von ArCalcCad
    /// </summary>
    public class ArCalcCostReports : ArCalcCadReports
    {
    }
}
