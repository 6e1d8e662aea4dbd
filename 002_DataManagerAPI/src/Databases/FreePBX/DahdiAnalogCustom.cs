/*
 * Keyword/value pair attached to an analog port by DahdiAnalogPort.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DahdiAnalogCustom
    {
        public int DahdiAnalogPort { get; set; }
        public string Keyword { get; set; }
        public string Val { get; set; }
    }
}
