/*
 * Each constant's value equals its own name, giving callers a checked symbol in place of a bare
 * string literal, and the list runs in alphabetical order.
 */
namespace DataManagerAPI.EnumItem
{
    /// <summary>
    /// The metric codes as the text stored in MetricDefinitions.MetricCode.
    /// </summary>
    public static class Metric_code
    {
        /// <summary>
        /// DS01 and SS01 appear only as pairs ending _T1 and _T2; no bare DS01 or SS01 constant is
        /// defined.
        /// </summary>
        public const string DS01_T1 = "DS01_T1";
        public const string DS01_T2 = "DS01_T2";
        public const string FA01 = "FA01";
        public const string FA02 = "FA02";
        /// <summary>
        /// Being const, these strings are copied into calling code when it compiles, so changing
        /// one value requires rebuilding those callers too.
        /// </summary>
        public const string HC01 = "HC01";
        public const string HC02 = "HC02";
        public const string HC03 = "HC03";
        public const string PE04 = "PE04";
        public const string QM02 = "QM02";
        public const string QM03 = "QM03";
        public const string QM04 = "QM04";
        public const string QM05 = "QM05";
        public const string QM06 = "QM06";
        public const string QM07 = "QM07";
        public const string QM08 = "QM08";
        public const string QM09 = "QM09";
        public const string SB02 = "SB02";
        public const string SB03 = "SB03";
        public const string SM01 = "SM01";
        public const string SM02 = "SM02";
        public const string SM03 = "SM03";
        public const string SM04 = "SM04";
        public const string SO01 = "SO01";
        public const string SO02 = "SO02";
        public const string SO04 = "SO04";
        public const string SO09 = "SO09";
        public const string SO10 = "SO10";
        public const string SS01_T1 = "SS01_T1";
        public const string SS01_T2 = "SS01_T2";
        public const string WA03 = "WA03";
        public const string WM01 = "WM01";
    }
}
