using System.Collections.Generic;
using System.Threading.Tasks;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// The helpers the bus counting pipeline of the data retriever calls: Druid SQL without blocking and the Kafka
    /// producer.
    /// </summary>
    public static partial class Utility
    {
        /// <summary>
        /// Runs a Druid SQL body ({"query": ...}) as QueryDruid does, on a worker thread.
        /// </summary>
        public static Task<ResponseVM> QueryDruidAsyc(string body)
        {
            return Task.Run(() => QueryDruid(body));
        }

        /// <summary>
        /// Produces each message, in order, to the Kafka topic of the KafkaServerUrl setting (held on this machine by
        /// the producer stand-in).
        /// </summary>
        public static void KafkaProduce(string topic, List<string> messages)
        {
            string servers = SystemSettingService.GetKafkaServerUrl();
            foreach (string message in messages)
            {
                Stubs.KafkaProducerStandIn.Produce(servers, topic, message);
            }
        }
    }
}
