/*
 * Holds a Name string plus eight further string columns, from Debug through Security.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class LogfileLogfiles
    {
        public string Name { get; set; }
        /// <summary>
        /// None of these eight columns is a bool or enum, so any text fits and this class checks
        /// none of it.
        /// </summary>
        public string Debug { get; set; }
        public string Dtmf { get; set; }
        public string Error { get; set; }
        public string Fax { get; set; }
        public string Notice { get; set; }
        public string Verbose { get; set; }
        public string Warning { get; set; }
        public string Security { get; set; }
    }
}
