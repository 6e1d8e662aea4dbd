/*
 * Control-panel notification action of a rule. Its JSON payload holds a template id, recipient ids
 * and groups, literal content and a notification type. UpdatePayload merges a partial payload into
 * the stored one. ConstructMessageObjects resolves the recipient users, picks the content, and
 * returns one notification message per user. The message template repository is created only on
 * first use.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.DomainObject.ViewModel;
using FensaTix.TORTELIOEnum;
using FensaTix.Repository;
using FensaTix.Service;
using FensaTix.Utility;
using FensaTix.ValueObject;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FensaTix.DomainObject
{
    public class ControlPanelNotificationRuleAction : RuleAction
    {
        private MessageTemplatesRepository _messageTemplatesRepository;
        private MessageTemplatesRepository MessageTemplatesRepository
        {
            get
            {
                if (_messageTemplatesRepository == null)
                    _messageTemplatesRepository = new MessageTemplatesRepository();

                return _messageTemplatesRepository;
            }
        }

        public ControlPanelNotificationRuleAction(RuleEngineActions ruleActionEntity) : base(ruleActionEntity)
        {
        }

        /// <summary>
        /// Only fields present in the new payload overwrite the stored ones. For example,
        /// {"MessageContent":"Hi"} changes the text but keeps the template id, recipients and type.
        /// A field therefore cannot be cleared to null this way.
        /// </summary>
        public override void UpdatePayload(string payload)
        {
            ControlPanelNotificationPayload oldPayloadObj = Payload.Deserialize<ControlPanelNotificationPayload>();
            ControlPanelNotificationPayload newPayloadObj = payload.Deserialize<ControlPanelNotificationPayload>();

            if (newPayloadObj.MessageTemplateId.HasValue)
                oldPayloadObj.MessageTemplateId = newPayloadObj.MessageTemplateId;

            if (newPayloadObj.RecipientIds != null)
                oldPayloadObj.RecipientIds = newPayloadObj.RecipientIds;

            if (newPayloadObj.RecipientGroups != null)
                oldPayloadObj.RecipientGroups = newPayloadObj.RecipientGroups;

            if (newPayloadObj.MessageContent != null)
                oldPayloadObj.MessageContent = newPayloadObj.MessageContent;

            if (newPayloadObj.NotificationType.HasValue)
                oldPayloadObj.NotificationType = newPayloadObj.NotificationType;

            base.UpdatePayload(JsonConvert.SerializeObject(oldPayloadObj));
        }

        /// <summary>
        /// Throws when the ids and groups resolve to no users. A template id, when set, takes
        /// precedence over MessageContent: the content is then built from that template and the
        /// rule instance made from RuleId. NotificationType.Value throws if the payload has no
        /// type.
        /// </summary>
        public override List<object> ConstructMessageObjects()
        {
            try
            {
                var payload = Payload.Deserialize<ControlPanelNotificationPayload>();
                
                var receipients = MessageContentService.GetRecipientUsers(payload.RecipientIds, payload.RecipientGroups);
                if (receipients.Count <= 0)
                {
                    throw new Exception("No receipient being found");
                }

                string msgContent = payload.MessageContent;
                if (payload.MessageTemplateId.HasValue && payload.MessageTemplateId.HasValue)
                {
                    var msgTemplate = MessageTemplate.Create(MessageTemplatesRepository.GetOneById(payload.MessageTemplateId.Value));
                    var rule = ClientServer_RuleFactory.CreateInstance(RuleId);
                    msgContent = MessageContentService.ConstructMessageContent(msgTemplate, rule);
                }

                // Builds one message per resolved user, each with the same content and
                // notification type.
                return receipients.Select(user => new ControlPanelNotificationMessage
                {
                    UserId = user.Id,
                    NotificationType = payload.NotificationType.Value,
                    MessageContent = msgContent,
                }).ToList<object>();

            }catch(Exception e)
            {
                throw e;
            }
            
        }
    }
}
