/*
 * Describes one scheduled job: its module, its job name, a command or class, a schedule string, a
 * maximum runtime and an execution order.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class CronJobs
    {
        public int Id { get; set; }
        public string Modulename { get; set; }
        public string Jobname { get; set; }
        public string Command { get; set; }
        public string Class { get; set; }
        public string Schedule { get; set; }
        public int MaxRuntime { get; set; }
        /// <summary>
        /// Enabled is nullable, so null is a third state beside true and false.
        /// </summary>
        public bool? Enabled { get; set; }
        public int ExecutionOrder { get; set; }
    }
}
