using System;
using System.Threading.Tasks;
using DataManagerAPI.Service;

namespace DataManagerAPI.Helpers
{
    public static partial class Utility
    {
        /// <summary>
        /// Produces the payload to the Kafka topic of the KafkaServerUrl setting (held on this machine by the producer
        /// stand-in); the task ends when the message is stored.
        /// </summary>
        public static Task KafkaProduceAsync(string topic, string payload)
        {
            return Task.FromResult(Stubs.KafkaProducerStandIn.Produce(SystemSettingService.GetKafkaServerUrl(), topic, payload));
        }

        /// <summary>
        /// A UTC time as the clock of the time zone shows it.
        /// </summary>
        public static DateTime ConvertUtcToTimeZone(DateTime utcDateTime, TimeZoneInfo timeZone)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc), timeZone);
        }
    }
}
