using System.Collections.Generic;

namespace Fax.WebApi.Connector
{
    /// <summary>
    /// A send job as the back end holds it: its id and the job.
    /// </summary>
    public class ConnectorSendJobCore : IId
    {
        public string Id { get; set; }

        public SendJob Job { get; set; }
    }

    /// <summary>
    /// A send job to submit, with the uploaded files to attach.
    /// </summary>
    public class ConnectorSendJob : ConnectorSendJobCore
    {
        public ConnectorSendJob()
        {
            Attachments = new List<TempFile>();
        }

        public List<TempFile> Attachments { get; set; }
    }
}
