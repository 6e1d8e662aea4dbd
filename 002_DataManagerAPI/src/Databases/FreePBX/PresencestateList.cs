/*
 * Carries an int Id with the strings Type and Message, with no logic or validation.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class PresencestateList
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
    }
}
