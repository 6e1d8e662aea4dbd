// Stand-in for a Pulsar producer: no Pulsar server can be had here, so the messages that Utility.SendByPulsarClient
// sends are kept on this machine, one JSON line per message in PulsarMessages/<topic>.jsonl under the working folder,
// and each gets the MessageId of its position in its topic.
using System;
using System.IO;
using System.Linq;
using DotPulsar;
using Newtonsoft.Json;

namespace DataManagerAPI.Stubs
{
    public static class PulsarProducerStandIn
    {
        private static readonly object Lock = new object();

        public static MessageId Send(string serviceUrl, string topic, string message)
        {
            lock (Lock)
            {
                string dir = Path.Combine(Directory.GetCurrentDirectory(), "PulsarMessages");
                Directory.CreateDirectory(dir);
                string file = Path.Combine(dir, string.Concat(topic.Split(Path.GetInvalidFileNameChars())) + ".jsonl");
                ulong entryId = File.Exists(file) ? (ulong)File.ReadLines(file).LongCount() : 0UL;
                File.AppendAllText(file, JsonConvert.SerializeObject(new { serviceUrl, topic, message, sentUtc = DateTime.UtcNow }) + Environment.NewLine);
                return new MessageId(0, entryId, -1, -1);
            }
        }
    }
}
