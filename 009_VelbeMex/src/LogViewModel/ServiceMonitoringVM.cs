/*
 * Log record for one service ping; its int Status hides the inherited string Status.
 */
using VelbeMex.ViewModel;
using System;

namespace VelbeMex.LogViewModel
{
    public class ServiceMonitoringVM : LogBaseVM
    {
        public string ServiceId { get; set; }
        public DateTime PingDateUTCTime { get; set; }
        public int Status { get; set; }
    }
}
