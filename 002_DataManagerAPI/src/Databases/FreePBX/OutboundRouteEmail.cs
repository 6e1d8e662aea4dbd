/*
 * Ties an integer RouteId to four strings: email from, to, subject and body.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class OutboundRouteEmail
    {
        /// <summary>
        /// RouteId is a plain int, so it defaults to 0 when unset.
        /// </summary>
        public int RouteId { get; set; }
        public string Emailfrom { get; set; }
        public string Emailto { get; set; }
        public string Emailsubject { get; set; }
        public string Emailbody { get; set; }
    }
}
