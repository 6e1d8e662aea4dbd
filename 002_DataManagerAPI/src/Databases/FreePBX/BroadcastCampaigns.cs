/*
 * Plain data holder for a broadcast campaign, with get/set properties only and no validation or
 * behaviour, so any consistency between fields is left to the code that fills it.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class BroadcastCampaigns
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string EmailSettings { get; set; }
        /// <summary>
        /// Active and Completed are bytes, not bools, so any value from 0 to 255 can be stored and
        /// nothing here limits them to 0 or 1.
        /// </summary>
        public byte Active { get; set; }
        /// <summary>
        /// Nothing checks that a start time or date comes before its finish, or that the weekday
        /// ints fall in a range.
        /// </summary>
        public TimeSpan TimeStart { get; set; }
        public TimeSpan TimeFinish { get; set; }
        public int WeekdayStart { get; set; }
        public int WeekdayFinish { get; set; }
        public DateTime DateStart { get; set; }
        public DateTime DateFinish { get; set; }
        public string DestinationPerson { get; set; }
        public string DestinationMachine { get; set; }
        public byte Completed { get; set; }
        public string Callerid { get; set; }
        public string Uniqueid { get; set; }
        /// <summary>
        /// Concurrentcalls, Retries and Dupes are nullable, so null is a separate state from zero.
        /// </summary>
        public int? Concurrentcalls { get; set; }
        public int? Retries { get; set; }
        public string Prefix { get; set; }
        public int? Dupes { get; set; }
    }
}
