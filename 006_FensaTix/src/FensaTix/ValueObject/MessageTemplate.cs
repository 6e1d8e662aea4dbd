/*
 * Wraps a stored template row into an immutable id and content pair, built only through Create.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.ValueObject
{
    /// <summary>
    /// A message template: its text with &lt;Name&gt; placeholders.
    /// </summary>
    public class MessageTemplate
    {
        public long Id { get; }
        public string Content { get; }

        private MessageTemplate(long id, string content)
        {
            Id = id;
            Content = content;
        }

        /// <summary>
        /// Throws when no row was found, so a caller never holds a template without content.
        /// </summary>
        public static MessageTemplate Create(MessageTemplates messageTemplateEntity)
        {
            if (messageTemplateEntity == null)
            {
                throw new System.Exception("Message template not found");
            }
            return new MessageTemplate(messageTemplateEntity.Id, messageTemplateEntity.Content);
        }
    }
}
