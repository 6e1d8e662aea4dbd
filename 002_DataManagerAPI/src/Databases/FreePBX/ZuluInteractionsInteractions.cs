/*
 * Holds one record with a string Id as settable properties, with no logic.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class ZuluInteractionsInteractions
    {
        public string Id { get; set; }
        public int StartTime { get; set; }
        public string Topic { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Close, Hidden and Closable are ints, not bools, so any int value fits and each defaults
        /// to 0.
        /// </summary>
        public int Close { get; set; }
        public int Hidden { get; set; }
        public string ConferenceNumber { get; set; }
        public int Closable { get; set; }
        public int? UpdatedAt { get; set; }
    }
}
