/*
 * Turns a Unit value into its display text for labels.
 */
namespace QuariLor
{
    public static class UnitEx
    {
        public static string UnitToStr(this Unit unit)
        {
            switch (unit)
            {
                case Unit.Deg:
                    // Deg yields the word rather than a symbol.
                    return "degree";
                case Unit.Degpd:
                    return "°/d";
                case Unit.DMS:
                    return "°.′″";
                case Unit.M:
                    return "m";
                case Unit.MM:
                    return "mm";
                case Unit.MMpd:
                    return "mm/d";
                case Unit.Sec:
                    return "″";
                case Unit.Secpd:
                    return "″/d";
                default:
                    // Any value without a case, including Unit.None, gives an empty string.
                    return string.Empty;
            }
        }
    }
}
