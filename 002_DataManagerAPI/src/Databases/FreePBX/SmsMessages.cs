/*
 * Holds the fields of one message as settable properties, with no logic.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class SmsMessages
    {
        public int Id { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Cnam { get; set; }
        public string Direction { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// Delivered and Read are plain bools, so both default to false on a new instance.
        /// </summary>
        public bool Delivered { get; set; }
        public bool Read { get; set; }
        public string Adaptor { get; set; }
        public string Emid { get; set; }
        public string Threadid { get; set; }
        public int Didid { get; set; }
        /// <summary>
        /// Timestamp is a 32-bit int, so it can hold at most 2147483647.
        /// </summary>
        public int Timestamp { get; set; }
    }
}
