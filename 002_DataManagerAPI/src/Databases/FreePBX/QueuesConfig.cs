/*
 * Holds one flat set of settings as settable properties, with no logic or validation.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class QueuesConfig
    {
        public string Extension { get; set; }
        public string Descr { get; set; }
        public string Grppre { get; set; }
        public string Alertinfo { get; set; }
        /// <summary>
        /// Ringing and Cwignore are plain bools, so they default to false and have no unset state.
        /// </summary>
        public bool Ringing { get; set; }
        /// <summary>
        /// Maxwait is a string, so any numeric use needs parsing.
        /// </summary>
        public string Maxwait { get; set; }
        public string Password { get; set; }
        public string IvrId { get; set; }
        public string Dest { get; set; }
        public bool Cwignore { get; set; }
        /// <summary>
        /// The bool? and int? properties from here on default to null, so an unset value stays
        /// distinct from false or 0.
        /// </summary>
        public bool? Queuewait { get; set; }
        public bool? UseQueueContext { get; set; }
        public bool? Togglehint { get; set; }
        public bool? Qnoanswer { get; set; }
        public bool? Callconfirm { get; set; }
        public int? CallconfirmId { get; set; }
        public string Qregex { get; set; }
        public int? AgentannounceId { get; set; }
        public int? JoinannounceId { get; set; }
        public string MonitorType { get; set; }
        public int? MonitorHeard { get; set; }
        public int? MonitorSpoken { get; set; }
        public string CallbackId { get; set; }
    }
}
