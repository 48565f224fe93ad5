/*
 * A document folder as a client sees it: identity and parent, a Filter tagged with DocumentFilter,
 * and flags marking built-in, default and trash folders. A set of Can flags states which document
 * actions the folder permits. Sort choices come with a default id and direction.
 */
using System.Diagnostics;

namespace Fax.WebApi
{
	[DebuggerDisplay("Id={Id}, UserId={UserId}, Name={Name}, IsGroup={IsGroup}")]
	public class DocumentFolder : IId
	{
		/// <summary>
		/// Only Links is pre-set to an empty array; SortOptions stays null until assigned.
		/// </summary>
		public DocumentFolder()
		{
			Links = new Link[0];
		}

		public string Id { get; set; }
		public string ParentId { get; set; }
		
		[EnumNameType(typeof(DocumentFilter))]
		public string Filter { get; set; }
		
		public bool IsBuiltIn { get; set; }
		public bool IsDefault { get; set; }
		public bool IsTrash { get; set; }

		public bool CanPrint { get; set; }
		public bool CanSave { get; set; }
		public bool CanUndelete { get; set; }
		public bool CanDelete { get; set; }
		public bool CanEmpty { get; set; }
		public bool CanRetry { get; set; }
		public bool CanForwardInternally { get; set; }
		public bool CanForwardExternally { get; set; }
		public bool CanRoute { get; set; }
		public bool CanSendNow { get; set; }
		public bool CanCancel { get; set; }
		public bool CanResend { get; set; }
		
		public string UserId { get; set; }
		public string DisplayName { get; set; }

		public ItemDescriptor[] SortOptions { get; set; }
		public string DefaultSortId { get; set; }
		public bool DefaultSortDescending { get; set; }

		public Link[] Links { get; set; }
	}
}
