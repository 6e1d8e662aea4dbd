using System;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.DomainObject.ViewModel;
using FensaTix.Repository;

namespace FensaTix.Service
{
    /// <summary>
    /// Reminds a user to change the password, through a notification of the user.
    /// </summary>
    public class PasswordChangeService
    {
        /// <summary>The text of a reminder that comes without one.</summary>
        public const string DefaultReminder = "Your password has not been changed for a long time. Please change your password.";

        private readonly NotificationMessagesRepository _notificationMessagesRepository;
        private readonly NotificationUserLinksRepository _notificationUserLinksRepository;

        public PasswordChangeService()
        {
            _notificationMessagesRepository = new NotificationMessagesRepository();
            _notificationUserLinksRepository = new NotificationUserLinksRepository();
        }

        /// <summary>
        /// Stores the reminder message and an unread link of it to the user.
        /// </summary>
        public void CreateNotification(NotificationVM notificationVM)
        {
            if (notificationVM?.UserId == null)
            {
                throw new Exception("UserId is required.");
            }

            var message = new NotificationMessages
            {
                Id = Guid.NewGuid(),
                MessageContent = string.IsNullOrEmpty(notificationVM.MessageContent) ? DefaultReminder : notificationVM.MessageContent,
                NotificationDateTime = notificationVM.NotificationDateTime ?? DateTime.UtcNow,
            };
            _notificationMessagesRepository.Create(message);

            _notificationUserLinksRepository.Create(new NotificationUserLinks
            {
                Id = Guid.NewGuid(),
                NotificationMessageId = message.Id,
                UserId = notificationVM.UserId,
                ReadStatus = NotificationService.Unread,
                NotificationReadSource = notificationVM.NotificationReadSource,
            });
        }
    }
}
