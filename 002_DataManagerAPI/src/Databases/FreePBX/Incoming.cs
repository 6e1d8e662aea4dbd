/*
 * Holds one row of settings: fifteen strings, a nullable bool Privacyman and a nullable int
 * DelayAnswer.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class Incoming
    {
        public string Cidnum { get; set; }
        public string Extension { get; set; }
        public string Destination { get; set; }
        /// <summary>
        /// Privacyman is bool?, so null is a third state apart from true and false.
        /// </summary>
        public bool? Privacyman { get; set; }
        public string Alertinfo { get; set; }
        public string Ringing { get; set; }
        public string Fanswer { get; set; }
        public string Mohclass { get; set; }
        public string Description { get; set; }
        public string Grppre { get; set; }
        /// <summary>
        /// DelayAnswer is int?, so a missing value stays null and is not read as 0.
        /// </summary>
        public int? DelayAnswer { get; set; }
        public string Pricid { get; set; }
        /// <summary>
        /// Pmmaxretries and Pmminlength are held as strings, not numbers.
        /// </summary>
        public string Pmmaxretries { get; set; }
        public string Pmminlength { get; set; }
        public string Reversal { get; set; }
        public string Rvolume { get; set; }
        public string IndicationZone { get; set; }
    }
}
