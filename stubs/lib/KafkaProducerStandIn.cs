// Stand-in for a Kafka producer (Confluent.Kafka's IProducer.ProduceAsync): no Kafka broker can be had here, so the
// messages that Utility.KafkaProduceAsync produces are kept on this machine, one JSON line per message in
// KafkaMessages/<topic>.jsonl under the working folder, and each gets the offset of its position in its topic.
using System;
using System.IO;
using System.Linq;
using Confluent.Kafka;
using Newtonsoft.Json;

namespace DataManagerAPI.Stubs
{
    public static class KafkaProducerStandIn
    {
        private static readonly object Lock = new object();

        public static DeliveryResult<Null, string> Produce(string bootstrapServers, string topic, string message)
        {
            lock (Lock)
            {
                string dir = Path.Combine(Directory.GetCurrentDirectory(), "KafkaMessages");
                Directory.CreateDirectory(dir);
                string file = Path.Combine(dir, string.Concat(topic.Split(Path.GetInvalidFileNameChars())) + ".jsonl");
                long offset = File.Exists(file) ? File.ReadLines(file).LongCount() : 0L;
                File.AppendAllText(file, JsonConvert.SerializeObject(new { bootstrapServers, topic, message, producedUtc = DateTime.UtcNow }) + Environment.NewLine);
                return new DeliveryResult<Null, string>
                {
                    Topic = topic,
                    Partition = new Partition(0),
                    Offset = new Offset(offset),
                    Message = new Message<Null, string> { Value = message },
                    Status = PersistenceStatus.Persisted,
                };
            }
        }
    }
}
