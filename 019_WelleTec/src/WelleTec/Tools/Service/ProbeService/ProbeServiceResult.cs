/*
 * A service result that collects ProbeResult entries. The XmlInclude attributes let the XML
 * serializer accept the connection and permissions result subtypes inside the list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using WelleTec.Tools.Database;
using WelleTec.Tools.Text;

namespace WelleTec.Tools.Service.ProbeService
{
    [Serializable]
    [XmlInclude(typeof(ProbeSqlConnectionResult))]
    [XmlInclude(typeof(ProbeSqlPermissionsResult))]
    public class ProbeServiceResult : ServiceResult
    {
        private List<ProbeResult> results = new List<ProbeResult>();
        private readonly object resultsLock = new object();

        public List<ProbeResult> Results 
        { 
            get { return this.results; }
            set { this.results = value; }
        }

        public void AddResult(ProbeResult result)
        {
            // Only AddResult takes the lock; reading or replacing the list through Results does
            // not.
            lock (this.resultsLock)
            {
                this.results.Add(result);
            }
        }
    }
}
