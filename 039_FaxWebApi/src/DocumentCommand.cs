/*
 * Describes one action on a document or folder as a flat request. Action holds a DocumentAction
 * member name, and the other fields are filled only as that action needs. The static factories set
 * Action through the enum's ToString, so the name always matches a DocumentAction member. Every
 * field a factory does not assign stays null.
 */
using System;

namespace Fax.WebApi
{
	public class DocumentCommand : IId
	{
		public string Id { get; set; }

		/// <summary>
		/// Each factory fills Action plus only the fields it is given. For example, Undelete("d1")
		/// yields Action "Undelete" and DocumentId "d1", with every other field null.
		/// </summary>
		public static DocumentCommand Undelete(string documentId)
		{
			return new DocumentCommand
			{
				Action = DocumentAction.Undelete.ToString(),
				DocumentId = documentId
			};
		}

		/// <summary>
		/// EmptyTrash names no document or folder, unlike EmptyFolder, which sets FolderId.
		/// </summary>
		public static DocumentCommand EmptyTrash()
		{
			return new DocumentCommand
			{
				Action = DocumentAction.EmptyTrash.ToString(),
			};
		}

		public static DocumentCommand EmptyFolder(string folderId)
		{
			return new DocumentCommand
			{
				Action = DocumentAction.EmptyFolder.ToString(),
				FolderId = folderId
			};
		}

		public static DocumentCommand SendNow(string documentId)
		{
			return new DocumentCommand
			{
				Action = DocumentAction.SendNow.ToString(),
				DocumentId = documentId
			};
		}

		public static DocumentCommand ReleaseHold(string documentId)
		{
			return new DocumentCommand
			{
				Action = DocumentAction.ReleaseHold.ToString(),
				DocumentId = documentId
			};
		}

		public static DocumentCommand Retry(string documentId)
		{
			return new DocumentCommand
			{
				Action = DocumentAction.Retry.ToString(),
				DocumentId = documentId
			};
		}

		/// <summary>
		/// Same action as the one-argument Retry, but it also sets Destination; the shorter
		/// overload leaves Destination null.
		/// </summary>
		public static DocumentCommand Retry(string documentId, string destination)
		{
			return new DocumentCommand
			{
				Action = DocumentAction.Retry.ToString(),
				DocumentId = documentId,
				Destination = destination,
			};
		}

		public static DocumentCommand Cancel(string documentId)
		{
			return new DocumentCommand
			{
				Action = DocumentAction.Cancel.ToString(),
				DocumentId = documentId
			};
		}

		/// <summary>
		/// PrinterId holds the printer id passed in for the Print action.
		/// </summary>
		public static DocumentCommand Print(string documentId, string printerId)
		{
			return new DocumentCommand
			{
				Action = DocumentAction.Print.ToString(),
				DocumentId = documentId,
				PrinterId = printerId,
			};
		}

		/// <summary>
		/// Forward puts several recipients in UserIds, whereas Route puts a single one in UserId.
		/// Both record the audit comment.
		/// </summary>
		public static DocumentCommand Forward(string documentId, string[] recipientIds, string auditComment)
		{
			return new DocumentCommand
			{
				Action = DocumentAction.Forward.ToString(),
				DocumentId = documentId,
				UserIds = recipientIds,
				AuditComment = auditComment,
			};
		}

		public static DocumentCommand Route(string documentId, string recipientId, string auditComment)
		{
			return new DocumentCommand
			{
				Action = DocumentAction.Route.ToString(),
				DocumentId = documentId,
				UserId = recipientId,
				AuditComment = auditComment,
			};
		}

		/// <summary>
		/// The factories store the DocumentAction member name produced by ToString here.
		/// </summary>
		[EnumNameType(typeof(DocumentAction))]
		public string Action { get; set; }

		public string DocumentId { get; set; }
		public string AuditComment { get; set; }
		public string Destination { get; set; }
		public string PrinterId { get; set; }
		public string UserId { get; set; }
		public string[] UserIds { get; set; }
		public string FolderId { get; set; }
	}
}
