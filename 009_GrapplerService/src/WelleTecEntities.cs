/*
 * Entity Framework context over a SqlClient database. One constructor builds an entity connection
 * string from a registry value, and the other uses a named config entry. Each DbSet exposes one
 * mapped entity type for queries and saves.
 */
using System.Data.Entity;

namespace GrapplerService
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using WelleTec.Tools.Database;
    using WelleTec.Tools.Registry;
    using WelleTec.Tools.Configuration;

    /// <summary>
    /// Database-first context: the model comes from the WelleTec csdl, ssdl and msl resources,
    /// never from code-first conventions.
    /// </summary>
    public class WelleTecEntities : DbContext
    {
        /// <summary>
        /// Uses the registry-built connection string rather than the config entry that the
        /// parameterless constructor uses.
        /// </summary>
        public WelleTecEntities(bool useThisOne) : base(GetConnectionString())
        {
        }

        private static string GetConnectionString()
        {
            // Reads the stored connection value from the product's base registry key, and the
            // builder on the next line parses it.
            var regValue = RegistryUtil.GetValue<string>(ProductInfo.GetBaseRegKey(""), "ADO SQLConnection", "");
            var dbConnectionString = CommonConnectionStringBuilder.FromDbConnectionString(regValue);
            // The password is decrypted using the database service identity and the installed
            // version, before the builder is turned into a SqlClient connection string.
            dbConnectionString.DecryptPassword(ProductInfo.Service.Database, ProductInfo.GetInstalledVersion(""));
            // MultipleActiveResultSets=True lets a lazy load open a second reader while a query's
            // reader is still open, and App sets the application name that SQL Server records for
            // the session.
            var myConnectionString = dbConnectionString.ToSqlConnectionString() + ";MultipleActiveResultSets=True;App=EntityFramework";
            return string.Format(@"metadata=res://*/WelleTec.csdl|res://*/WelleTec.ssdl|res://*/WelleTec.msl;provider=System.Data.SqlClient;provider connection string=""{0}""", myConnectionString);
        }

        /// <summary>
        /// Uses the named "WelleTecEntities" entry from the application config instead of the
        /// registry.
        /// </summary>
        public WelleTecEntities()
            : base("name=WelleTecEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Entity Framework calls this only when it must build the model from code, which
            // happens if the context receives a connection string without metadata; throwing here
            // stops that path.
            throw new UnintentionalCodeFirstException();
        }
    
        public DbSet<DocFile> DocFiles { get; set; }
        public DbSet<Document> Documents { get; set; }
        public DbSet<NewDocAttachment> NewDocAttachments { get; set; }
        public DbSet<NewDocRecipient> NewDocRecipients { get; set; }
        public DbSet<NewDoc> NewDocs { get; set; }
        public DbSet<Note> Notes { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<CoverSheet> CoverSheets { get; set; }
        public DbSet<History> Histories { get; set; }
        public DbSet<HistoryApproved> HistoryApproveds { get; set; }
        public DbSet<HistoryConversionError> HistoryConversionErrors { get; set; }
        public DbSet<HistoryDisapproved> HistoryDisapproveds { get; set; }
        public DbSet<HistoryFileRouted> HistoryFileRouteds { get; set; }
        public DbSet<HistoryGeneric> HistoryGenerics { get; set; }
        public DbSet<HistoryInterConnect> HistoryInterConnects { get; set; }
        public DbSet<HistoryLoc> HistoryLocs { get; set; }
        public DbSet<HistoryNetForward> HistoryNetForwards { get; set; }
        public DbSet<HistoryOCR> HistoryOCRs { get; set; }
        public DbSet<HistoryPrint> HistoryPrints { get; set; }
        public DbSet<HistoryRoute> HistoryRoutes { get; set; }
        public DbSet<HistorySecureDoc> HistorySecureDocs { get; set; }
        public DbSet<HistoryTRX> HistoryTRXes { get; set; }
        public DbSet<Globalization> Globalizations { get; set; }
        public DbSet<AuthToken> AuthTokens { get; set; }
        public DbSet<Contact> Contacts { get; set; }
        public DbSet<DistributionList> DistributionLists { get; set; }
        public DbSet<Printer> Printers { get; set; }
        public DbSet<Audit> Audits { get; set; }
        public DbSet<Configuration> Configurations { get; set; }
        public DbSet<Delegate> Delegates { get; set; }
        public DbSet<Group> Groups { get; set; }
        public DbSet<DocumentTag> DocumentTags { get; set; }
        public DbSet<BillingCode> BillingCodes { get; set; }
        public DbSet<UserFolder> UserFolders { get; set; }
        public DbSet<LibraryDocument> LibraryDocuments { get; set; }
        public DbSet<GroupLibDoc> GroupLibDocs { get; set; }
    }
}
