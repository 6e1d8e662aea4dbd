/*
 * Analog port settings keyed by a nullable Port. The gains are held as strings, so they are never
 * parsed or range-checked here.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class DahdiAnalog
    {
        public int? Port { get; set; }
        public string Type { get; set; }
        public string Signalling { get; set; }
        public string Group { get; set; }
        public string Context { get; set; }
        public string Txgain { get; set; }
        public string Rxgain { get; set; }
    }
}
