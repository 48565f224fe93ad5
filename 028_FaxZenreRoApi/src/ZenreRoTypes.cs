using System;
using System.Collections.Generic;
using System.Linq;
using Fax.Localization;

namespace Fax.ZenreRoApi
{
    /// <summary>
    /// Delivery outcome of an outbound job (StatusResult.Status) or of a delivery report (DocumentInfo.Status).
    /// </summary>
    public enum DeliveryStatus
    {
        Unknown,
        Success,
        Failed,
        InProgress
    }

    /// <summary>
    /// Identifies a queued inbound document: its job ID ("xdn+mrn") and its queue item.
    /// </summary>
    public class QueuedDocumentId
    {
        public string JobId { get; set; }

        public QueueId QueueId { get; set; }
    }

    /// <summary>
    /// A queue item at the service: the exchange (XDN), queue name and item ID.
    /// </summary>
    public class QueueId
    {
        public QueueId(string xdn, string queueName, string itemId)
        {
            Xdn = xdn;
            QueueName = queueName;
            ItemId = itemId;
        }

        public string Xdn { get; private set; }

        public string QueueName { get; private set; }

        public string ItemId { get; private set; }
    }

    /// <summary>
    /// A text of name/value pairs such as "owner=abc;x=1" (pair separator ';', value separator '=').
    /// Names match case-insensitively; a missing name reads as null; pairs keep their order.
    /// </summary>
    public class NameValuePairs
    {
        private readonly List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
        private readonly char pairSeparator;
        private readonly char valueSeparator;

        public NameValuePairs(string text, char pairSeparator, char valueSeparator)
        {
            this.pairSeparator = pairSeparator;
            this.valueSeparator = valueSeparator;
            foreach (string pair in (text ?? string.Empty).Split(new[] { pairSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                int at = pair.IndexOf(valueSeparator);
                this[at < 0 ? pair.Trim() : pair.Substring(0, at).Trim()] = at < 0 ? string.Empty : pair.Substring(at + 1);
            }
        }

        public string this[string name]
        {
            get
            {
                int index = IndexOf(name);
                return index < 0 ? null : pairs[index].Value;
            }
            set
            {
                int index = IndexOf(name);
                if (index < 0)
                    pairs.Add(new KeyValuePair<string, string>(name, value));
                else
                    pairs[index] = new KeyValuePair<string, string>(pairs[index].Key, value);
            }
        }

        public override string ToString()
        {
            return string.Join(pairSeparator.ToString(), pairs.Select(p => p.Key + valueSeparator + p.Value));
        }

        private int IndexOf(string name)
        {
            return pairs.FindIndex(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// The account is assigned to another owner (channel) than the one using it.
    /// </summary>
    public class OwnerException : Exception
    {
        public OwnerException(string user, string expectedOwner, string actualOwner, bool verbose)
            : base(verbose
                ? new LocalizedString(typeof(OwnerException), "OwnerMismatchVerbose", "The account {0} is assigned to {1}, not to {2}.", user, actualOwner, expectedOwner)
                : new LocalizedString(typeof(OwnerException), "OwnerMismatch", "The account {0} is assigned to another owner.", user))
        {
        }
    }

    /// <summary>
    /// The service refuses the account (for example, it is inactive).
    /// </summary>
    public class AccountException : Exception
    {
        public AccountException(string message)
            : base(message)
        {
        }
    }
}
