/*
 * Builds ServiceInfo objects for the product's services from descriptors loaded once from an
 * embedded XML resource. Descriptors parses the resource into a static dictionary keyed by
 * ProductInfo.Service on first use, and the instance methods then turn a service and instance
 * number into a ServiceInfo bound to this object's computer. GetAllServices expands each
 * descriptor into instances 0 through MaxInstances − 1. GetAllInstalledServices narrows that list
 * to services present on the machine. The named properties are shortcuts that each create a new
 * ServiceInfo for one fixed service and instance number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using WelleTec.Tools.Properties;

namespace WelleTec.Tools
{
    public class WelleTecServiceInfos
    {
        /// <summary>
        /// Passed as the computer to every ServiceInfo created here. Empty means the local machine.
        /// </summary>
        protected string remoteComputer;

        public WelleTecServiceInfos() {
            remoteComputer = String.Empty;
        }

        /// <summary>
        /// A null or empty computer also ends up meaning the local machine, since
        /// GetServiceController maps both to ".".
        /// </summary>
        public WelleTecServiceInfos(string computer) {
            remoteComputer = computer;
        }

        /// <summary>
        /// Shared by all instances and filled on first access. Later reads return the same
        /// dictionary, so resource changes made at run time are not seen.
        /// </summary>
        static Dictionary<ProductInfo.Service, ProcessDescriptor> _descriptors;
        internal static Dictionary<ProductInfo.Service, ProcessDescriptor> Descriptors
        {
            get {
                if (_descriptors == null) {
                    var descriptors = new Dictionary<ProductInfo.Service, ProcessDescriptor>();

                    var dataSet = new WelleTecServiceData();
                    // The service table comes from the embedded WelleTecProcessInfoXML resource,
                    // read through a typed DataSet.
                    dataSet.ReadXml(new StringReader(Resource.WelleTecProcessInfoXML));
                    
                    foreach(WelleTecServiceData.WelleTecServiceInfoRow row in dataSet.WelleTecServiceInfo.Rows) {
                        var d = new ProcessDescriptor();
                        // Copies the row's columns onto matching ProcessDescriptor members by
                        // reflection.
                        Reflections.FillObjFromRow(d, row, MemberTypes.All);
                        // Each row's Key must equal a ProductInfo.Service name; otherwise
                        // Enum.Parse throws ArgumentException and loading stops. A repeated key
                        // overwrites the earlier row.
                        var svc = (ProductInfo.Service)Enum.Parse(typeof (ProductInfo.Service), row.Key);
                        descriptors[svc] = d;
                    }
                    // Assigned only after every row is parsed, so a failed load leaves the field
                    // null and the next access tries again.
                    _descriptors = descriptors;
                }
                return _descriptors;
            }
        }

        /// <summary>
        /// Creates a ServiceInfo for the given service and instance number.
        /// </summary>
        public ServiceInfo CreateServiceInstance(ProductInfo.Service service, int instance)
        {
            // A service missing from the dictionary throws KeyNotFoundException. The descriptor is
            // adapted for the given instance before the ServiceInfo is built.
            var d = Descriptors[service];
            return new ServiceInfo(ProcessDescriptor.CreateServiceInstance(d, instance), instance, remoteComputer);
        }

        /// <summary>
        /// Creates only instance 0 of each listed service, in the order given; a duplicate service
        /// in the input gives duplicate entries.
        /// </summary>
        public ProcessInfoCollection CreateServiceInstances(IEnumerable<ProductInfo.Service> services)
        {
            var processInfoCollection = new ProcessInfoCollection();
            foreach (var service in services) {
                processInfoCollection.Add(CreateServiceInstance(service, 0));
            }

            return processInfoCollection;
        }

        /// <summary>
        /// Collection of all WelleTec services as a ProcessInfoCollection of ServiceInfo.
        /// </summary>
        public ProcessInfoCollection All
        {
            get { return GetAllServices(); }
        }

        /// <summary>
        /// Gets all services, all instances.
        /// Examines all service descriptors and creates every instance of each.
        /// </summary>
        /// <returns></returns>
        public ProcessInfoCollection GetAllServices()
        {
            var list = new ProcessInfoCollection();
            foreach (var desc in Descriptors.Values) {
                // Null descriptors and those with Service None are skipped, so they produce no
                // entries.
                if (desc == null || desc.Service == ProductInfo.Service.None)
                    continue;

                // One entry per instance number. For example, MaxInstances 3 gives instances 0, 1
                // and 2, and MaxInstances 0 gives none.
                for(var i=0; i<desc.MaxInstances; i++)
                    list.Add(CreateServiceInstance(desc.Service, i));
            }
            return list;
        }

        public ProcessInfoCollection GetAllServiceInstances(ProductInfo.Service service)
        {
            var list = new ProcessInfoCollection();
            // Same expansion as GetAllServices but for a single service. An unknown service throws
            // KeyNotFoundException from the dictionary lookup.
            for (var i = 0; i < Descriptors[service].MaxInstances; i++)
                list.Add(CreateServiceInstance(service, i));
            return list;
        }

        public ProcessInfoCollection GetAllInstalledServices()
        {
            var services = GetAllServices();
            // Starts from every possible instance and removes those not installed on the target
            // computer.
            services.RemoveNonExistantServices();
            return services;
        }

        #region Services

        /// <summary>
        /// Each property returns a new ServiceInfo on every read, so status set on one object is
        /// not shared with the next read.
        /// </summary>
        public ServiceInfo WelleTecWorkServer1 {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 0); }
        }

        public ServiceInfo WelleTecWorkServer2 {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 1); }
        }

        public ServiceInfo WelleTecWorkServer3 {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 2); }
        }

        public ServiceInfo WelleTecWorkServer4 {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 3); }
        }

        public ServiceInfo WelleTecWorkServer5 {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 4); }
        }

        public ServiceInfo WelleTecWorkServer6 {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 5); }
        }

        public ServiceInfo WelleTecWorkServer7 {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 6); }
        }

        public ServiceInfo WelleTecWorkServer8 {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 7); }
        }

        /// <summary>
        /// The suffix is a hex digit mapped to a zero-based instance: suffix 9 is instance 8 and
        /// suffix A is instance 9.
        /// </summary>
        public ServiceInfo WelleTecWorkServer9 {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 8); }
        }

        public ServiceInfo WelleTecWorkServerA {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 9); }
        }

        public ServiceInfo WelleTecWorkServerB {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 10); }
        }

        public ServiceInfo WelleTecWorkServerC {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 11); }
        }

        public ServiceInfo WelleTecWorkServerD {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 12); }
        }

        public ServiceInfo WelleTecWorkServerE {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 13); }
        }

        /// <summary>
        /// Suffix F is instance 14, the highest instance named for this service.
        /// </summary>
        public ServiceInfo WelleTecWorkServerF {
            get { return CreateServiceInstance(ProductInfo.Service.Work, 14); }
        }

        /// <summary>
        /// Gateway instances run from suffix 1 (instance 0) to suffix A (instance 9).
        /// </summary>
        public ServiceInfo WelleTecGateway1 {
            get { return CreateServiceInstance(ProductInfo.Service.Gateway, 0); }
        }

        public ServiceInfo WelleTecGateway2 {
            get { return CreateServiceInstance(ProductInfo.Service.Gateway, 1); }
        }

        public ServiceInfo WelleTecGateway3 {
            get { return CreateServiceInstance(ProductInfo.Service.Gateway, 2); }
        }

        public ServiceInfo WelleTecGateway4 {
            get { return CreateServiceInstance(ProductInfo.Service.Gateway, 3); }
        }

        public ServiceInfo WelleTecGateway5 {
            get { return CreateServiceInstance(ProductInfo.Service.Gateway, 4); }
        }

        public ServiceInfo WelleTecGateway6 {
            get { return CreateServiceInstance(ProductInfo.Service.Gateway, 5); }
        }

        public ServiceInfo WelleTecGateway7 {
            get { return CreateServiceInstance(ProductInfo.Service.Gateway, 6); }
        }

        public ServiceInfo WelleTecGateway8 {
            get { return CreateServiceInstance(ProductInfo.Service.Gateway, 7); }
        }

        public ServiceInfo WelleTecGateway9 {
            get { return CreateServiceInstance(ProductInfo.Service.Gateway, 8); }
        }

        public ServiceInfo WelleTecGatewayA {
            get { return CreateServiceInstance(ProductInfo.Service.Gateway, 9); }
        }

        /// <summary>
        /// The two connector services are separate descriptors, each with a single instance 0.
        /// </summary>
        public ServiceInfo WelleTecExchConn {
            get { return CreateServiceInstance(ProductInfo.Service.ExchangeConnector, 0); }
        }

        public ServiceInfo WelleTecExchConn2007 {
            get { return CreateServiceInstance(ProductInfo.Service.Exchange2007Connector, 0); }
        }

        /// <summary>
        /// Same numbering as the work servers: suffix 1 is instance 0 and suffix F is instance 14.
        /// </summary>
        public ServiceInfo WelleTecSapGateway1 {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 0); }
        }

        public ServiceInfo WelleTecSapGateway2 {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 1); }
        }

        public ServiceInfo WelleTecSapGateway3 {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 2); }
        }

        public ServiceInfo WelleTecSapGateway4 {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 3); }
        }

        public ServiceInfo WelleTecSapGateway5 {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 4); }
        }

        public ServiceInfo WelleTecSapGateway6 {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 5); }
        }

        public ServiceInfo WelleTecSapGateway7 {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 6); }
        }

        public ServiceInfo WelleTecSapGateway8 {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 7); }
        }

        public ServiceInfo WelleTecSapGateway9 {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 8); }
        }

        /// <summary>
        /// Suffix A continues the count at instance 9 after suffix 9 at instance 8.
        /// </summary>
        public ServiceInfo WelleTecSapGatewayA {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 9); }
        }

        public ServiceInfo WelleTecSapGatewayB {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 10); }
        }

        public ServiceInfo WelleTecSapGatewayC {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 11); }
        }

        public ServiceInfo WelleTecSapGatewayD {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 12); }
        }

        public ServiceInfo WelleTecSapGatewayE {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 13); }
        }

        public ServiceInfo WelleTecSapGatewayF {
            get { return CreateServiceInstance(ProductInfo.Service.SAPConnector, 14); }
        }

        /// <summary>
        /// The remaining properties each return instance 0 of a single-instance service.
        /// </summary>
        public ServiceInfo WelleTecEDCManager {
            get { return CreateServiceInstance(ProductInfo.Service.EDCMGR, 0); }
        }

        public ServiceInfo WelleTecServer {
            get { return CreateServiceInstance(ProductInfo.Service.Server, 0); }
        }

        public ServiceInfo WelleTecDocTransport {
            get { return CreateServiceInstance(ProductInfo.Service.DocTransport, 0); }
        }

        public ServiceInfo WelleTecFaxDb {
            get { return CreateServiceInstance(ProductInfo.Service.Database, 0); }
        }

        public ServiceInfo WelleTecETransport {
            get { return CreateServiceInstance(ProductInfo.Service.Mimesend, 0); }
        }

        public ServiceInfo WelleTecPaging {
            get { return CreateServiceInstance(ProductInfo.Service.Paging, 0); }
        }

        public ServiceInfo WelleTecQueueHandler {
            get { return CreateServiceInstance(ProductInfo.Service.Queue, 0); }
        }

        public ServiceInfo WelleTecRPCServer {
            get { return CreateServiceInstance(ProductInfo.Service.RPC, 0); }
        }

        public ServiceInfo WelleTecIntegration {
            get { return CreateServiceInstance(ProductInfo.Service.Production, 0); }
        }

        public ServiceInfo WelleTecAutoReply {
            get { return CreateServiceInstance(ProductInfo.Service.AutoReply, 0); }
        }

        public ServiceInfo WelleTecAlerting {
            get { return CreateServiceInstance(ProductInfo.Service.Alerting, 0); }
        }

        /// <summary>
        /// Instance 0 of the Sync service descriptor.
        /// </summary>
        public ServiceInfo WelleTecSync {
            get { return CreateServiceInstance(ProductInfo.Service.Sync, 0); }
        }

        public ServiceInfo WelleTecCapaSync {
            get { return CreateServiceInstance(ProductInfo.Service.Sync, 0); }
        }

        public ServiceInfo WelleTecConvEngine {
            get { return CreateServiceInstance(ProductInfo.Service.IsoConv, 0); }
        }

        public ServiceInfo WelleTecRemoting {
            get { return CreateServiceInstance(ProductInfo.Service.Remoting, 0); }
        }

        public ServiceInfo WelleTecPPGAdmin {
            get { return CreateServiceInstance(ProductInfo.Service.PPGAdmin, 0); }
        }

        public ServiceInfo WelleTecPPG {
            get { return CreateServiceInstance(ProductInfo.Service.PPG, 0); }
        }

        /// <summary>
        /// Instance 0 of the Archive service.
        /// </summary>
        public ServiceInfo WelleTecArchive {
            get { return CreateServiceInstance(ProductInfo.Service.Archive, 0); }
        }

        /// <summary>
        /// Instance 0 of the BostService descriptor, created like the other services from the same
        /// XML-loaded table.
        /// </summary>
        public ServiceInfo CantataBostonHost {
            get { return CreateServiceInstance(ProductInfo.Service.BostService, 0); }
        }

        #endregion
    }
}
