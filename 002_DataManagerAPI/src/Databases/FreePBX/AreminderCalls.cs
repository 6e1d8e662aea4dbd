/*
 * Mutable record of a call entry: ids, name, number, a bool status, a retry count, optional
 * appointment and call-time ints, and notes.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class AreminderCalls
    {
        public int Id { get; set; }
        public int Arid { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public bool Status { get; set; }
        public int Retry { get; set; }
        public int? Appointment { get; set; }
        public int? Calltime { get; set; }
        public int Length { get; set; }
        public string Notes { get; set; }
    }
}
