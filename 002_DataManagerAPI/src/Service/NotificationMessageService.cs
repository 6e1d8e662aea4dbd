/*
 * Reads and inserts NotificationMessages rows through the RetailCamControlPanelContext given to
 * the constructor, which both methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DataManagerAPI.Databases.RetailCamControlPanel;

namespace DataManagerAPI.Service
{
    public class NotificationMessageService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;

        public NotificationMessageService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
        }

        /// <summary>
        /// The predicate is an expression tree so the context can translate it into the query.
        /// ToList runs the query at once and returns an empty list when nothing matches.
        /// </summary>
        public List<NotificationMessages> GetNotificationMessage(Expression<Func<NotificationMessages, bool>> where)
        {

            List<NotificationMessages> notificationMessageList = new List<NotificationMessages>();

            notificationMessageList = this.retailCamControlPanelContext.NotificationMessages.Where(where).ToList();

            return notificationMessageList;
        }


        /// <summary>
        /// SaveChanges commits the insert before Id is read, so any key assigned during the save is
        /// the one returned.
        /// </summary>
        public System.Guid CreateNotificationMessage(NotificationMessages notificationMessage)
        {

            this.retailCamControlPanelContext.NotificationMessages.Add(notificationMessage);
            
            retailCamControlPanelContext.SaveChanges();

            return notificationMessage.Id;


        }
    }
}
