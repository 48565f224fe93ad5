using System;
using System.Data;
using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// The recipients (NewDocRecipients rows) of a document.
	/// </summary>
	public class Recipients : ApiBaseTable
	{
		/// <summary>
		/// The recipients of a saved NewDoc, or an empty list for a new document.
		/// </summary>
		internal Recipients(Server ServerConnection, object Parent) : base(ServerConnection, Parent)
		{
			NewDoc doc = Parent as NewDoc;
			if (doc != null && doc.Row != null && doc.handle != 0)
				ExecSelect(SqlTable.NewDocRecipients, FormatParamEqual(Column.NewDocRecipients.NewDocHandle, doc.handle));
			else
				GetSchema(SqlTable.NewDocRecipients);
		}

		/// <summary>
		/// One recipient of each contact, to its fax number.
		/// </summary>
		internal Recipients(Server ServerConnection, object Parent, Contacts contacts) : base(ServerConnection, Parent)
		{
			GetSchema(SqlTable.NewDocRecipients);
			foreach (DataRow rowContact in contacts.Table.Rows)
			{
				DataRow rowRecipient = m_data.NewRow();
				CopyContact(rowContact, Contact.Type.Fax, ref rowRecipient);
				m_data.Rows.Add(rowRecipient);
			}
		}

		/// <summary>
		/// Fills a recipient row from a contact row, sending to the contact's address of the given type.
		/// </summary>
		public static void CopyContact(DataRow rowContact, Contact.Type type, ref DataRow rowRecipient)
		{
			Column.Contacts colDest = type == Contact.Type.Email ? Column.Contacts.EmailAddress
				: type == Contact.Type.SMS ? Column.Contacts.MobilePhone
				: type == Contact.Type.Group ? Column.Contacts.ID : Column.Contacts.PrimaryFax;
			ApiBaseRow.CopyFields(new Enum[] {
				Column.Contacts.Name, Column.NewDocRecipients.ToName,
				Column.Contacts.Company, Column.NewDocRecipients.ToCompany,
				Column.Contacts.ID, Column.NewDocRecipients.ToContactNum,
				colDest, Column.NewDocRecipients.ToDestination }, rowContact, rowRecipient);
			rowRecipient[Column.NewDocRecipients.Type.ToString()] = type.ToString();
		}

		public static Contact.Type RecipientToContactType(Recipient.Type type)
		{
			switch (type)
			{
				case Recipient.Type.PrimaryFax: return Contact.Type.Fax;
				case Recipient.Type.EmailAddress: return Contact.Type.Email;
				case Recipient.Type.MobilePhone: return Contact.Type.SMS;
				case Recipient.Type.DistributionList: return Contact.Type.Group;
				default: return Contact.Type.Invalid;
			}
		}

		public override Type GetContentType()
		{
			return typeof(Recipient);
		}

		public Recipient this[int Index]
		{
			get { return new Recipient(m_server, this, m_data.Rows[Index]); }
		}

		public Recipient New()
		{
			return new Recipient(m_server, this);
		}
	}
}
