/*
 * Drives a hosted fax messaging SOAP service for one account. It sends faxes, polls delivery
 * status, lists and downloads inbound faxes, pulls and releases documents from a server-side
 * queue, and reads or writes user profile items. Every operation follows the same path: ensure a
 * usable per-operation WCF client, build a request carrying Username, Password and ReceiverKey,
 * run it through the shared operation context with selectors for the status code and message, then
 * map the response into application types. Job identifiers leave this class as "xdn+mrn" strings
 * and are split again on the way back in. The owner name is kept inside the "comments" profile
 * item, and SetOwner also remembers it in memory for later queue calls, so SetOwner should run
 * before QueuedDocumentRetrieve or QueuedDocumentRelease.
 */
namespace Fax.ZenreRoApi
{
    using Fax.Applications;
    using Fax.Diagnostics;
    using Fax.ZenreRoApi.Authenticate;
    using Fax.ZenreRoApi.JobCancel;
    using Fax.ZenreRoApi.JobDeliveryStatus;
    using Fax.ZenreRoApi.JobDocumentTransmit;
    using Fax.ZenreRoApi.JobList;
    using Fax.ZenreRoApi.JobSubmit;
    using Fax.ZenreRoApi.ProfileRead;
    using Fax.ZenreRoApi.ProfileUpdate;
    using Fax.ZenreRoApi.QueuedDocumentRelease;
    using Fax.ZenreRoApi.QueuedDocumentRetrieve;
    using Fax.ZenreRoApi.UserInfo;
    using Fax.Localization;
    using Fax.Metrics.Performance;

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Text;
    using System.Web;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Wraps each hosted fax web service operation in its own lazily created WCF client; a client
    /// that has faulted or been aborted is replaced by a new one on the next call. Every
    /// request carries the same Username, Password and ReceiverKey. Calls go through
    /// operationContext, which receives the status code and message selectors for each response. An
    /// instance keeps per-channel state (the clients and lastOwner), so it is meant for one caller
    /// at a time.
    /// </summary>
    public class ZenreRoClient : IZenreRoClient, IDisposable
    {
        /// <summary>
        /// One context is shared by every operation. It receives the client, the call and the two
        /// status selectors for each request, and it backs the MaxAttempts and MostRecentError
        /// properties. Its retry and error policy therefore applies to all operations at once.
        /// </summary>
        private readonly ZenreRoOperationContext operationContext;

        /// <summary>
        /// Only SetOwner assigns this field. QueuedDocumentRetrieveEx and QueuedDocumentRelease
        /// send it as RemoteId, so it stays null until SetOwner has run on this instance.
        /// EnsureOwner writes the owner to the profile but does not update this field.
        /// </summary>
        private string lastOwner;

        // US webservice for internet connection.
        public static readonly Uri DefaultUri
            = new Uri("https://messaging.zenrero.com/soap/sync");

        /// <summary>
        /// Alternative endpoint that a caller can assign to ServiceUri. Clients read ServiceUri
        /// when they are built, so it must be set before the first call of each operation, or after
        /// Close has discarded the clients.
        /// </summary>
        public static readonly Uri TestUri
            = new Uri("https://test2messaging.zenrero.com/soap/sync");

        // EU webservice for internet connection.
        public static readonly Uri DefaultEuropeUri
            = new Uri("https://messagingeu.zenrero.com/soap/sync");

        /// <summary>
        /// Like the other endpoint constants, it only takes effect once assigned to ServiceUri.
        /// Clients that already exist keep the address they were created with.
        /// </summary>
        public static readonly Uri DefaultAustraliaUri
            = new Uri("https://messaging.zenrero.com/soap/sync");

        /// <summary>
        /// Static and shared by all instances. CreateClient logs each new client here, and
        /// QueuedDocumentRelease logs each release.
        /// </summary>
        private static readonly Log Log = new Log("ZenreRoClient", "ZenreRoClient diagnostics");

        // Client for UserInfo operation.
        private UserInfoPortTypeClient userInfoClient;

        // Client for the ProfileUpdate operation.
        private ProfileUpdatePortTypeClient profileUpdateClient;

        // Client for the ProfileRead operation.
        private ProfileReadPortTypeClient profileReadClient;

        // Client for the JobCancel operation.
        private JobCancelPortTypeClient jobCancelClient;

        // Client for the JobDocumentTransmit operation.
        private JobDocumentTransmitPortTypeClient jobDocumentTransmitClient;

        // Client for the JobList operation.
        private JobListPortTypeClient jobListClient;

        /// <summary>
        /// Serves two purposes in GetCompletedInboundJobs. It caps the size requested for each
        /// page, and a page that comes back with exactly this many items is taken to mean more may
        /// follow.
        /// </summary>
        private const int MaxPageSize = 50;

        // Client for the JobDeliveryStatus operation.
        private JobDeliveryStatusPortTypeClient jobDeliveryStatusClient;

        // Client for JobSubmit operation.
        private JobSubmitPortTypeClient jobSubmitClient;

        // Client for the Authenticate operation.
        private AuthenticatePortTypeClient authenticateClient;

        // Client for the QueuedDocumentRetrieve operation.
        private QueuedDocumentRetrievePortTypeClient queuedDocumentRetrieveClient;

        // Client for the QueuedDocumentRelease operation.
        private QueuedDocumentReleasePortTypeClient queuedDocumentReleaseClient;

        /// <summary>
        /// Doc type string used in three places: the notes part in Send, the preferred fallback
        /// document in QueuedDocumentRetrieveEx, and a switch case label. The label only matches
        /// because DocType is lower-cased before the switch.
        /// </summary>
        private const string ReportType = "text";

        /// <summary>
        /// Asks the UserInfo operation about the account named by Username and returns only its
        /// parent entity id, exposed as the group number. A caller can pass that number into
        /// QueuedDocumentRetrieve to restrict retrieval.
        /// </summary>
        public UserData GetUserInfo()
        {
            // Clients are created lazily and rebuilt after a fault or close, so a single failed
            // call does not leave this operation unusable.
            if (NeedsNewClient(this.userInfoClient))
            {
                this.userInfoClient = CreateClient<UserInfoPortTypeClient, UserInfoPortType>("UserInfo");
            }

            // The account both authenticates and is the subject of the query: Username appears as
            // the RequesterID and as the UserAlias, each with the "M2F" alias type.
            UserInfoRequest1 request = new UserInfoRequest1
            {
                Request =
                    new Fax.ZenreRoApi.UserInfo.Request
                    {
                        ReceiverKey = this.ReceiverKey,
                        Authentication = new Fax.ZenreRoApi.UserInfo.RequestAuthentication
                        {
                            Item = new Fax.ZenreRoApi.UserInfo.XDDSAuthType
                            {
                                RequesterID = new Fax.ZenreRoApi.UserInfo.UIDType { aliasType = "M2F", Value = this.Username },
                                Password = this.Password
                            }
                        }
                    },
                UserInfoRequest =
                    new Fax.ZenreRoApi.UserInfo.UserInfoRequest
                    {
                        UserAlias =
                            new Fax.ZenreRoApi.UserInfo.UserAliasType
                            {
                                Item =
                                    new Fax.ZenreRoApi.UserInfo.IDAliasType
                                    {
                                        aliastype = "M2F",
                                        Value = this.Username
                                    }
                            }
                    }
            };

            // Execute runs the call and uses the two selectors to read the status code and message
            // from the response. Any error handling or retrying on a bad status happens inside the
            // context.
            var result =
                this.operationContext.Execute<UserInfoResponse>(
                    this.userInfoClient,
                    () => { return this.userInfoClient.UserInfo(request); },
                    r => { return r.UserInfoResult.Status.StatusCode; },
                    r => { return r.UserInfoResult.Status.StatusMessage; });

            // ParentEntityId.Value is cast to uint. The cast is unchecked by default, so a
            // negative id would wrap to a large unsigned number rather than throw.
            return new UserData
            {
                GroupNumber = (uint)result.UserInfoResult.ParentEntityId.Value
            };
        }

        /// <summary>
        /// Updates a single profile item of the user at ZenreRo.
        /// </summary>
        /// <param name="name">The name of the profile item.</param>
        /// <param name="value">The new value of the profile item.</param>
        public void ProfileUpdate(string name, string value)
        {
            // This operation shares profileUpdateClient with ProfileUpdateReportFormat. Whichever
            // method runs first creates the client, and the other reuses it.
            if (NeedsNewClient(this.profileUpdateClient))
            {
                this.profileUpdateClient = CreateClient<ProfileUpdatePortTypeClient, ProfileUpdatePortType>("ProfileUpdate");
            }

            // A single user-level item is updated. The target entity is the account itself
            // (Username, alias "M2F"), and name and value are passed through unchanged.
            ProfileUpdateRequest1 request = new ProfileUpdateRequest1
            {
                Request =
                    new Fax.ZenreRoApi.ProfileUpdate.Request
                    {
                        ReceiverKey = this.ReceiverKey,
                        Authentication = new Fax.ZenreRoApi.ProfileUpdate.RequestAuthentication
                        {
                            Item = new Fax.ZenreRoApi.ProfileUpdate.XDDSAuthType
                            {
                                RequesterID = new Fax.ZenreRoApi.ProfileUpdate.UIDType { aliasType = "M2F", Value = this.Username },
                                Password = this.Password
                            }
                        }
                    },

                ProfileUpdateRequest = new Fax.ZenreRoApi.ProfileUpdate.ProfileUpdateRequest
                {
                    ProfileUpdateItem = new Fax.ZenreRoApi.ProfileUpdate.ProfileUpdateSpecType[]
                    {
                        new Fax.ZenreRoApi.ProfileUpdate.ProfileUpdateSpecType
                            {
                                // ProfileLevelType.user targets the user-level profile, matching
                                // the level that ProfileRead queries. A value written here is
                                // therefore what ReadNameValuePairs later reads back.
                                ProfileLevel = Fax.ZenreRoApi.ProfileUpdate.ProfileLevelType.user,
                                Item = new Fax.ZenreRoApi.ProfileUpdate.ProfileEntityNameType
                                    {
                                        Value = this.Username,
                                        aliasType = "M2F"
                                    },
                                ProfileItemName = name,
                                NewItemValue = value
                            }
                    }
                }
            };

            // An overall success status from Execute is not enough on its own. The per-item result
            // is checked below as well.
            ProfileUpdateResponse response =
                this.operationContext.Execute<ProfileUpdateResponse>(
                    this.profileUpdateClient,
                    () => { return this.profileUpdateClient.ProfileUpdate(request); },
                    r => { return r.ProfileUpdateResult.Status.StatusCode; },
                    r => { return r.ProfileUpdateResult.Status.StatusMessage; });
            // Only the first item result is examined, which is the only item this request sends.
            // Any nonzero code is treated as a failure.
            if (response.ProfileUpdateResult.ProfileItemUpdateResult[0].RecStatus.code != 0)
            {
                // The message names the profile item but not the returned code. The code is not
                // carried into the exception, so callers cannot tell which failure occurred.
                throw new Exception(string.Format("Cannot update profile value for {0}", name));
            }
        }

        /// <summary>
        /// Sets the account's "report_format" profile item to "rfc_xml". Unlike the other
        /// operations, it authenticates with the name and password passed in rather than the stored
        /// credentials. When production is false the RequesterID carries the "M2F" alias type, and
        /// when true it has none. The updated entity is still this.Username, so the stored Username
        /// must be set as well.
        /// </summary>
        public void ProfileUpdateReportFormat(string name, string password, bool production)
        {
            if (NeedsNewClient(this.profileUpdateClient))
            {
                this.profileUpdateClient = CreateClient<ProfileUpdatePortTypeClient, ProfileUpdatePortType>("ProfileUpdate");
            }

            // The request is built the same way as in ProfileUpdate apart from the credentials and
            // the fixed item name and value.
            ProfileUpdateRequest1 request = new ProfileUpdateRequest1
            {
                Request =
                    new Fax.ZenreRoApi.ProfileUpdate.Request
                    {
                        ReceiverKey = this.ReceiverKey,
                        Authentication = new Fax.ZenreRoApi.ProfileUpdate.RequestAuthentication
                        {
                            Item = new Fax.ZenreRoApi.ProfileUpdate.XDDSAuthType
                            {
                                RequesterID = !production ? new Fax.ZenreRoApi.ProfileUpdate.UIDType { aliasType = "M2F", Value = name } : new Fax.ZenreRoApi.ProfileUpdate.UIDType { Value = name },
                                Password = password
                            }
                        }
                    },
                ProfileUpdateRequest = new Fax.ZenreRoApi.ProfileUpdate.ProfileUpdateRequest
                {
                    ProfileUpdateItem = new Fax.ZenreRoApi.ProfileUpdate.ProfileUpdateSpecType[]
                    {
                        new Fax.ZenreRoApi.ProfileUpdate.ProfileUpdateSpecType
                            {
                                // The profile level and entity match ProfileUpdate, so both
                                // methods write the same user-level profile.
                                ProfileLevel = Fax.ZenreRoApi.ProfileUpdate.ProfileLevelType.user,
                                Item = new Fax.ZenreRoApi.ProfileUpdate.ProfileEntityNameType
                                       {
                                           Value = this.Username,
                                           aliasType = "M2F"
                                       },
                                ProfileItemName = "report_format",
                                NewItemValue = "rfc_xml"
                            }
                    }
                }
            };

            // Runs through the same context and client as ProfileUpdate, so a fault here also
            // causes that client to be rebuilt on the next profile update.
            ProfileUpdateResponse response =
                this.operationContext.Execute<ProfileUpdateResponse>(
                    this.profileUpdateClient,
                    () => { return this.profileUpdateClient.ProfileUpdate(request); },
                    r => { return r.ProfileUpdateResult.Status.StatusCode; },
                    r => { return r.ProfileUpdateResult.Status.StatusMessage; });
            // Checks the single item result, as ProfileUpdate does. A nonzero code raises an
            // exception naming "report_format".
            if (response.ProfileUpdateResult.ProfileItemUpdateResult[0].RecStatus.code != 0)
            {
                throw new Exception(string.Format("Cannot update profile value for {0}", "report_format"));
            }
        }

        /// <summary>
        /// Fetches every user-level profile item for the account and picks out the one named
        /// itemName. ReturnFieldInfo is false, so only names and values are requested.
        /// </summary>
        public string ProfileRead(string itemName)
        {
            if (NeedsNewClient(this.profileReadClient))
            {
                this.profileReadClient = CreateClient<ProfileReadPortTypeClient, ProfileReadPortType>("ProfileRead");
            }

            // Profile reads target the same user-level entity that ProfileUpdate writes, which
            // lets the owner helpers do a read-modify-write on "comments".
            ProfileReadRequest1 request = new ProfileReadRequest1
            {
                Request =
                    new Fax.ZenreRoApi.ProfileRead.Request
                    {
                        ReceiverKey = this.ReceiverKey,
                        Authentication = new Fax.ZenreRoApi.ProfileRead.RequestAuthentication
                        {
                            Item = new Fax.ZenreRoApi.ProfileRead.XDDSAuthType
                            {
                                RequesterID = new Fax.ZenreRoApi.ProfileRead.UIDType { aliasType = "M2F", Value = this.Username },
                                Password = this.Password
                            }
                        }
                    },

                ProfileReadRequest = new Fax.ZenreRoApi.ProfileRead.ProfileReadRequest
                {
                    ProfileLevel = Fax.ZenreRoApi.ProfileRead.ProfileLevelType.user,
                    Item = new Fax.ZenreRoApi.ProfileRead.ProfileEntityNameType
                           {
                               Value = this.Username,
                               aliasType = "M2F"
                           },
                    ReturnFieldInfo = false
                }
            };

            // The name match ignores case, so "Comments" finds "comments". SingleOrDefault returns
            // null when nothing matches and throws when two items match.
            Fax.ZenreRoApi.ProfileRead.ProfileItemType item =
                this.operationContext.Execute<ProfileReadResponse>(
                    this.profileReadClient,
                    () => { return this.profileReadClient.ProfileRead(request); },
                    r => { return r.ProfileReadResult.Status.StatusCode; },
                    r => { return r.ProfileReadResult.Status.StatusMessage; })
                                 .ProfileReadResult.ProfileItem.SingleOrDefault(i => string.Compare(i.ProfileItemName, itemName, StringComparison.InvariantCultureIgnoreCase) == 0);
            // A missing item is reported as null rather than an exception. NameValuePairs
            // therefore receives null when the "comments" item does not exist yet.
            if (item == null)
            {
                return null;
            }
            return item.ProfileItemValue;
        }

        #region IZenreRoClient Members

        /// <summary>
        /// <see cref="IZenreRoClient.Cancel(String)"/>.
        /// </summary>
        public CancelInfo Cancel(string jobId)
        {
            // The two parts are filled in by DecodeJobId below.
            string xdn;
            string mrn;
            // DecodeJobId throws ArgumentException for an id that does not split into exactly two
            // parts, before any client is created or any request is sent.
            this.DecodeJobId(jobId, out xdn, out mrn);

            Fax.ZenreRoApi.JobCancel.JobIdType jobIdType = new Fax.ZenreRoApi.JobCancel.JobIdType { XDN = xdn, MRN = mrn };

            // The debug name "Cancel" only appears in the client creation log line.
            if (NeedsNewClient(this.jobCancelClient))
            {
                this.jobCancelClient = CreateClient<JobCancelPortTypeClient, JobCancelPortType>("Cancel");
            }
            JobCancelStatusType cancelResult;
            JobCancelRequest1 request = new JobCancelRequest1
            {
                Request =
                    new Fax.ZenreRoApi.JobCancel.Request
                    {
                        ReceiverKey = this.ReceiverKey,
                        Authentication = new Fax.ZenreRoApi.JobCancel.RequestAuthentication
                        {
                            Item = new Fax.ZenreRoApi.JobCancel.XDDSAuthType
                            {
                                RequesterID = new Fax.ZenreRoApi.JobCancel.UIDType { aliasType = "M2F", Value = this.Username },
                                Password = this.Password
                            }
                        }
                    },

                JobCancelRequest = new Fax.ZenreRoApi.JobCancel.JobCancelRequest
                {
                    CancelItem = new Fax.ZenreRoApi.JobCancel.JobCancelItemType[]
                    {
                        new Fax.ZenreRoApi.JobCancel.JobCancelItemType { JobId = jobIdType }
                    }
                }
            };
            // Single() requires exactly one cancel status in the response, matching the one
            // CancelItem sent. Any other count throws InvalidOperationException.
            cancelResult =
                this.operationContext.Execute<JobCancelResponse>(
                    this.jobCancelClient,
                    () => { return this.jobCancelClient.JobCancel(request); },
                    r => { return r.JobCancelResult.Status.StatusCode; },
                    r => { return r.JobCancelResult.Status.StatusMessage; })
                                 .JobCancelResult.JobCancelStatus.Single();
            // Submitted is true only for record code 0. The code and text are copied through as
            // they come, so a successful cancel still carries code 0 and whatever text the service
            // returned.
            return new CancelInfo
            {
                Submitted = (cancelResult.RecStatus.code == 0),
                FailureCode = cancelResult.RecStatus.code,
                FailureMessage = cancelResult.RecStatus.Value
            };
        }

        /// <summary>
        /// <see cref="IZenreRoClient.Download(String)"/>.
        /// </summary>
        public DocumentInfo Download(string jobId)
        {
            // The first steps (decode, then ensure a client, then build the request) follow the
            // same order as in Cancel.
            string xdn;
            string mrn;
            // A malformed id throws ArgumentException here, before the large-message client is
            // created.
            this.DecodeJobId(jobId, out xdn, out mrn);

            Fax.ZenreRoApi.JobDocumentTransmit.JobIdType jobIdType = new Fax.ZenreRoApi.JobDocumentTransmit.JobIdType { XDN = xdn, MRN = mrn };

            // This client gets 60-minute send and receive timeouts and a 102400000-byte limit on
            // both the message size and string content. That allows a fax attachment to arrive as
            // one large base64 string.
            if (NeedsNewClient(this.jobDocumentTransmitClient))
            {
                this.jobDocumentTransmitClient = CreateClient<JobDocumentTransmitPortTypeClient, JobDocumentTransmitPortType>(
                    "JobDocumentTransmit",
                    binding =>
                        {
                            // The modifier runs inside CreateClient before the client is
                            // constructed. Settings made after construction would not reach the
                            // channel.
                            binding.ReceiveTimeout = TimeSpan.FromMinutes(60);
                            binding.SendTimeout = TimeSpan.FromMinutes(60);
                            ((BasicHttpBinding)binding).ReaderQuotas.MaxStringContentLength = 102400000;
                            ((BasicHttpBinding)binding).MaxReceivedMessageSize = 102400000;
                        });
            }
            JobDocumentTransmitResultJobDocumentsJobDocumentData jobDocData;
            JobDocumentTransmitRequest1 request = new JobDocumentTransmitRequest1
                                                      {
                                                          Request =
                                                              new Fax.ZenreRoApi.JobDocumentTransmit.Request
                                                                  {
                                                                      ReceiverKey = this.ReceiverKey,
                                                                      Authentication =
                                                                          new Fax.ZenreRoApi.JobDocumentTransmit.
                                                                          RequestAuthentication
                                                                              {
                                                                                  Item =
                                                                                      new Fax.ZenreRoApi.JobDocumentTransmit.
                                                                                      XDDSAuthType
                                                                                          {
                                                                                              RequesterID =
                                                                                                  new Fax.ZenreRoApi.JobDocumentTransmit.
                                                                                                  UIDType
                                                                                                      {
                                                                                                          aliasType = "M2F",
                                                                                                          Value =
                                                                                                              this.
                                                                                                              Username
                                                                                                      },
                                                                                              Password =
                                                                                                  this.Password
                                                                                          }
                                                                              }
                                                                  },
                                                          JobDocumentTransmitRequest =
                                                              new Fax.ZenreRoApi.JobDocumentTransmit.
                                                              JobDocumentTransmitRequest
                                                                  {
                                                                      JobDocument =
                                                                          new Fax.ZenreRoApi.JobDocumentTransmit.
                                                                          JobDocumentTransmitRequestJobDocument[]
                                                                              {
                                                                                  new Fax.ZenreRoApi.
                                                                                  JobDocumentTransmit.
                                                                                  JobDocumentTransmitRequestJobDocument
                                                                                      {
                                                                                          // downloada are only
                                                                                          // attachments to receive job.  Send-by-email is not yet supported.
                                                                                          JobId
                                                                                              =
                                                                                              jobIdType,
                                                                                          JobDocumentType =
                                                                                              "Attachment"
                                                                                      }
                                                                              }
                                                                  }
                                                      };
            // Single() requires exactly one JobDocuments entry for the single requested job. A
            // missing or duplicated entry throws InvalidOperationException.
            var result =
                this.operationContext.Execute<JobDocumentTransmitResponse>(
                    this.jobDocumentTransmitClient,
                    () => { return this.jobDocumentTransmitClient.JobDocumentTransmit(request); },
                    r => { return r.JobDocumentTransmitResult.Status.StatusCode; },
                    r => { return r.JobDocumentTransmitResult.Status.StatusMessage; })
                                      .JobDocumentTransmitResult.JobDocuments.Single();
            // The per-record code is separate from the overall status checked by Execute. A job
            // that exists but whose attachment cannot be served fails here.
            if (result.RecStatus.code != 0)
            {
                throw new Exception("Error retrieving document.");
            }
            // Single() requires exactly one JobDocumentData. Only the first DocumentInfo is used
            // after that, so any further attachments on the job are ignored.
            jobDocData = result.JobDocumentData.Single();
            var docInfo = jobDocData.DocumentInfo.First();
            Fax.ZenreRoApi.JobDocumentTransmit.DocDataType docData = docInfo.FileData;

            // Only base64 payloads are decoded. Any other encoding format throws before Convert
            // runs.
            if (docData.format != Fax.ZenreRoApi.JobDocumentTransmit.DocEncodingFormat.base64)
            {
                throw new Exception("Expected base64 encoding.");
            }

            // Convert.FromBase64String throws FormatException if the text is not valid base64.
            byte[] blob = Convert.FromBase64String(docData.Value);

            // ZenreRo marshals the mode as "fine" or "std" so we just check/preserve the value.
            bool fine = true;
            // Fine is the default. For example, Mode "std" gives false, "FINE" gives true (case is
            // ignored), and an empty or null Mode leaves it true.
            if (!string.IsNullOrEmpty(jobDocData.TransactionInfo.Mode))
            {
                fine = string.Compare(jobDocData.TransactionInfo.Mode, "fine", StringComparison.InvariantCultureIgnoreCase) == 0;
            }

            // Optional numeric fields become null when the matching Specified flag is false. For
            // example, ConnectTime 42 with ConnectTimeSpecified true gives ConnectionDuration of
            // 42 seconds. WhenConnected is CallDate as given, with no adjustment.
            DocumentInfo doc = new DocumentInfo
            {
                JobId = jobId,
                Data = blob,
                FileName = docInfo.Filename,
                FileType = docInfo.DocType,
                Pages = jobDocData.TransactionInfo.PageCountSpecified ? (int?)jobDocData.TransactionInfo.PageCount : null,
                WhenConnected = jobDocData.TransactionInfo.CallDate,
                ConnectionDuration = jobDocData.TransactionInfo.ConnectTimeSpecified ? TimeSpan.FromSeconds(jobDocData.TransactionInfo.ConnectTime) : (TimeSpan?)null,
                BaudRate = jobDocData.TransactionInfo.BaudRateSpecified ? (int?)jobDocData.TransactionInfo.BaudRate : null,
                Fine = fine,
                Ani = jobDocData.TransactionInfo.ANI,
                Dnis = jobDocData.TransactionInfo.DNIS
            };
            return doc;
        }

        /// <summary>
        /// <see cref="IZenreRoClient.GetReceives(DateTime,DateTime,int?)"/>.
        /// </summary>
        public IEnumerable<InboundInfo> GetReceives(DateTime from, DateTime to, int? maxCount)
        {
            // A null maxCount means no limit (Int32.MaxValue). GetCompletedInboundJobs fetches
            // every page eagerly when GetReceives is called, while the Select that maps each job
            // and re-encodes its XDN and MRN into a job id runs lazily on enumeration.
            return
                this.
                    GetCompletedInboundJobs(from, to, maxCount ?? Int32.MaxValue).
                    Select(job =>
                           new InboundInfo
                               {
                                   JobId = this.EncodeJobId(job.JobId.XDN, job.JobId.MRN),
                                   Pages = job.FaxInPageCount,
                                   CompletionTime = job.CompletionTime,
                                   Tsid = job.FaxInFaxID
                               });
        }

        /// <summary>
        /// Pages through completed inbound jobs in the time window. Each new page starts at the
        /// last job of the previous one.
        /// </summary>
        private IEnumerable<JobListItemType> GetCompletedInboundJobs(DateTime from, DateTime to, int maxCount)
        {
            var receives = new List<JobListItemType>();

            // XDN null marks the first page. GetCompletedInboundJobsPaged then sends an empty
            // StartJobId array instead of this object.
            var pageStartJobId = new Fax.ZenreRoApi.JobList.JobIdType { XDN = null, MRN = "0" };
            bool loadMore;
            do
            {
                // pageSize is recomputed on each pass from the original maxCount. With maxCount
                // 20, one page of at most 20 is requested. With no limit, every page asks for 50.
                int pageSize = Math.Min(MaxPageSize, maxCount);
                var page = this.GetCompletedInboundJobsPaged(from, to, pageStartJobId, pageSize);
                receives.AddRange(page);

                // Paging continues only while fewer than maxCount jobs have been collected and the
                // last page was full. For example, with no limit, pages of 50, 50 and 17 stop
                // after the third, because 17 is not MaxPageSize. A page smaller than 50 always
                // ends the loop.
                loadMore = receives.Count < maxCount && page.Count == MaxPageSize;
                if (loadMore)
                {
                    // The same JobIdType object is mutated and passed on the next pass. Once XDN
                    // is non-null, the next request includes a StartJobId.
                    pageStartJobId.MRN = page.Last().JobId.MRN;
                    pageStartJobId.XDN = page.Last().JobId.XDN;
                }
            }
            while (loadMore);

            // The collected jobs are reversed, so callers see them in the opposite order from the
            // one the service returned them in.
            receives.Reverse();
            return receives;
        }

        /// <summary>
        /// Requests one page of jobs that are in state "Complete", of service type "F2M", and
        /// finished between from and to. At most pageSize jobs are returned, starting at
        /// startingJobId when it has an XDN.
        /// </summary>
        private List<JobListItemType> GetCompletedInboundJobsPaged(DateTime from, DateTime to, Fax.ZenreRoApi.JobList.JobIdType startingJobId, int pageSize)
        {
            if (NeedsNewClient(this.jobListClient))
            {
                this.jobListClient = CreateClient<JobListPortTypeClient, JobListPortType>("JobList");
            }

            // JobListRequest.Items holds a single filter object. ItemElementName selects
            // JobCompleteWindow, so the date span applies to completion time.
            JobListRequest1 request = new JobListRequest1
            {
                Request =
                    new Fax.ZenreRoApi.JobList.Request
                    {
                        ReceiverKey = this.ReceiverKey,
                        Authentication = new Fax.ZenreRoApi.JobList.RequestAuthentication
                        {
                            Item = new Fax.ZenreRoApi.JobList.XDDSAuthType
                            {
                                RequesterID = new Fax.ZenreRoApi.JobList.UIDType { aliasType = "M2F", Value = this.Username },
                                Password = this.Password
                            }
                        }
                    },
                JobListRequest = new Fax.ZenreRoApi.JobList.JobListRequest
                {
                    Items = new object[]
                    {
                        new Fax.ZenreRoApi.JobList.JobListRequestFilterType
                        {
                            // StartJobId is an empty array for the first page, because
                            // startingJobId.XDN is null there, and a one-element array on later
                            // pages.
                            JobState = new[] { "Complete" },
                            StartJobId = startingJobId.XDN == null ? new Fax.ZenreRoApi.JobList.JobIdType[0] : new[] { startingJobId },
                            NumToRetrieve = (uint)pageSize,
                            NumToRetrieveSpecified = true,
                            ServiceType = "F2M",
                            ItemElementName = Fax.ZenreRoApi.JobList.ItemChoiceType.JobCompleteWindow,
                            Item = new Fax.ZenreRoApi.JobList.JobDateTimeWindowType
                            {
                                Item = new Fax.ZenreRoApi.JobList.DateTimeSpanType
                                {
                                    StartDateTime = from,
                                    EndDateTime = to,
                                    EndDateTimeSpecified = true
                                }
                            }
                        }
                    }
                }
            };

            // The generic type is inferred from the lambdas, which is why Execute is called
            // without an explicit type argument.
            JobListResponse response =
                this.operationContext.Execute(
                    this.jobListClient,
                    () => this.jobListClient.JobList(request),
                    r => r.JobListResult.Status.StatusCode,
                    r => r.JobListResult.Status.StatusMessage);

            List<JobListItemType> jobStatus = new List<JobListItemType>();
            // A missing JobListItem is turned into an empty list, so callers can check Count
            // without a null check.
            if (response.JobListResult.JobListItem != null)
            {
                jobStatus = response.JobListResult.JobListItem.ToList();
            }

            return jobStatus;
        }

        /// <summary>
        /// Finds the job submitted with this customer reference and reports whether it is complete
        /// or delivering. It searches a short window first and only widens the search when nothing
        /// is found. Only the first matching job is used.
        /// </summary>
        public ListStatusResult GetListStatusFromCustomerReference(string customerReference)
        {
            // The first search covers a 120-minute active window, which is cheaper and enough for
            // recently submitted jobs.
            List<JobListItemType> jobStatus = this.GetJobsFromCustomerReference(customerReference, 120);
            if (jobStatus.Count < 1)
            {
                // The fallback window is 7 × 24 × 60 = 10080 minutes, one week. It runs only when
                // the short window found nothing.
                jobStatus = this.GetJobsFromCustomerReference(customerReference, 7 * 24 * 60);
            }

            // Null means no job with this reference was active in either window.
            if (jobStatus.Count == 0)
            {
                return null;
            }

            // Only jobStatus[0] is reported. If several jobs share the reference, the first one
            // the service returns wins.
            ListStatusResult myListStatusResult =
                new ListStatusResult
                    {
                        JobId = this.EncodeJobId(jobStatus[0].JobId.XDN, jobStatus[0].JobId.MRN),
                        CustomerReference = customerReference,
                        JobState = jobStatus[0].JobState
                    };

            // JobState is an array of state names. Both flags are computed independently and
            // ignore case, so a job listing both "Complete" and "Delivering" would have both flags
            // set.
            myListStatusResult.IsComplete =
                myListStatusResult.JobState.Any(entry => string.Compare(entry, "Complete", StringComparison.InvariantCultureIgnoreCase) == 0);

            myListStatusResult.IsDelivering =
               myListStatusResult.JobState.Any(entry => string.Compare(entry, "Delivering", StringComparison.InvariantCultureIgnoreCase) == 0);

            return myListStatusResult;
        }

        /// <summary>
        /// Returns the list of jobs using the specified customer reference.
        /// </summary>
        /// <param name="customerReference">The customer reference to search for.</param>
        /// <param name="WindowInMinutes">The time window to look for the specified customer reference within in minutes.</param> 
        /// <returns>A list of job items that match the specified customer reference.</returns>
        private List<JobListItemType> GetJobsFromCustomerReference(string customerReference, int WindowInMinutes)
        {
            // Shares jobListClient with the inbound paging, so both list queries reuse one
            // channel.
            if (NeedsNewClient(this.jobListClient))
            {
                this.jobListClient = CreateClient<JobListPortTypeClient, JobListPortType>("JobList");
            }

            // Apart from the filter, the request matches the one built for inbound paging.
            JobListRequest1 request = new JobListRequest1
            {
                Request =
                    new Fax.ZenreRoApi.JobList.Request
                    {
                        ReceiverKey = this.ReceiverKey,
                        Authentication = new Fax.ZenreRoApi.JobList.RequestAuthentication
                        {
                            Item = new Fax.ZenreRoApi.JobList.XDDSAuthType
                            {
                                RequesterID = new Fax.ZenreRoApi.JobList.UIDType { aliasType = "M2F", Value = this.Username },
                                Password = this.Password
                            }
                        }
                    },

                JobListRequest = new Fax.ZenreRoApi.JobList.JobListRequest
                {
                    Items = new object[]
                    {
                        new Fax.ZenreRoApi.JobList.JobListRequestFilterType
                        {
                            // Filters by customer reference with a JobActiveWindow. The window is
                            // given as a string count of minutes, for example "120", rather than
                            // as a date span.
                            CustomerReference = new Fax.ZenreRoApi.JobList.EncodableStringType { Value = customerReference },
                            ItemElementName = Fax.ZenreRoApi.JobList.ItemChoiceType.JobActiveWindow,
                            Item = new Fax.ZenreRoApi.JobList.JobDateTimeWindowType
                            {
                                Item = WindowInMinutes.ToString()
                            }
                        }
                    }
                }
            };
            // Status handling is the same as for the paged inbound query.
            JobListResponse response =
                this.operationContext.Execute(this.jobListClient,
                    () => this.jobListClient.JobList(request),
                    r => r.JobListResult.Status.StatusCode,
                    r => r.JobListResult.Status.StatusMessage);

            List<JobListItemType> jobStatus = new List<JobListItemType>();
            // As in the paged query, an absent list becomes empty.
            // GetListStatusFromCustomerReference relies on this to test Count.
            if (response.JobListResult.JobListItem != null)
            {
                jobStatus = response.JobListResult.JobListItem.ToList();
            }

            return jobStatus;
        }

        /// <summary>
        /// <see cref="IZenreRoClient.GetStatus(string)"/>.
        /// </summary>
        public StatusResult GetStatus(string jobId)
        {
            // The profiler scope wraps only this single-id convenience overload.
            using (ApplicationServices.Get<ProfilerProvider>().Record("ZenreRoClient.GetStatus[1]"))
            {
                // Single() throws unless exactly one status comes back for the one id. That
                // includes the case where the service omits the job.
                return GetStatus(new[] { jobId }).Single();
            }
        }

        /// <summary>
        /// Decodes every id up front, queries delivery status in batches of ten, maps each entry to
        /// a StatusResult and returns them ordered by Started. The output is ordered by start time,
        /// not by the order of the input ids.
        /// </summary>
        public IEnumerable<StatusResult> GetStatus(IEnumerable<string> jobIds)
        {
            // Every id is decoded before any request is sent, so one malformed id throws
            // ArgumentException and no batches go out.
            var jobIdTypes = new List<JobDeliveryStatus.JobIdType>();

            foreach (string jobId in jobIds)
            {
                string xdn;
                string mrn;
                this.DecodeJobId(jobId, out xdn, out mrn);

                JobDeliveryStatus.JobIdType jobIdType = new JobDeliveryStatus.JobIdType { XDN = xdn, MRN = mrn };

                jobIdTypes.Add(jobIdType);
            }

            var deliveryStatuses = new List<JobDeliveryStatusType>();

            // The API call only accepts up to 10 job IDs at a time.
            int startJobId = 0;
            // Example with 23 ids: batches use Skip 0, 10 and 20 and send 10, 10 and 3 ids. Skip
            // 30 yields an empty list and ends the loop. An empty input sends no request and
            // returns an empty list.
            while (true)
            {
                // Break if no more job IDs.
                var partialJobIds = jobIdTypes.Skip(startJobId).Take(10).ToList();
                // Any() on the materialised list is the only exit from the loop.
                if (!partialJobIds.Any())
                {
                    break;
                }

                // Get just 10 job IDs.
                IEnumerable<JobDeliveryStatusType> currentDeliveryStatus = this.GetJobDeliveryStatus(partialJobIds);

                // Add status for these 10 job IDs to global status list.
                deliveryStatuses.AddRange(currentDeliveryStatus);

                // Increment start for API call up to 10 job IDs.
                startJobId += 10;
            }

            // OrderBy is stable. Jobs that are not complete all keep the default Started value and
            // stay in their batch order, ahead of completed ones unless a completed job has an
            // earlier time.
            return deliveryStatuses.Select(MapStatus).OrderBy(status => status.Started).ToList();
        }

        /// <summary>
        /// Sends one JobDeliveryStatus request for the given ids and returns the raw status
        /// entries. GetStatus keeps each call to at most ten ids.
        /// </summary>
        private IEnumerable<JobDeliveryStatusType> GetJobDeliveryStatus(IEnumerable<JobDeliveryStatus.JobIdType> jobIdTypes)
        {
            // The client uses default binding settings, since status responses are small compared
            // with document downloads.
            if (NeedsNewClient(this.jobDeliveryStatusClient))
            {
                this.jobDeliveryStatusClient = CreateClient<JobDeliveryStatusPortTypeClient, JobDeliveryStatusPortType>("JobDeliveryStatus");
            }

            // Set up the API call for just 10 job IDs per call.
            JobDeliveryStatusRequest1 request = new JobDeliveryStatusRequest1
                                                    {
                                                        Request =
                                                            new Fax.ZenreRoApi.JobDeliveryStatus.Request
                                                                {
                                                                    ReceiverKey =
                                                                        this.ReceiverKey,
                                                                    Authentication =
                                                                        new Fax.ZenreRoApi.JobDeliveryStatus.
                                                                        RequestAuthentication
                                                                            {
                                                                                Item =
                                                                                    new Fax.ZenreRoApi.JobDeliveryStatus.
                                                                                    XDDSAuthType
                                                                                        {
                                                                                            RequesterID =
                                                                                                new Fax.ZenreRoApi.
                                                                                                JobDeliveryStatus.
                                                                                                UIDType
                                                                                                    {
                                                                                                        aliasType
                                                                                                            = "M2F"
                                                                                                        ,
                                                                                                        Value = this.
                                                                                                        Username
                                                                                                    },
                                                                                            Password =
                                                                                                this.Password
                                                                                        }
                                                                            },
                                                                    InputChannel =
                                                                        (12600).ToString(CultureInfo.InvariantCulture)
                                                                },
                                                        JobDeliveryStatusRequest =
                                                            new JobDeliveryStatusRequest
                                                                {
                                                                    JobId =
                                                                        jobIdTypes.ToArray()
                                                                }
                                                    };

            // The returned JobDeliveryStatus array is passed straight to AddRange. A null array
            // from the service would make AddRange throw ArgumentNullException.
            return
                this.
                    operationContext.Execute<JobDeliveryStatusResponse>(
                        this.jobDeliveryStatusClient,
                        () => { return this.jobDeliveryStatusClient.JobDeliveryStatus(request); },
                        r => { return r.JobDeliveryStatusResult.Status.StatusCode; },
                        r => { return r.JobDeliveryStatusResult.Status.StatusMessage; }).
                    JobDeliveryStatusResult.JobDeliveryStatus;
        }

        /// <summary>
        /// Rebuilds the external job id from the XDN and MRN in the status entry, then maps the
        /// entry's job data.
        /// </summary>
        private StatusResult MapStatus(JobDeliveryStatusType jobDeliveryStatus)
        {
            var jobId = this.EncodeJobId(jobDeliveryStatus.JobId.XDN, jobDeliveryStatus.JobId.MRN);

            // Single() requires at most one JobData entry. A null array maps to an Unknown status
            // through MapStatusWithJobData.
            JobDeliveryStatus.JobDataType myJobData = jobDeliveryStatus.JobData != null ? jobDeliveryStatus.JobData.Single() : null;
            return this.MapStatusWithJobData(myJobData, jobId);
        }

        /// <summary>
        /// Shared by the status poll and by delivery reports parsed in QueuedDocumentRetrieveEx.
        /// Both give it a JobDataType and get back the same StatusResult rules.
        /// </summary>
        private StatusResult MapStatusWithJobData(JobDeliveryStatus.JobDataType myJobData, string jobId)
        {
            // Unknown is the result when there is no job data at all. The other branches overwrite
            // it.
            StatusResult myStatus = new StatusResult
            {
                JobId = jobId,
                Status = DeliveryStatus.Unknown
            };

            // With job data present, the status is Success or Failed if the job is complete, and
            // InProgress otherwise.
            if (myJobData != null)
            {
                // CustomerReference must be non-null here, or this line throws
                // NullReferenceException. The report path only calls this method after setting it.
                myStatus.CustomId = myJobData.CustomerReference.Value;
                // Any JobState entry equal to "Complete", ignoring case, counts as finished. Every
                // other state, including an empty JobState array, becomes InProgress.
                if (myJobData.JobState.Any(x => string.Compare(x, "Complete", StringComparison.InvariantCultureIgnoreCase) == 0))
                {
                    // Only the first delivery group and its first detail are read, which matches a
                    // job sent to a single destination.
                    JobDeliveryStatus.DeliveryDetailType myDeliveryData = myJobData.DeliveryGroup.First().DeliveryDetail.First();

                    // State code 7 is treated as success, and any other code on a completed job is
                    // treated as a failure.
                    if (myDeliveryData.State.code == 7)
                    {
                        myStatus.Status = DeliveryStatus.Success;
                    }
                    else
                    {
                        // The failure code is the gammacode, not the state code.
                        // TranslateFailureCode turns it into a localized message.
                        myStatus.Status = DeliveryStatus.Failed;
                        myStatus.FailureCode = myDeliveryData.State.gammacode;
                        myStatus.FailureMessage = TranslateFailureCode(myDeliveryData.State.gammacode);
                    }

                    // Started is the last attempt time, so for a retried job it reflects the final
                    // attempt rather than the first.
                    myStatus.Started = myDeliveryData.LastAttemptTime;

                    // DeliveryUnits wins over CumulativeUnits. CumulativeUnits is used only when
                    // DeliveryUnits is absent, and Ended stays unset when both are missing.
                    if (myDeliveryData.DeliveryUnits != null)
                    {
                        if (myDeliveryData.DeliveryUnits.unit != JobDeliveryStatus.DeliveryUnitType.seconds)
                        {
                            throw new InvalidOperationException(string.Format("Expected service to provide delivery units as 'seconds' instead of '{0}'.", myDeliveryData.DeliveryUnits.unit));
                        }

                        // Example: LastAttemptTime 10:00:00 with 45 delivery units in seconds
                        // gives Ended 10:00:45.
                        myStatus.Ended = myStatus.Started + TimeSpan.FromSeconds(myDeliveryData.DeliveryUnits.Value);
                    }
                    else if (myDeliveryData.CumulativeUnits != null)
                    {
                        // Non-second units throw instead of being converted, so an unexpected unit
                        // fails loudly.
                        if (myDeliveryData.CumulativeUnits.unit != JobDeliveryStatus.DeliveryUnitType.seconds)
                        {
                            throw new InvalidOperationException(string.Format("Expected service to provide delivery units as 'seconds' instead of '{0}'.", myDeliveryData.CumulativeUnits.unit));
                        }

                        myStatus.Ended = myStatus.Started + TimeSpan.FromSeconds(myDeliveryData.CumulativeUnits.Value);
                    }

                    // A missing FaxInFaxID becomes an empty string rather than null. BaudRate and
                    // Pages are copied from the same first delivery detail.
                    myStatus.Tsid = myJobData.FaxInFaxID ?? "";
                    myStatus.BaudRate = myDeliveryData.BaudRate;
                    myStatus.Pages = myDeliveryData.DocumentPageCount;
                }
                else
                {
                    myStatus.Status = DeliveryStatus.InProgress;
                }
            }

            return myStatus;
        }

        /// <summary>
        /// <see cref="IZenreRoClient.Send"/>.
        /// </summary>
        public string Send(
            string messageId,
            string customId,
            string faxNumber,
            bool fine,
            List<byte[]> tiffs,
            string billingcode = "",
            string fromEmailAddress = "",
            bool useZenreRoCoversheet = false,
            string csName = "",
            string csToName = "",
            string csToCompany = "",
            string csFromName = "",
            string csAttn = "",
            string csSubject = "",
            string csNotes = "")
        {
            // messageId must contain a non-whitespace character. A blank one throws
            // ArgumentOutOfRangeException before any client or request exists.
            if (string.IsNullOrWhiteSpace(messageId))
            {
                throw new ArgumentOutOfRangeException("messageId");
            }

            // An empty customId is allowed and only null is rejected. The value becomes the
            // CustomerReference that GetListStatusFromCustomerReference and delivery reports match
            // on.
            if (customId == null)
            {
                throw new ArgumentNullException("customId");
            }

            // The submit client gets a 60-minute send timeout so large TIFF uploads can finish.
            // The receive timeout keeps the binding default.
            if (NeedsNewClient(this.jobSubmitClient))
            {
                this.jobSubmitClient = CreateClient<JobSubmitPortTypeClient, JobSubmitPortType>(
                    "JobSubmit",
                    binding =>
                    {
                        binding.SendTimeout = TimeSpan.FromMinutes(60);
                    });
            }

            // One content part per TIFF, plus one more when notes are present.
            int contentPartCount = tiffs.Count;
            // Non-blank csNotes switches the layout: the notes become the body and every TIFF
            // becomes an attachment.
            bool sendingReport = !string.IsNullOrWhiteSpace(csNotes);
            if (sendingReport)
            {
                contentPartCount++;
            }

            // Example: two TIFFs plus notes give three parts. Indexes 0 and 1 hold the TIFFs as
            // attachments, and index 2 holds the text body.
            Fax.ZenreRoApi.JobSubmit.ContentPartType[] contentParts = new Fax.ZenreRoApi.JobSubmit.ContentPartType[contentPartCount];

            // Each TIFF is sent base64-encoded with DocType "TIFF" and no Filename. Treatment
            // depends on whether notes were supplied.
            for (int i = 0; i < tiffs.Count; ++i)
            {
                contentParts[i] = new Fax.ZenreRoApi.JobSubmit.ContentPartType
                    {
                        Item = new Fax.ZenreRoApi.JobSubmit.DocumentType
                               {
                                   // TIFF file does not need a name, and ZenreRo will use an automatically generated one.
                                   // Setting a name fails for some reason.
                                   DocType = "TIFF",
                                   ItemElementName = Fax.ZenreRoApi.JobSubmit.ItemChoiceType.DocData,
                                   Item = new Fax.ZenreRoApi.JobSubmit.DocDataType
                                          {
                                              format = Fax.ZenreRoApi.JobSubmit.DocEncodingFormat.base64,
                                              Value = Convert.ToBase64String(tiffs[i])
                                          }
                               },
                        Treatment = sendingReport ? Fax.ZenreRoApi.JobSubmit.TreatmentType.attachment : Fax.ZenreRoApi.JobSubmit.TreatmentType.body,
                        TreatmentSpecified = true
                    };
            }

            // The notes part always takes the last slot, which the loop above left empty by
            // counting it in contentPartCount.
            if (sendingReport)
            {
                contentParts[contentPartCount - 1] = new Fax.ZenreRoApi.JobSubmit.ContentPartType
                    {
                        Item = new Fax.ZenreRoApi.JobSubmit.DocumentType
                               {
                                   DocType = ReportType,
                                   Filename = new Fax.ZenreRoApi.JobSubmit.EncodableStringType { Value = "NOTES_FILE" },
                                   ItemElementName = Fax.ZenreRoApi.JobSubmit.ItemChoiceType.DocData,
                                   Item = new Fax.ZenreRoApi.JobSubmit.DocDataType
                                          {
                                              format = Fax.ZenreRoApi.JobSubmit.DocEncodingFormat.text,
                                              Value = csNotes
                                          }
                               },
                        Treatment = Fax.ZenreRoApi.JobSubmit.TreatmentType.body,
                        TreatmentSpecified = true
                    };
            }

            // TargetID is only set when fromEmailAddress is non-blank, so blank values send no
            // target at all. InputChannel is the same value that GetJobDeliveryStatus sends.
            JobSubmitRequest1 request = new JobSubmitRequest1
                {
                    Request =
                        new Fax.ZenreRoApi.JobSubmit.Request
                            {
                                ReceiverKey = this.ReceiverKey,
                                Authentication = new Fax.ZenreRoApi.JobSubmit.RequestAuthentication
                                    {
                                        Item = new Fax.ZenreRoApi.JobSubmit.XDDSAuthType
                                            {
                                                RequesterID =
                                                    new Fax.ZenreRoApi.JobSubmit.UIDType
                                                        {
                                                            aliasType = "M2F",
                                                            Value = this.Username
                                                        },
                                                Password = this.Password,
                                                TargetID = string.IsNullOrWhiteSpace(fromEmailAddress) ? null : new Fax.ZenreRoApi.JobSubmit.UIDType { aliasType = "M2F", Value = fromEmailAddress }
                                            }
                                    },
                                InputChannel = (12600).ToString(CultureInfo.InvariantCulture)
                            },
                    JobSubmitRequest = new JobSubmitRequest
                        {
                            // documentSet is required but we have no attachments so just make an empty set
                            DocumentSet = new Fax.ZenreRoApi.JobSubmit.DocumentType[0],
                            Message = new[]
                                {
                                    new Fax.ZenreRoApi.JobSubmit.MessageType
                                        {
                                            // messageId becomes the message id of the single
                                            // message in this request.
                                            MessageId = messageId,
                                            JobOptions = new Fax.ZenreRoApi.JobSubmit.JobOptionsType
                                                {
                                                    BillingCode = new Fax.ZenreRoApi.JobSubmit.EncodableStringType { Value = billingcode },
                                                    FaxOptions = new Fax.ZenreRoApi.JobSubmit.FaxOptionsType
                                                        {
                                                            FaxMode =
                                                                fine
                                                                    ? Fax.ZenreRoApi.JobSubmit.FaxModeType.FAX_FINE
                                                                    : Fax.ZenreRoApi.JobSubmit.FaxModeType.
                                                                    FAX_STANDARD,
                                                            FaxModeSpecified = true,
                                                            FaxCoversheet = new Fax.ZenreRoApi.JobSubmit.FaxCoversheetOptionType
                                                                {
                                                                    UseCoversheet = useZenreRoCoversheet ? Fax.ZenreRoApi.JobSubmit.YesNo.Y : Fax.ZenreRoApi.JobSubmit.YesNo.N,
                                                                    CoversheetName = string.IsNullOrWhiteSpace(csName) ? null : csName,
                                                                    CoversheetTo = string.IsNullOrWhiteSpace(csToName) ? null : new Fax.ZenreRoApi.JobSubmit.EncodableStringType { Value = csToName },
                                                                    CoversheetFrom = string.IsNullOrWhiteSpace(csFromName) ? null : new Fax.ZenreRoApi.JobSubmit.EncodableStringType { Value = csFromName },
                                                                    CoversheetAttn = string.IsNullOrWhiteSpace(csAttn) ? null : new Fax.ZenreRoApi.JobSubmit.EncodableStringType { Value = csAttn },
                                                                },
                                                            Subject = string.IsNullOrWhiteSpace(csSubject) ? null : new Fax.ZenreRoApi.JobSubmit.EncodableStringType { Value = csSubject }
                                                        },
                                                    CustomerReference = new Fax.ZenreRoApi.JobSubmit.EncodableStringType
                                                        {
                                                            Value = customId
                                                        },
                                                    JobExtensions = new Fax.ZenreRoApi.JobSubmit.JobExtensionsType
                                                    {
                                                        Segment = new Fax.ZenreRoApi.JobSubmit.SegmentType[]
                                                        {
                                                            new Fax.ZenreRoApi.JobSubmit.SegmentType
                                                                {
                                                                     // A "USER" job extension sets
                                                                     // "log_doc_pages_delivered" to "yes" on every
                                                                     // submitted job.
                                                                     name = "USER",
                                                                     Property = new Fax.ZenreRoApi.JobSubmit.SegmentTypeProperty[]
                                                                     {
                                                                          new Fax.ZenreRoApi.JobSubmit.SegmentTypeProperty
                                                                              {
                                                                                  name = "log_doc_pages_delivered",
                                                                                  Value = "yes"
                                                                              }
                                                                     }
                                                                }
                                                        }
                                                    }
                                                },
                                            Destinations = new object[]
                                                {
                                                    new Fax.ZenreRoApi.JobSubmit.FaxType
                                                        {
                                                            // faxNumber is passed as given. This is the only
                                                            // destination, so each submit creates a
                                                            // single-recipient job.
                                                            Phone = faxNumber,
                                                            InsertList = new Fax.ZenreRoApi.JobSubmit.InsertListTypeInsert[]
                                                                {
                                                                    new Fax.ZenreRoApi.JobSubmit.InsertListTypeInsert
                                                                        {
                                                                            // Insert 1 carries csToName and insert 2 carries
                                                                            // csToCompany. These are sent even when blank,
                                                                            // unlike the coversheet fields above, which become
                                                                            // null when blank.
                                                                            number = "1",
                                                                            Value = csToName
                                                                        },
                                                                    new Fax.ZenreRoApi.JobSubmit.InsertListTypeInsert
                                                                        {
                                                                            number = "2",
                                                                            Value = csToCompany
                                                                        }
                                                                }
                                                        }
                                                },
                                            Contents = new Fax.ZenreRoApi.JobSubmit.ContentsType { Part = contentParts }
                                        }
                                }
                        }
                };

            // Single() requires exactly one MessageResult, matching the one message sent. Execute
            // has already checked the overall status.
            var jobSubmitResult =
            this.operationContext.Execute<JobSubmitResponse>(
                    this.jobSubmitClient,
                    () => { return this.jobSubmitClient.JobSubmit(request); },
                    r => { return r.JobSubmitResult.Status.StatusCode; },
                    r => { return r.JobSubmitResult.Status.StatusMessage; })
                .JobSubmitResult.MessageResult.Single();

            // The per-message status is a string, and only "0" means accepted. Otherwise the first
            // error's message becomes the exception text.
            if (jobSubmitResult.Status.StatusCode != "0")
            {
                throw new Exception(jobSubmitResult.Status.ErrorList.First().ErrorMessage);
            }

            // The returned id is the "xdn+mrn" form that GetStatus, Cancel and Download accept.
            return this.EncodeJobId(jobSubmitResult.JobId.XDN, jobSubmitResult.JobId.MRN);
        }

        /// <summary>
        /// A client that is not built yet, or that has faulted or been aborted, cannot be opened
        /// again, so the caller builds a new one.
        /// </summary>
        private static bool NeedsNewClient(ICommunicationObject client)
        {
            // Closed also covers a client that has been aborted, because Abort moves a WCF client
            // to the Closed state.
            return client == null || client.State == CommunicationState.Faulted || client.State == CommunicationState.Closed;
        }

        /// <summary>
        /// <see cref="IZenreRoClient.Close"/>.
        /// </summary>
        public void Close()
        {
            // Abort is used instead of Close because it returns immediately and does not throw on
            // a faulted channel. Each aborted field is set to null, so the next operation builds a
            // fresh client. The clients handled here are authenticate, delivery status, document
            // transmit, list, submit and the two queue clients.
            if (this.authenticateClient != null && this.authenticateClient.State != CommunicationState.Closed)
            {
                this.authenticateClient.Abort();
                this.authenticateClient = null;
            }

            if (this.jobDeliveryStatusClient != null && this.jobDeliveryStatusClient.State != CommunicationState.Closed)
            {
                this.jobDeliveryStatusClient.Abort();
                this.jobDeliveryStatusClient = null;
            }

            if (this.jobDocumentTransmitClient != null && this.jobDocumentTransmitClient.State != CommunicationState.Closed)
            {
                this.jobDocumentTransmitClient.Abort();
                this.jobDocumentTransmitClient = null;
            }

            if (this.jobListClient != null && this.jobListClient.State != CommunicationState.Closed)
            {
                this.jobListClient.Abort();
                this.jobListClient = null;
            }

            if (this.jobSubmitClient != null && this.jobSubmitClient.State != CommunicationState.Closed)
            {
                this.jobSubmitClient.Abort();
                this.jobSubmitClient = null;
            }

            if (this.queuedDocumentRetrieveClient != null && this.queuedDocumentRetrieveClient.State != CommunicationState.Closed)
            {
                this.queuedDocumentRetrieveClient.Abort();
                this.queuedDocumentRetrieveClient = null;
            }

            if (this.queuedDocumentReleaseClient != null && this.queuedDocumentReleaseClient.State != CommunicationState.Closed)
            {
                this.queuedDocumentReleaseClient.Abort();
                this.queuedDocumentReleaseClient = null;
            }
        }

        /// <summary>
        /// <see cref="IZenreRoClient.GetDiagnostics(String)"/>.
        /// </summary>
        public string GetDiagnostics(string jobId)
        {
            // Makes no service call. The text is fixed, with the given job id appended on its own
            // line.
            StringBuilder diagnostics = new StringBuilder();
            diagnostics.AppendLine("Still waiting for actual diagnostic service implementation.");
            diagnostics.AppendLine();
            diagnostics.AppendLine(string.Format("External Job ID: {0}", jobId));

            return diagnostics.ToString();
        }

        #endregion IZenreRoClient Members

        /// <summary>
        /// Username and Password stay null until the caller sets them. They are read each time a
        /// request is built, so they can change between calls without recreating clients.
        /// </summary>
        public ZenreRoClient()
        {
            // Set the default base URI.
            this.ServiceUri = DefaultUri;

            // Default to blank receiver key
            this.ReceiverKey = string.Empty;

            // Default credentials.
            this.operationContext = new ZenreRoOperationContext();
        }

        /// <summary>
        /// Read by CreateClient when a client is built. Changing it later affects only clients
        /// created after the change, for example after Close.
        /// </summary>
        public Uri ServiceUri { get; set; }

        /// <summary>
        /// Sent with the "M2F" alias type as the requester id in every request except
        /// ProfileUpdateReportFormat. It also identifies the entity whose profile is read and
        /// written.
        /// </summary>
        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Defaults to an empty string in the constructor and is sent with every request.
        /// </summary>
        public string ReceiverKey { get; set; }

        /// <summary>
        /// Stored only in operationContext, so setting it changes behavior for every operation on
        /// this instance.
        /// </summary>
        public int MaxAttempts
        {
            get
            {
                return this.operationContext.MaxAttempts;
            }

            set
            {
                this.operationContext.MaxAttempts = value;
            }
        }

        /// <summary>
        /// Also lives in operationContext and can be reset by the caller by assigning null.
        /// </summary>
        public Exception MostRecentError
        {
            get
            {
                return this.operationContext.MostRecentError;
            }
            set
            {
                this.operationContext.MostRecentError = value;
            }
        }

        /// <summary>
        /// Explicit implementation, so Dispose is only reachable through IDisposable, for example
        /// in a using block. It has the same effect as Close.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.Close();
        }

        /// <summary>
        /// Create and use EL-specific client object.
        /// </summary>
        /// <typeparam name="TClient">The type of ZenreRo client (for example, JobSubmitClient or UserInfoClient).</typeparam>
        /// <typeparam name="TChannel">The inner "portType" of the ZenreRo client.</typeparam>
        /// <param name="debugName">A friendly name for this client; output to logging if configured to do so.</param>
        /// <returns>The client, ready to use.</returns>
        private TClient CreateClient<TClient, TChannel>(string debugName, Action<Binding> bindingModifier = null)
            where TClient : ClientBase<TChannel>
            where TChannel : class
        {
            // A new BasicHttpBinding is built for each client, so one operation's timeouts and
            // size limits never leak into another's.
            BasicHttpBinding my_basicHttpBinding = new BasicHttpBinding();
            // The security mode follows the URI scheme: "https" gives transport security, anything
            // else gives none. This check is case-sensitive on the scheme string.
            my_basicHttpBinding.Security.Mode = ServiceUri.Scheme == "https" ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None;

            // The optional modifier lets callers raise timeouts or quotas. It receives the binding
            // as Binding, so it must cast to BasicHttpBinding for HTTP-specific settings.
            if (bindingModifier != null)
            {
                bindingModifier(my_basicHttpBinding);
            }

            // The endpoint is captured from the current ServiceUri at this moment.
            EndpointAddress my_endpointAddress = new EndpointAddress(this.ServiceUri);
            // TClient must have a public constructor taking (Binding, EndpointAddress). Activator
            // throws MissingMethodException otherwise.
            var client = (TClient)Activator.CreateInstance(typeof(TClient), new object[] { my_basicHttpBinding, my_endpointAddress });

            // Intentionally make a low-level trace as we always want to know how we're batching a job.
            Log.Info(LogLevel.Normal, "{0}: Username={1} Password={2} Uri={3} ", debugName, this.Username, this.Password != null ? "*****" : String.Empty, this.ServiceUri);
            // The password is shown as "*****" when set and as an empty string when null.
            return client;
        }

        // EIDs are enforced by ZenreRo to be ascii-alphanumeric, but MRNs are basically arbitrary (and ZenreRo example code uses dashes).
        private string EncodeJobId(string xdn, string mrn)
        {
            // Example: XDN "ABC123" and MRN "12-34" give "ABC123+12-34". A "+" inside either part
            // is URL-encoded as %2b, so the separator stays unambiguous when DecodeJobId splits on
            // it.
            return string.Format("{0}+{1}", HttpUtility.UrlEncode(xdn), HttpUtility.UrlEncode(mrn));
        }

        /// <summary>
        /// Inverse of EncodeJobId. The first part becomes xdn and the second becomes mrn, each
        /// URL-decoded.
        /// </summary>
        private void DecodeJobId(string encodedStatus, out string xdn, out string mrn)
        {
            // Splits on every "+", not only the first.
            string[] split = encodedStatus.Split('+');
            // Exactly two parts are required. "ABC" or "A+B+C" throws ArgumentException with the
            // rejected id in its message.
            if (split.Length != 2)
            {
                throw new ArgumentException(string.Format("Invalid job ID: {0}", encodedStatus));
            }
            // UrlDecode turns %2b back into "+", restoring any plus signs that EncodeJobId
            // escaped.
            xdn = HttpUtility.UrlDecode(split[0]);
            mrn = HttpUtility.UrlDecode(split[1]);
        }

        /// <summary>
        /// Maps a gammacode to a localized message. MapStatusWithJobData calls it for every failed
        /// delivery, including ones parsed from delivery reports.
        /// </summary>
        public static string TranslateFailureCode(int failureCode)
        {
            switch (failureCode)
            {
                case 2008: // Remote disconnect prior to fax negotiation.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "RemoteDisconnect", "Remote disconnect prior to fax negotiation.");

                case 2009: // Human answered fax, recipient disconnected.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "HumanDisconnected", "Human answered fax, recipient disconnected.");

                case 2010: // Recipient disconnected call before message delivery.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "RecipientDisconnected", "Recipient disconnected call before message delivery.");

                case 2011: // Remote disconnect during fax negotiation after entering extension.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "RemoteDisconnectAfterExtension", "Remote disconnect during fax negotiation after entering extension.");

                case 3201: // Transmission failure.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "TransmissionFailure", "Transmission failure.");

                case 3202: // Transmission failure, partial fax delivered.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "PartialDelivery", "Transmission failure, partial fax delivered.");

                case 3220: // Fax connection failed, not a G3 fax machine.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "RemoteMachineNotG3", "Fax connection failed, not a G3 fax machine.");

                case 3224: // Fax connection timed out.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "ConnectionTimedOut", "Fax connection timed out.");

                case 3233: // Remote machine does not support required transmission capabilities.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "RemoteMachineDeficient", "Remote machine does not support required transmission capabilities.");

                case 3242: // Fax protocol error, page not confirmed by remote fax machine.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "RemoteDidntConfirmPage", "Fax protocol error, page not confirmed by remote fax machine.");

                case 3290: // Remote disconnect during transmission.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "RemoteDisconnectDuringTransmission", "Remote disconnect during transmission.");

                case 3910: // Phone circuit/carrier circuit outage.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "CircuitOutage", "Phone circuit/carrier circuit outage. Could not place call on line due to outage.");

                case 3931: // Recipient phone number busy.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "PhoneNumberBusy", "Recipient phone number busy.");

                case 3932: // PSTN congestion or outage detected.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "PstnCongestion", "PSTN congestion or outage detected.");

                // Codes 3934 and 3936 fall through to the same "human answer" message.
                case 3934: // Human answer detected.
                case 3936:
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "HumanAnswerDetected", "Human answer detected.");

                case 3935: // Ring, no answer.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "NoAnswer", "Ring, no answer.");

                case 5000: // Number not allowed.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "OperatorCancelled", "Number not allowed.");

                case 5104: // Number has too few digits.
                    return (string)new LocalizedString(
                        typeof(ZenreRoClient), "TooFewDigits", "Number has too few digits.");

                // Fallback upon unmatched error code.
                default: // Failed to send with code [gammacode].
                    // Unknown codes still produce a message. failureCode is passed as the argument
                    // for the {0} placeholder in the fallback text.
                    return (string)new LocalizedString(
                            typeof(ZenreRoClient),
                            "GeneralFallback",
                            "Failed to send with code {0}.",
                            failureCode);
            }
        }

        /// <summary>
        /// The owner is one entry inside the "comments" profile item, looked up under the key
        /// "owner".
        /// </summary>
        public string GetOwner()
        {
            return ReadNameValuePairs()["owner"];
        }

        /// <summary>
        /// Reads the whole comments item, replaces only the owner entry and writes it all back, so
        /// other pairs are preserved. The owner is also cached for queue calls.
        /// </summary>
        public void SetOwner(string owner)
        {
            NameValuePairs comments = this.ReadNameValuePairs();
            comments["owner"] = owner;
            // The cache is set before the profile write. If the write throws, the in-memory owner
            // still changes.
            lastOwner = owner;
            WriteNameValuePairs(comments);
        }

        /// <summary>
        /// Claims the account for expectedOwner when no owner is recorded yet. Otherwise it
        /// requires the recorded owner to match, ignoring case.
        /// </summary>
        public void EnsureOwner(string expectedOwner, bool verboseErrorMessage)
        {
            NameValuePairs comments = this.ReadNameValuePairs();
            string actualOwner = comments["owner"];
            // An empty or missing owner is claimed by writing expectedOwner and returning. No
            // exception is raised in that case.
            if (string.IsNullOrEmpty(actualOwner))
            {
                comments["owner"] = expectedOwner;
                WriteNameValuePairs(comments);
                return;
            }

            // The comparison ignores case, so "ChannelA" matches "channela". A mismatch throws
            // OwnerException carrying Username, the expected owner and the actual owner.
            if (string.Compare(actualOwner, expectedOwner, StringComparison.OrdinalIgnoreCase) != 0)
            {
                throw new OwnerException(Username, expectedOwner, actualOwner, verboseErrorMessage);
            }
        }

        /// <summary>
        /// Used for shared EL accounts to validate that the IR is assigned to the current channel.
        /// </summary>
        /// <param name="expectedOwners">The possible legitimate owners for this download request.</param>
        /// <param name="verboseErrorMessage">True to generate a verbose error message for an unexpected owner.</param>
        public void EnsureOwner(bool verboseErrorMessage, params string[] expectedOwners)
        {
            // With no expected owners there is nothing to check. The method returns without
            // reading the profile.
            if (!expectedOwners.Any())
            {
                return;
            }

            NameValuePairs comments = this.ReadNameValuePairs();
            string actualOwner = comments["owner"];
            // When unclaimed, the first expected owner is written as the owner.
            if (string.IsNullOrEmpty(actualOwner))
            {
                comments["owner"] = expectedOwners.First();
                WriteNameValuePairs(comments);
                return;
            }

            // The check passes if the recorded owner equals any expected owner, ignoring case. The
            // exception reports only the first expected owner.
            if (expectedOwners.All(expectedOwner => string.Compare(actualOwner, expectedOwner, StringComparison.OrdinalIgnoreCase) != 0))
            {
                throw new OwnerException(Username, expectedOwners.First(), actualOwner, verboseErrorMessage);
            }
        }

        /// <summary>
        /// Parses the "comments" profile item with NameValuePairs, using ';' and '=' as the
        /// separators it is given. The value may be null when the item does not exist.
        /// </summary>
        private NameValuePairs ReadNameValuePairs()
        {
            return new NameValuePairs(this.ProfileRead("comments"), ';', '=');
        }

        /// <summary>
        /// Writes the serialized pairs back through ProfileUpdate, which throws if the item update
        /// reports a nonzero code.
        /// </summary>
        private void WriteNameValuePairs(NameValuePairs pairs)
        {
            this.ProfileUpdate("comments", pairs.ToString());
        }

        /// <summary>
        /// Performs a basic "ping" to ZenreRo.
        /// </summary>
        /// <returns>The round-trip time of the ping.</returns>
        public TimeSpan Ping()
        {
            // The authenticate client has 15-second send and receive timeouts, so a ping to an
            // unreachable service fails quickly instead of waiting for the binding default.
            if (NeedsNewClient(this.authenticateClient))
            {
                this.authenticateClient =
                    CreateClient<AuthenticatePortTypeClient, AuthenticatePortType>(
                        "Authenticate",
                        binding =>
                            {
                                binding.SendTimeout = TimeSpan.FromSeconds(15);
                                binding.ReceiveTimeout = TimeSpan.FromSeconds(15);
                            });
            }
            AuthenticateRequest1 request = new AuthenticateRequest1
            {
                Request =
                    new Fax.ZenreRoApi.Authenticate.Request
                        {
                            ReceiverKey = this.ReceiverKey,
                            Authentication = new Fax.ZenreRoApi.Authenticate.RequestAuthentication
                                {
                                    Item = new Fax.ZenreRoApi.Authenticate.XDDSAuthType
                                        {
                                            RequesterID =
                                                new Fax.ZenreRoApi.Authenticate.UIDType
                                                    {
                                                        aliasType = "M2F",
                                                        Value = this.Username
                                                    },
                                            Password = this.Password
                                        }
                                }
                        },
                AuthenticateRequest = new Fax.ZenreRoApi.Authenticate.AuthenticateRequest()
            };

            // The stopwatch starts after the request is built, so only the time spent inside
            // Execute is measured.
            Stopwatch timer = Stopwatch.StartNew();

            var authenticateResponse = this.operationContext.Execute<AuthenticateResponse>(
                this.authenticateClient,
                () => { return this.authenticateClient.Authenticate(request); },
                r => { return r.AuthenticateResult.Status.StatusCode; },
                r => { return r.AuthenticateResult.Status.StatusMessage; });

            // The elapsed time covers the whole Execute call, including anything the context does
            // besides the single network round trip.
            return timer.Elapsed;
        }

        /// <summary>
        /// Retrieve the next document from ZenreRo's document queue (FIFO) for the owner set by SetOwner().
        /// A report document is released immediately and null is returned for it.
        /// </summary>
        /// <returns>The next non-report document, or null if there is none or a report was released.</returns>
        public DocumentInfo QueuedDocumentRetrieve(uint? groupNumber)
        {
            // Passes ignoreReport = true, so report documents are released immediately and
            // reported as null.
            return this.QueuedDocumentRetrieveEx(groupNumber, true);
        }

        /// <summary>
        /// Retrieve the contents of a job.
        /// </summary>
        public DocumentInfo QueuedDocumentRetrieveEx(uint? groupNumber, bool ignoreReport = false)
        {
            // The queue client gets 9-minute timeouts and int.MaxValue for buffer size, message
            // size, string content and array length, so a large queued fax can be received in one
            // message.
            if (NeedsNewClient(this.queuedDocumentRetrieveClient))
            {
                this.queuedDocumentRetrieveClient = CreateClient<QueuedDocumentRetrievePortTypeClient, QueuedDocumentRetrievePortType>(
                    "QueuedDocumentRetrieve",
                    binding =>
                        {
                            binding.ReceiveTimeout = TimeSpan.FromMinutes(9);
                            binding.SendTimeout = TimeSpan.FromMinutes(9);

                            // 2 GB size (max 4-byte integer).
                            ((BasicHttpBinding)binding).MaxBufferSize = int.MaxValue;
                            ((BasicHttpBinding)binding).MaxReceivedMessageSize = int.MaxValue;
                            ((BasicHttpBinding)binding).ReaderQuotas.MaxStringContentLength = int.MaxValue;
                            ((BasicHttpBinding)binding).ReaderQuotas.MaxArrayLength = int.MaxValue;
                        });
            }
            // The credentials and the retrieve options travel as separate arguments to the client
            // call, not inside one wrapper request.
            Fax.ZenreRoApi.QueuedDocumentRetrieve.Request request = new Fax.ZenreRoApi.QueuedDocumentRetrieve.Request
                {
                    ReceiverKey = this.ReceiverKey,
                    Authentication = new Fax.ZenreRoApi.QueuedDocumentRetrieve.RequestAuthentication
                        {
                            Item = new Fax.ZenreRoApi.QueuedDocumentRetrieve.XDDSAuthType
                                {
                                    RequesterID = new Fax.ZenreRoApi.QueuedDocumentRetrieve.UIDType { aliasType = "M2F", Value = this.Username },
                                    Password = this.Password
                                }
                        }
                };

            QueuedDocumentRetrieveRequest queuedDocumentRetrieveRequest;

            // Base request includes retrieving
            // - Partial fax indicator
            // - Hold 600 seconds from retrieve to ensure we complete.
            if (groupNumber != null)
            {
                // Both branches ask the service for the FAXIN_LOG/FAX_PARTIAL property and a
                // 600-second processing hold. This branch also restricts retrieval to the given
                // group number through GroupNo and GroupNoSpecified.
                queuedDocumentRetrieveRequest = new Fax.ZenreRoApi.QueuedDocumentRetrieve.QueuedDocumentRetrieveRequest
                    {
                        RemoteId = this.lastOwner,
                        GroupNoSpecified = true,
                        GroupNo = groupNumber.Value,
                        RetrieveRequestExtension =
                            new[]
                                {
                                    new Fax.ZenreRoApi.QueuedDocumentRetrieve.SegmentType
                                        {
                                            // FAX_PARTIAL is requested with no value. The service
                                            // is expected to fill it in, and the result is read
                                            // back from RetrieveRequestExtension below.
                                            name = "FAXIN_LOG",
                                            Property = new[]
                                                           {
                                                               new Fax.ZenreRoApi.QueuedDocumentRetrieve.SegmentTypeProperty
                                                                   {
                                                                       name = "FAX_PARTIAL"
                                                                   }
                                                           }
                                        },
                                    new Fax.ZenreRoApi.QueuedDocumentRetrieve.SegmentType
                                        {
                                            name = "/Processing",
                                            Property = new[]
                                                           {
                                                               new Fax.ZenreRoApi.QueuedDocumentRetrieve.SegmentTypeProperty
                                                                   {
                                                                       // HoldSeconds is sent as the string "600".
                                                                       name = "HoldSeconds", Value = "600"
                                                                   }
                                                           }
                                        }
                                }
                    };
            }
            else
            {
                // Without a group number, the request omits GroupNo and leaves GroupNoSpecified
                // false. Everything else matches the group branch.
                queuedDocumentRetrieveRequest = new Fax.ZenreRoApi.QueuedDocumentRetrieve.QueuedDocumentRetrieveRequest
                {
                    RemoteId = this.lastOwner,
                    RetrieveRequestExtension =
                        new[]
                        {
                            new Fax.ZenreRoApi.QueuedDocumentRetrieve.SegmentType
                            {
                                name = "FAXIN_LOG",
                                Property = new[]
                                {
                                    new Fax.ZenreRoApi.QueuedDocumentRetrieve.SegmentTypeProperty
                                    {
                                        name = "FAX_PARTIAL"
                                    }
                                }
                            },
                            new Fax.ZenreRoApi.QueuedDocumentRetrieve.SegmentType
                            {
                                name = "/Processing",
                                Property = new[]
                                {
                                    new Fax.ZenreRoApi.QueuedDocumentRetrieve.SegmentTypeProperty
                                    {
                                        name = "HoldSeconds", Value = "600"
                                    }
                                }
                            }
                        }
                };
                }

            // The retrieve result comes back through an out parameter, not the response, so it is
            // captured in this local.
            Fax.ZenreRoApi.QueuedDocumentRetrieve.QueuedDocumentRetrieveResult result = null;

            // The status selectors ignore their argument r and read the captured result, which the
            // out parameter has filled in by the time Execute evaluates them.
            this.operationContext.Execute<Fax.ZenreRoApi.QueuedDocumentRetrieve.Response>(
                this.queuedDocumentRetrieveClient,
                () =>
                    {
                        return this.queuedDocumentRetrieveClient.QueuedDocumentRetrieve(request, queuedDocumentRetrieveRequest, out result);
                    },
                r => result.Status.StatusCode,
                r => result.Status.StatusMessage);

            // No JobDocumentData means there was nothing to retrieve, and null is returned without
            // a release.
            if (result.JobDocumentData == null)
            {
                return null;
            }

            // Single() requires exactly one JobDocumentData in the result.
            QueuedDocumentRetrieveResultJobDocumentData myjobDocData = result.JobDocumentData.Single();

            // Picks the first TIFF if there is one, otherwise the first "text" document, otherwise
            // the first document of any type. For example, a job holding a PDF and a TIFF yields
            // the TIFF.
            Fax.ZenreRoApi.QueuedDocumentRetrieve.JobDocumentInfoType docInfo
                = myjobDocData.DocumentInfo.FirstOrDefault(info => info.DocType == "TIFF")
                  ?? myjobDocData.DocumentInfo.FirstOrDefault(info => info.DocType == ReportType)
                  ?? myjobDocData.DocumentInfo.First();

            // If this is a report and reports are ignored, release it immediately and return null.
            if (docInfo.DocType.ToLower() == ReportType && ignoreReport)
            {
                // The report is released with the same job and queue ids a caller would get, so it
                // does not come back on the next retrieve.
                var reportDocumentId =
                    new QueuedDocumentId
                        {
                            JobId = this.EncodeJobId(result.JobId.XDN, result.JobId.MRN),
                            QueueId = new QueueId(result.QueueId.XDN, result.QueueId.QueueName, result.QueueId.ItemID)
                        };
                this.QueuedDocumentRelease(reportDocumentId);
                return null;
            }

            // Report documents that are not ignored, and other types, continue to decoding, so
            // every returned document carries raw bytes in Data.
            Fax.ZenreRoApi.QueuedDocumentRetrieve.DocDataType docData = docInfo.FileData;

            // Only base64 payloads are accepted, as in Download.
            if (docData.format != Fax.ZenreRoApi.QueuedDocumentRetrieve.DocEncodingFormat.base64)
            {
                throw new Exception("Expected base64 encoding.");
            }

            // Convert.FromBase64String throws FormatException if the text is not valid base64.
            byte[] blob = Convert.FromBase64String(docData.Value);

            // Defaults to false and stays false unless the extension explicitly marks the fax
            // partial.
            bool partial = false;

            // Find the "FAXIN_LOG/FAX_PARTIAL" property in the extension fields to determine if this is a partial document.
            try
            {
                // Only the first extension segment is inspected, and it must be named FAXIN_LOG,
                // ignoring case. Any exception in this block, for example from an empty array or
                // an empty value, is swallowed and leaves partial false.
                if (result.RetrieveRequestExtension != null)
                {
                    var faxInLog = result.RetrieveRequestExtension[0];
                    if (string.Compare(faxInLog.name, "FAXIN_LOG", true, CultureInfo.InvariantCulture) == 0 && faxInLog.Property != null)
                    {
                        foreach (var property in faxInLog.Property)
                        {
                            if (string.Compare(property.name, "FAX_PARTIAL", true, CultureInfo.InvariantCulture) == 0)
                            {
                                // Only the first character of the value decides. "Y", "yes" and
                                // "y" all mean partial, and any other first character leaves it
                                // false.
                                char spec = property.Value[0];
                                if (spec == 'Y' || spec == 'y')
                                {
                                    partial = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Copy the non-report fields back.
            DocumentInfo doc = new DocumentInfo
            {
                Data = blob,
                FileName = docInfo.Filename != null ? docInfo.Filename.Value : null,
                FileType = docInfo.DocType,
                JobId = this.EncodeJobId(result.JobId.XDN, result.JobId.MRN),
                QueueId = new QueuedDocumentId
                    {
                        JobId = this.EncodeJobId(result.JobId.XDN, result.JobId.MRN),
                        QueueId =
                            new QueueId(
                            result.QueueId.XDN,
                            result.QueueId.QueueName,
                            result.QueueId.ItemID)
                    }
            };

            // DocType is lower-cased before the switch, so "TIFF" reaches the "tiff" case and
            // "TEXT" reaches the report case.
            switch (docInfo.DocType.ToLower())
            {
                case "tiff":
                    {
                        // ZenreRo marshals the mode as "fine" or "std" so we just check/preserve the value.
                        bool fine = true;
                        // As in Download, an empty mode means fine, and any mode other than "fine"
                        // (ignoring case) means standard.
                        if (!string.IsNullOrEmpty(myjobDocData.TransactionInfo.Mode))
                        {
                            fine = string.Compare(myjobDocData.TransactionInfo.Mode, "fine", StringComparison.InvariantCultureIgnoreCase) == 0;
                        }
                        doc.Pages = myjobDocData.TransactionInfo.PageCountSpecified ? (int?)myjobDocData.TransactionInfo.PageCount : null;
                        doc.ConnectionDuration = myjobDocData.TransactionInfo.ConnectTimeSpecified ? TimeSpan.FromSeconds(myjobDocData.TransactionInfo.ConnectTime) : (TimeSpan?)null;
                        // WhenConnected is CallDate minus the connect time, or minus one second
                        // when no connect time was given. For example, CallDate 12:00:30 with
                        // ConnectTime 30 gives 12:00:00.
                        doc.WhenConnected = myjobDocData.TransactionInfo.CallDate.Subtract(doc.ConnectionDuration ?? TimeSpan.FromSeconds(1));
                        doc.BaudRate = myjobDocData.TransactionInfo.BaudRateSpecified ? (int?)myjobDocData.TransactionInfo.BaudRate : null;
                        doc.Fine = fine;
                        doc.Tsid = myjobDocData.TransactionInfo.TSID;
                        doc.Ani = myjobDocData.TransactionInfo.ANI;
                        doc.Dnis = myjobDocData.TransactionInfo.DNIS;
                        doc.Partial = partial;
                    }

                    break;

                // Parses a delivery report for a previously sent fax. Its fields are copied onto
                // doc, and it is run through the same status mapping as GetStatus. The parse stops
                // early and returns doc as soon as a required element is missing.
                case ReportType:
                    {
                        // The report bytes are decoded as UTF-8 XML. Malformed XML throws
                        // XmlException from XDocument.Load.
                        XDocument report = XDocument.Load(XmlReader.Create(new StringReader(Encoding.UTF8.GetString(doc.Data))));

                        // Delivery reports use the JobDeliveryStatus schema.
                        XNamespace xns = "http://ws.zenrero.com/JobDeliveryStatus/2011/01";

                        // A null root skips all field extraction and jumps to the WhenConnected
                        // calculation after this block.
                        if (report.Root != null)
                        {
                            var deliveryDetailElements = report.Root.Descendants(xns + "DeliveryDetail");
                            var jobDeliveryStatusElements = report.Root.Descendants(xns + "JobDeliveryStatus");
                            var extStringElements = report.Root.Descendants(xns + "ExtString");

                            // Builds a minimal JobDataType with one delivery group holding one
                            // empty detail, so MapStatusWithJobData can read
                            // DeliveryGroup.First().DeliveryDetail.First() exactly as it does for
                            // live status.
                            JobDeliveryStatus.JobDataType myJobData = new JobDeliveryStatus.JobDataType
                            {
                                DeliveryGroup = new[] { new JobDeliveryStatus.DeliveryGroupType { DeliveryDetail = new JobDeliveryStatus.DeliveryDetailType[] { new JobDeliveryStatus.DeliveryDetailType() } } }
                            };

                            var myDeliveryData = myJobData.DeliveryGroup.First().DeliveryDetail.First();

                            // The report is expected to describe one job, so only the first
                            // JobDeliveryStatus and DeliveryDetail elements are read.
                            var jobDeliveryStatusElement = jobDeliveryStatusElements.First();
                            if (jobDeliveryStatusElement != null)
                            {
                                var customerReferenceElement = jobDeliveryStatusElement.Element(xns + "CustomerReference");
                                if (customerReferenceElement == null)
                                {
                                    // Each early return hands back doc with only the fields parsed
                                    // so far. These returns also skip the later WhenConnected
                                    // calculation and the clearing of Fine, Ani and Dnis.
                                    return doc;
                                }

                                doc.CustomerReference = customerReferenceElement.Value;
                                myJobData.CustomerReference = new JobDeliveryStatus.EncodableStringType { Value = doc.CustomerReference };

                                var jobStateElement = jobDeliveryStatusElement.Element(xns + "JobState");
                                if (jobStateElement == null)
                                {
                                    return doc;
                                }

                                myJobData.JobState = new[] { jobStateElement.Value };
                            }

                            // The destination, state, attempt times, units and baud rate all come
                            // from this first DeliveryDetail element.
                            var deliveryDetailElement = deliveryDetailElements.First();
                            if (deliveryDetailElement == null)
                            {
                                return doc;
                            }

                            var destinationElement = deliveryDetailElement.Element(xns + "Destination");
                            if (destinationElement == null)
                            {
                                return doc;
                            }

                            doc.Destination = destinationElement.Value;

                            var stateElement = deliveryDetailElement.Element(xns + "State");
                            if (stateElement == null)
                            {
                                return doc;
                            }

                            // The explicit int conversion of XAttribute throws
                            // ArgumentNullException if the "code" attribute is missing, and
                            // FormatException if it is not an integer.
                            doc.StateCode = (int)stateElement.Attribute("code");
                            myDeliveryData.State = new JobDeliveryStatus.StateType { code = doc.StateCode };

                            // The State element is looked up again before gammacode is read. It is
                            // the same element found above.
                            stateElement = deliveryDetailElement.Element(xns + "State");
                            if (stateElement == null)
                            {
                                return doc;
                            }

                            doc.StateGammaCode = (int)stateElement.Attribute("gammacode");
                            myDeliveryData.State.gammacode = doc.StateGammaCode;

                            var firstAttemptTimeElement = deliveryDetailElement.Element(xns + "FirstAttemptTime");
                            if (firstAttemptTimeElement == null)
                            {
                                return doc;
                            }

                            // Convert.ToDateTime parses with the current culture, so the report's
                            // timestamp format must be one that culture accepts.
                            doc.FirstAttempt = Convert.ToDateTime(firstAttemptTimeElement.Value);

                            var lastAttemptTimeElement = deliveryDetailElement.Element(xns + "LastAttemptTime");
                            if (lastAttemptTimeElement == null)
                            {
                                return doc;
                            }

                            doc.LastAttempt = Convert.ToDateTime(lastAttemptTimeElement.Value);
                            myDeliveryData.LastAttemptTime = doc.LastAttempt;

                            var attemptsElement = deliveryDetailElement.Element(xns + "Attempts");
                            if (attemptsElement == null)
                            {
                                return doc;
                            }

                            doc.Attempts = Convert.ToInt32(attemptsElement.Value);

                            var deliveryUnitsElement = deliveryDetailElement.Element(xns + "DeliveryUnits");
                            if (deliveryUnitsElement == null)
                            {
                                return doc;
                            }

                            // Units and their unit attribute must both be present. A missing
                            // "unit" attribute throws NullReferenceException on Value.
                            doc.DeliveryUnits = Convert.ToInt32(deliveryUnitsElement.Value);
                            myDeliveryData.DeliveryUnits = new JobDeliveryStatus.DeliveryDetailTypeDeliveryUnits { Value = doc.DeliveryUnits.Value };
                            doc.DeliveryUnitsUnit = deliveryUnitsElement.Attribute("unit").Value;
                            // Enum.Parse ignores case here and throws ArgumentException for an
                            // unknown unit name. MapStatusWithJobData then rejects any unit other
                            // than seconds.
                            myDeliveryData.DeliveryUnits.unit = (JobDeliveryStatus.DeliveryUnitType)Enum.Parse(typeof(JobDeliveryStatus.DeliveryUnitType), doc.DeliveryUnitsUnit, true);

                            var baudRateElement = deliveryDetailElement.Element(xns + "BaudRate");
                            if (baudRateElement == null)
                            {
                                return doc;
                            }

                            doc.BaudRate = Convert.ToInt32(baudRateElement.Value);
                            myDeliveryData.BaudRate = doc.BaudRate.Value;

                            var faxInFaxIdElement = deliveryDetailElement.Element(xns + "FaxInFaxID");
                            myJobData.FaxInFaxID = faxInFaxIdElement == null ? null : faxInFaxIdElement.Value;

                            // At this point the job data holds the customer reference, job state,
                            // state codes, last attempt time, delivery units and baud rate.
                            // DocumentPageCount has not been set yet, so the Pages it returns is
                            // replaced below when the report has a page count.
                            var statusResult = this.MapStatusWithJobData(myJobData, doc.JobId);
                            doc.Status = statusResult.Status;
                            doc.FailureCode = statusResult.FailureCode;
                            doc.FailureMessage = statusResult.FailureMessage;
                            doc.Started = statusResult.Started;
                            doc.Ended = statusResult.Ended;
                            doc.Pages = statusResult.Pages;
                            doc.BaudRate = statusResult.BaudRate;
                            doc.Tsid = statusResult.Tsid;
                            doc.Partial = partial;

                            // ConnectionDuration is DeliveryUnits minus 29 seconds, or zero when
                            // DeliveryUnits is zero. For example, 89 units give 60 seconds, while
                            // Ended from the mapping is LastAttempt plus the full 89 seconds.
                            doc.ConnectionDuration = myDeliveryData.DeliveryUnits.Value == 0
                                ? TimeSpan.FromSeconds(0)
                                : TimeSpan.FromSeconds(myDeliveryData.DeliveryUnits.Value) - TimeSpan.FromSeconds(29);

                            // Calculate the page count one more way.
                            var documentPageCountElement = deliveryDetailElement.Element(xns + "DocumentPageCount");
                            if (documentPageCountElement == null)
                            {
                                return doc;
                            }

                            // When DocumentPageCount is present it replaces the page count from
                            // the mapping. A missing element returns doc here with the earlier
                            // value.
                            doc.Pages = Convert.ToInt32(documentPageCountElement.Value);
                            myDeliveryData.DocumentPageCount = doc.Pages.Value;

                            // Extract page count if this is a failed transaction.
                            if (statusResult.Status == DeliveryStatus.Failed)
                            {
                                // A failed delivery first zeroes the page count, then takes it
                                // from the first ExtString in the report if that text is non-blank
                                // after trimming.
                                doc.Pages = myDeliveryData.DocumentPageCount = 0;

                                // Use the first ExtString of a failed fax for the page count.
                                var extStringElementList = extStringElements.ToList();
                                // ExtString elements are searched across the whole report, not
                                // only inside DeliveryDetail. A non-numeric value throws
                                // FormatException from Convert.ToInt32.
                                if (extStringElementList.Any())
                                {
                                    var extStringElement = extStringElementList.First();
                                    if (extStringElement != null)
                                    {
                                        string pageCount = extStringElement.Value;
                                        pageCount = pageCount.Trim();
                                        if (pageCount.Length > 0)
                                        {
                                            doc.Pages = Convert.ToInt32(pageCount);
                                            myDeliveryData.DocumentPageCount = doc.Pages.Value;
                                        }
                                    }
                                }
                            }
                        }

                        // Continuing the example: LastAttempt 10:05:00 with a 60-second
                        // ConnectionDuration gives WhenConnected 10:04:00. If no duration was set,
                        // for example with a null root, Value throws InvalidOperationException.
                        doc.WhenConnected = doc.LastAttempt.Subtract(doc.ConnectionDuration.Value);

                        // Reports carry no inbound call data, so fine mode, ANI and DNIS are
                        // cleared.
                        doc.Fine = null;
                        doc.Ani = null;
                        doc.Dnis = null;
                    }

                    break;

                // Any other doc type, such as a PDF, is passed through with its bytes and ids.
                // Every fax-specific field is reset to null, false or DateTime.MinValue.
                default:
                    {
                        // Reset all non-mapped pass-through datum (this could happen if we have another type, like PDF, which is just passed through, as in mail-based downloads).
                        doc.Pages = null;
                        doc.WhenConnected = DateTime.MinValue;
                        doc.ConnectionDuration = null;
                        doc.BaudRate = null;
                        doc.Fine = null;
                        doc.Tsid = null;
                        doc.Ani = null;
                        doc.Dnis = null;
                        doc.Partial = false;
                    }

                    break;
            }

            return doc;
        }

        /// <summary>
        /// Removes a retrieved document from the queue. It needs the job id and queue id exactly as
        /// QueuedDocumentRetrieveEx returned them.
        /// </summary>
        public void QueuedDocumentRelease(QueuedDocumentId documentId)
        {
            if (NeedsNewClient(this.queuedDocumentReleaseClient))
            {
                this.queuedDocumentReleaseClient = CreateClient<QueuedDocumentReleasePortTypeClient, QueuedDocumentReleasePortType>("QueuedDocumentRelease");
            }

            Fax.ZenreRoApi.QueuedDocumentRelease.Request request = new Fax.ZenreRoApi.QueuedDocumentRelease.Request
                {
                    ReceiverKey = this.ReceiverKey,
                    Authentication = new Fax.ZenreRoApi.QueuedDocumentRelease.RequestAuthentication
                        {
                            Item = new Fax.ZenreRoApi.QueuedDocumentRelease.XDDSAuthType
                                {
                                    RequesterID = new Fax.ZenreRoApi.QueuedDocumentRelease.UIDType { aliasType = "M2F", Value = this.Username },
                                    Password = this.Password
                                }
                        }
                };

            string xdn;
            string mrn;
            // The job id must be in "xdn+mrn" form. A malformed id throws ArgumentException before
            // anything is sent.
            this.DecodeJobId(documentId.JobId, out xdn, out mrn);

            // RemoteId is the owner cached by SetOwner. The queue id parts are copied across as
            // they are.
            Fax.ZenreRoApi.QueuedDocumentRelease.QueuedDocumentReleaseRequest queuedDocumentReleaseRequest =
                new Fax.ZenreRoApi.QueuedDocumentRelease.QueuedDocumentReleaseRequest
                    {
                        RemoteId = this.lastOwner,
                        JobId = new Fax.ZenreRoApi.QueuedDocumentRelease.JobIdType { XDN = xdn, MRN = mrn },
                        QueueId = new Fax.ZenreRoApi.QueuedDocumentRelease.QueueIdType
                                      {
                                          XDN = documentId.QueueId.Xdn,
                                          QueueName = documentId.QueueId.QueueName,
                                          ItemID = documentId.QueueId.ItemId
                                      }
                    };
            // Logged before the call, so the log shows the attempt even if the release fails.
            Log.Info(LogLevel.Normal, "QueuedDocumentRelease: Releasing job {0}", documentId.JobId);

            Fax.ZenreRoApi.QueuedDocumentRelease.QueuedDocumentReleaseResult result = null;

            // As in the retrieve call, the status is read from the out-parameter result rather
            // than from the response object.
            this.operationContext.Execute<Fax.ZenreRoApi.QueuedDocumentRelease.Response>(
                this.queuedDocumentReleaseClient,
                () => { return this.queuedDocumentReleaseClient.QueuedDocumentRelease(request, queuedDocumentReleaseRequest, out result); },
                r => result.Status.StatusCode,
                r => result.Status.StatusMessage);
        }
    }
}
