/*
 * One phone number for a contact entry, joined by Entryid. It stores the raw number alongside its
 * split-out parts, each as a separate string that this class never checks against the others.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class ContactmanagerEntryNumbers
    {
        public int Id { get; set; }
        public int Entryid { get; set; }
        public string Number { get; set; }
        public string Extension { get; set; }
        public string Countrycode { get; set; }
        public string Nationalnumber { get; set; }
        public string Regioncode { get; set; }
        public string Locale { get; set; }
        public string Stripped { get; set; }
        public string Type { get; set; }
        public string Flags { get; set; }
        public string E164 { get; set; }
        /// <summary>
        /// Possibleshort is a nullable bool, so null is distinct from false.
        /// </summary>
        public bool? Possibleshort { get; set; }
    }
}
