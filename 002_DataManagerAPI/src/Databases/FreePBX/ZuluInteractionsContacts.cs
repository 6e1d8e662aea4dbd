/*
 * Holds a string Id and several strings, plus the nullable ints ZuluId, UsermanId and
 * ContactmanId, which default to null.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class ZuluInteractionsContacts
    {
        public string Id { get; set; }
        public int? ZuluId { get; set; }
        public string Type { get; set; }
        public string Calleridnumber { get; set; }
        public int? UsermanId { get; set; }
        public string Calleridname { get; set; }
        public string Linkedid { get; set; }
        public int? ContactmanId { get; set; }
    }
}
