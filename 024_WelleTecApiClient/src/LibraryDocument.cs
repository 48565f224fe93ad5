using System;

using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;
using WelleTec.Tools;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// Used to represent a single document in a document library. 
	/// </summary>
	public class LibraryDocument : ApiBaseRow
	{
		#region Initializers

		/// <summary>
		/// Initializes a new instance of the <see cref="LibraryDocument"/> class.
		/// Intended to be used within the API
		/// </summary>
		/// <param name="ServerConnection"></param>
		/// <param name="Parent"></param>
		internal LibraryDocument(Server ServerConnection, object Parent) : base(ServerConnection, Parent) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="LibraryDocument"/> class. Intended to be used
		/// within the API
		/// </summary>
		/// <param name="ServerConnection">The server connection to use.</param>
		/// <param name="Parent">The parent object for this object.</param>
		/// <param name="LibraryDocumentRow">The library document row to initialize from.</param>
		internal LibraryDocument(Server ServerConnection, object Parent, System.Data.DataRow LibraryDocumentRow) : base(ServerConnection, Parent, LibraryDocumentRow) { }


		#endregion
		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether this instance can be accessed locally.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if accessible from within the application; otherwise, <c>false</c>.
		/// </value>
		public bool AccessibleLocally
		{
			// All the publish, FOD and date switches below share the single Flags column, each as
			// one GFLAG bit. Setting one bit leaves the others unchanged.
			get { return get_Flag(Column.LibraryDocuments.Flags, (long)GFLAG.GFLAG_PUBLISHED_LOCAL); }
			set { set_Flag(Column.LibraryDocuments.Flags, (long)GFLAG.GFLAG_PUBLISHED_LOCAL, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance can be accessed via web.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if accessible via the web; otherwise, <c>false</c>.
		/// </value>
		public bool AccessibleWeb
		{
			get { return get_Flag(Column.LibraryDocuments.Flags, (long)GFLAG.GFLAG_PUBLISHED_WEB); }
			set { set_Flag(Column.LibraryDocuments.Flags, (long)GFLAG.GFLAG_PUBLISHED_WEB, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is accessible via Fax on Demand.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance can be accessed via Fax on Demand; otherwise, <c>false</c>.
		/// </value>
		public bool AccessibleFOD
		{
			get { return get_Flag(Column.LibraryDocuments.Flags, (long)GFLAG.GFLAG_PUBLISHED_FOD); }
			set { set_Flag(Column.LibraryDocuments.Flags, (long)GFLAG.GFLAG_PUBLISHED_FOD, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this document will be included in Fax on Demand
		/// automatically.
		/// </summary>
		/// <value><c>true</c> if included in Fax on Demand; otherwise, <c>false</c>.</value>
		public bool IncludeInFOD
		{
			get { return get_Flag(Column.LibraryDocuments.Flags, (long)GFLAG.GFLAG_INCLUDE_IN_FOD); }
			set { set_Flag(Column.LibraryDocuments.Flags, (long)GFLAG.GFLAG_INCLUDE_IN_FOD, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance has an expiration date.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance has an expiration date; otherwise, <c>false</c>.
		/// </value>
		public bool UseExpirationDate
		{
			// When this bit is clear, the library document filters ignore ExpirationDate, so the
			// date alone does not expire a document.
			get { return get_Flag(Column.LibraryDocuments.Flags, (long)GFLAG.GFLAG_DATES_EXPIRE); }
			set { set_Flag(Column.LibraryDocuments.Flags, (long)GFLAG.GFLAG_DATES_EXPIRE, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance has a starting date.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance has a starting date; otherwise, <c>false</c>.
		/// </value>
		public bool UseActivationDate
		{
			// When this bit is clear, the library document filters ignore ActivationDate, so the
			// date alone does not hold a document back.
			get { return get_Flag(Column.LibraryDocuments.Flags, (long)GFLAG.GFLAG_DATES_ACTIVE); }
			set { set_Flag(Column.LibraryDocuments.Flags, (long)GFLAG.GFLAG_DATES_ACTIVE, value); }
		}

		/// <summary>
		/// Gets or sets the date after which this document is active.
		/// </summary>
		/// <value>The activation date.</value>
		public DateTime ActivationDate
		{
			// The date is compared on the server against the current time after it is converted to
			// database time. See LibraryDocuments.DBDate.
			get { return get_datetimeProp(Column.LibraryDocuments.EmbargoDate); }
			set { set_Prop(Column.LibraryDocuments.EmbargoDate, value); }
		}

		/// <summary>
		/// Gets or sets the expiration date.
		/// </summary>
		/// <value>The expiration date.</value>
		public DateTime ExpirationDate
		{
			get { return get_datetimeProp(Column.LibraryDocuments.ExpireDate); }
			set { set_Prop(Column.LibraryDocuments.ExpireDate, value); }
		}

		/// <summary>
		/// Gets or sets the document library file ID.
		/// </summary>
		/// <value>The document library file ID.</value>
		/// <remarks>For Internal Use</remarks>
		public string ID
		{
			// This ID is also the value matched exactly by the LibraryDocuments constructor that
			// takes a string ID.
			get { return get_strProp(Column.LibraryDocuments.ObjectID); }
			set { set_Prop(Column.LibraryDocuments.ObjectID, value); }
		}

		/// <summary>
		/// Gets or sets the document library file description.
		/// </summary>
		/// <value>The description.</value>
		/// <remarks>Internal Use</remarks>
		public string Description
		{
			get { return get_strProp(Column.LibraryDocuments.Description); }
			set { set_Prop(Column.LibraryDocuments.Description, value); }
		}

		/// <summary>
		/// Gets or sets the name of the document library file.
		/// </summary>
		/// <value>The name of the document library file.</value>
		/// <remarks>Internal Use</remarks>
		public string FileName
		{
			get { return get_strProp(Column.LibraryDocuments.FileName); }
			set { set_Prop(Column.LibraryDocuments.FileName, value); }
		}

		#endregion
	}
}
