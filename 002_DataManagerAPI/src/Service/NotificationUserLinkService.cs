/*
 * Reads and inserts NotificationUserLinks rows through the RetailCamControlPanelContext given to
 * the constructor, which both methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DataManagerAPI.Databases.RetailCamControlPanel;

namespace DataManagerAPI.Service
{
    public class NotificationUserLinkService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;

        public NotificationUserLinkService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
        }

        /// <summary>
        /// The predicate is an expression tree so the context can translate it into the query.
        /// ToList runs the query at once and returns an empty list when nothing matches.
        /// </summary>
        public List<NotificationUserLinks> GetNotificationUserLink(Expression<Func<NotificationUserLinks, bool>> where)
        {

            List<NotificationUserLinks> notificationUserLinksList = new List<NotificationUserLinks>();

            notificationUserLinksList = this.retailCamControlPanelContext.NotificationUserLinks.Where(where).ToList();

            return notificationUserLinksList;
        }


        /// <summary>
        /// SaveChanges commits the insert before Id is read, so any key assigned during the save is
        /// the one returned.
        /// </summary>
        public System.Guid CreateNotificationUserLink(NotificationUserLinks NotificationUserLink)
        {

            this.retailCamControlPanelContext.NotificationUserLinks.Add(NotificationUserLink);

            retailCamControlPanelContext.SaveChanges();

            return NotificationUserLink.Id;


        }
    }
}
