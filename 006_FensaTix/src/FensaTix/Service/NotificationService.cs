using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.DomainObject.ViewModel;
using FensaTix.Repository;

namespace FensaTix.Service
{
    /// <summary>
    /// The notifications of a user (NotificationUserLinks with their NotificationMessages): the list, the unread
    /// count, and marking them read.
    /// </summary>
    public class NotificationService
    {
        /// <summary>ReadStatus of a notification the user has not read.</summary>
        public const int Unread = 0;
        /// <summary>ReadStatus of a notification the user has read.</summary>
        public const int Read = 1;

        private readonly NotificationUserLinksRepository _notificationUserLinksRepository;
        private readonly NotificationMessagesRepository _notificationMessagesRepository;

        public NotificationService()
        {
            _notificationUserLinksRepository = new NotificationUserLinksRepository();
            _notificationMessagesRepository = new NotificationMessagesRepository();
        }

        /// <summary>
        /// One page (offset, limit) of the user's notifications, newest first, with the total count.
        /// </summary>
        public object GetNotificationList(long userId, long limit, long offset)
        {
            var links = _notificationUserLinksRepository.GetWhere(l => l.UserId == userId);
            var messageIds = links.Select(l => l.NotificationMessageId).Distinct().ToList();
            var messages = _notificationMessagesRepository.GetWhere(m => messageIds.Contains(m.Id)).ToDictionary(m => m.Id);

            var list = links
                .Where(l => messages.ContainsKey(l.NotificationMessageId))
                .Select(l => ToNotificationVM(l, messages[l.NotificationMessageId]))
                .OrderByDescending(n => n.NotificationDateTime)
                .Skip((int)offset)
                .Take((int)limit)
                .ToList();

            return new { TotalCount = links.Count, NotificationList = list };
        }

        /// <summary>
        /// How many of the user's notifications are unread.
        /// </summary>
        public object GetUnreadNotificationCount(long userId)
        {
            return _notificationUserLinksRepository.GetWhere(l => l.UserId == userId && l.ReadStatus == Unread).Count;
        }

        /// <summary>
        /// Marks each given notification (by its link Id) read now, from the read source it names.
        /// </summary>
        public void MarkAsRead(List<NotificationVM> notifications)
        {
            foreach (var notification in notifications)
            {
                var link = _notificationUserLinksRepository.GetOne(l => l.Id == notification.Id);
                if (link == null)
                {
                    throw new Exception($"Notification {notification.Id} not found.");
                }
                link.ReadStatus = Read;
                link.ReadStatusUpdatedDateTime = DateTime.UtcNow;
                link.NotificationReadSource = notification.NotificationReadSource;
                _notificationUserLinksRepository.Update(link);
            }
        }

        private static NotificationVM ToNotificationVM(NotificationUserLinks link, NotificationMessages message)
        {
            return new NotificationVM
            {
                Id = link.Id,
                NotificationMessageId = message.Id,
                UserId = link.UserId,
                MessageContent = message.MessageContent,
                NotificationDateTime = message.NotificationDateTime,
                ReadStatus = link.ReadStatus,
                ReadStatusUpdatedDateTime = link.ReadStatusUpdatedDateTime,
                NotificationReadSource = link.NotificationReadSource,
            };
        }
    }
}
