/*
 * Builds ServiceInfo objects that describe the product's services and their numbered instances,
 * either for no named computer or for one given remote computer. A static table maps each
 * ProductInfo.Service to a ProcessDescriptor. It is read once from an XML resource, and every
 * lookup goes through it. CreateServiceInstance is the single point that turns a descriptor and an
 * instance number into a ServiceInfo carrying this object's computer name. The collection methods
 * loop over the table, covering every service, one service's instances, or the result filtered by
 * RemoveNonExistantServices, while each named property fixes one service and a 0-based instance.
 * WelleTecProcessInfos.All joins every service instance with WelleTecAppInfos.All in one
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;

using WelleTec.Tools.Configuration;
using WelleTec.Tools.Properties;
using WelleTec.Tools.Types;

namespace WelleTec.Tools.Configuration
{
    /// <summary>
    /// Holds only the target computer name; every other member reads the shared static descriptor
    /// table, so two instances differ only in the computer their ServiceInfo objects point at.
    /// </summary>
    public class WelleTecServiceInfos
    {
        /// <summary>
        /// Handed unchanged to every ServiceInfo this object creates, and never changed after
        /// construction.
        /// </summary>
        protected string remoteComputer;

        public WelleTecServiceInfos()
        {
            // Uses an empty string rather than null when no computer is given.
            remoteComputer = string.Empty;
        }

        public WelleTecServiceInfos(string computer)
        {
            // Stored as given; null or an empty name is not checked here.
            remoteComputer = computer;
        }

        /// <summary>
        /// Filled once per process on first access and then shared by every WelleTecServiceInfos,
        /// whatever its remote computer.
        /// </summary>
        static Dictionary<ProductInfo.Service, ProcessDescriptor> _descriptors;
        /// <summary>
        /// Members reach the table through this property and never through the field, so it is
        /// built on first use. If reading or parsing throws, the field stays null and the next
        /// access tries again from the start.
        /// </summary>
        internal static Dictionary<ProductInfo.Service, ProcessDescriptor> Descriptors
        {
            get
            {
                // The check and fill are not locked, so two threads arriving first could both
                // build the table; the one assigned last wins. The table is published only once
                // filled.
                if (_descriptors == null)
                {
                    // Rows are collected in a local dictionary first, so the shared field never
                    // holds a partly filled table.
                    Dictionary<ProductInfo.Service, ProcessDescriptor> descriptors = new Dictionary<ProductInfo.Service, ProcessDescriptor>();
                    WelleTecServiceData d = new WelleTecServiceData();
                    // The service list and each service's limits come from the embedded resource
                    // string parsed into the typed data set, so they are fixed for the life of the
                    // process.
                    d.ReadXml(new System.IO.StringReader(Resource.WelleTecProcessInfoXML));

                    foreach (WelleTecServiceData.WelleTecServiceInfoRow row in d.WelleTecServiceInfo.Rows)
                    {
                        ProcessDescriptor desc = new ProcessDescriptor();
                        // Copies the row's values onto the new descriptor by reflection, covering
                        // all member kinds.
                        Reflections.FillObjFromRow(desc, row, MemberTypes.All);
                        // Each row Key must be an exact name of ProductInfo.Service, or Enum.Parse
                        // throws and no table is kept.
                        ProductInfo.Service s = (ProductInfo.Service)Enum.Parse(typeof(ProductInfo.Service), row.Key);
                        // Uses the indexer, not Add, so a later row with the same Key replaces an
                        // earlier one instead of throwing.
                        descriptors[s] = desc;
                    }
                    _descriptors = descriptors;
                }
                return _descriptors;
            }
        }

        /// <summary>
        /// Builds a new collection on every read; only the descriptor table is kept between calls.
        /// </summary>
        public ProcessInfoCollection All
        {
            get { return GetAllServices(); }
        }

        /// <summary>
        /// Throws KeyNotFoundException when the service has no row in the resource. This method
        /// does not compare the instance number with MaxInstances: a request for instance 20 is
        /// passed on even where MaxInstances is 15.
        /// </summary>
        public ServiceInfo CreateServiceInstance(ProductInfo.Service service, int instance)
        {
            // The shared descriptor is first turned into an instance-specific descriptor by
            // ProcessDescriptor.CreateServiceInstance, then wrapped together with the instance
            // number and the computer name.
            return new ServiceInfo(ProcessDescriptor.CreateServiceInstance(Descriptors[service], instance), instance, remoteComputer);
        }

        /// <summary>
        /// Yields only instance 0 of each listed service. A service listed twice gives two entries,
        /// and an empty sequence gives an empty collection.
        /// </summary>
        public ProcessInfoCollection CreateServiceInstances(IEnumerable<ProductInfo.Service> services)
        {
            ProcessInfoCollection instances = new ProcessInfoCollection();

            foreach (ProductInfo.Service service in services)
            {
                instances.Add(CreateServiceInstance(service, 0));
            }

            return instances;
        }

        /// <summary>
        /// Emits instances 0 through MaxInstances-1 for each descriptor. For example, MaxInstances
        /// 3 adds instances 0, 1 and 2, and 0 or less adds none. The order follows the dictionary's
        /// enumeration of its values.
        /// </summary>
        public ProcessInfoCollection GetAllServices()
        {
            ProcessInfoCollection instances = new ProcessInfoCollection();

            foreach (ProcessDescriptor descriptor in Descriptors.Values)
            {
                // A null descriptor or one whose Service is None contributes nothing.
                if (descriptor == null || descriptor.Service == ProductInfo.Service.None) continue;

                for (int i = 0; i < descriptor.MaxInstances; i++)
                {
                    instances.Add(CreateServiceInstance(descriptor.Service, i));
                }
            }

            return instances;
        }

        /// <summary>
        /// Counts instances the same way as GetAllServices, but for one service and without the
        /// None check; a service missing from the table throws KeyNotFoundException.
        /// </summary>
        public ProcessInfoCollection GetAllServiceInstances(ProductInfo.Service service)
        {
            ProcessInfoCollection instances = new ProcessInfoCollection();

            // MaxInstances is read from the same descriptor on every pass of the loop.
            for (int i = 0; i < Descriptors[service].MaxInstances; i++)
            {
                instances.Add(CreateServiceInstance(service, i));
            }

            return instances;
        }

        /// <summary>
        /// Builds every possible instance first, then lets the collection drop the ones
        /// RemoveNonExistantServices rejects, so the cost is GetAllServices plus that filter.
        /// </summary>
        public ProcessInfoCollection GetAllInstalledServices()
        {
            // Works on the fresh collection GetAllServices returns, so the filtering changes
            // nothing shared.
            ProcessInfoCollection installedServices = GetAllServices();
            installedServices.RemoveNonExistantServices();
            return installedServices;
        }

        /// <summary>
        /// The WorkServer properties map suffixes 1 to 9 and A to F onto instances 0 to 14:
        /// WelleTecWorkServer1 is instance 0, WelleTecWorkServerA is instance 9 and
        /// WelleTecWorkServerF is instance 14. Each read builds a new ServiceInfo.
        /// </summary>
        public ServiceInfo WelleTecWorkServer1
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 0);
            }
        }

        public ServiceInfo WelleTecWorkServer2
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 1);
            }
        }

        public ServiceInfo WelleTecWorkServer3
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 2);
            }
        }

        public ServiceInfo WelleTecWorkServer4
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 3);
            }
        }

        public ServiceInfo WelleTecWorkServer5
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 4);
            }
        }

        public ServiceInfo WelleTecWorkServer6
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 5);
            }
        }

        public ServiceInfo WelleTecWorkServer7
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 6);
            }
        }

        public ServiceInfo WelleTecWorkServer8
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 7);
            }
        }

        public ServiceInfo WelleTecWorkServer9
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 8);
            }
        }

        public ServiceInfo WelleTecWorkServerA
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 9);
            }
        }

        public ServiceInfo WelleTecWorkServerB
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 10);
            }
        }

        public ServiceInfo WelleTecWorkServerC
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 11);
            }
        }

        public ServiceInfo WelleTecWorkServerD
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 12);
            }
        }

        public ServiceInfo WelleTecWorkServerE
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 13);
            }
        }

        public ServiceInfo WelleTecWorkServerF
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Work, 14);
            }
        }


        ///////// Gateways
        #region Gateway Services
        
        public ServiceInfo WelleTecGateway1
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Gateway, 0);
            }
        }

        /// <summary>
        /// Named 1-based, created 0-based: WelleTecGateway2 is instance 1.
        /// </summary>
        public ServiceInfo WelleTecGateway2
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Gateway, 1);
            }
        }

        public ServiceInfo WelleTecGateway3
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Gateway, 2);
            }
        }

        public ServiceInfo WelleTecGateway4
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Gateway, 3);
            }
        }

        public ServiceInfo WelleTecGateway5
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Gateway, 4);
            }
        }

        public ServiceInfo WelleTecGateway6
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Gateway, 5);
            }
        }

        public ServiceInfo WelleTecGateway7
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Gateway, 6);
            }
        }

        public ServiceInfo WelleTecGateway8
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Gateway, 7);
            }
        }

        public ServiceInfo WelleTecGateway9
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Gateway, 8);
            }
        }

        public ServiceInfo WelleTecGatewayA
        {
            get
            {
                // The gateway properties stop at A, which is instance 9; any higher gateway
                // instance is reached only through GetAllServiceInstances or
                // CreateServiceInstance.
                return CreateServiceInstance(ProductInfo.Service.Gateway, 9);
            }
        }
        #endregion

        ///////// Exchange Connectors
        #region Exchange Connectors

        // Exchange 2003/2000 connector
        public ServiceInfo WelleTecExchConn
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.ExchangeConnector, 0);
            }
        }

        /// <summary>
        /// Exchange2007Connector is a separate service value from ExchangeConnector, so it has its
        /// own descriptor and its own table row.
        /// </summary>
        public ServiceInfo WelleTecExchConn2007
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Exchange2007Connector, 0);
            }
        }
        #endregion

        ///////// SAP Connector
        #region SAP Connector

        public ServiceInfo WelleTecSapGateway1
        {
            get
            {
                // SAP connector properties follow the work-server scheme: suffixes 1 to 9 and A to
                // F map to instances 0 to 14.
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 0);
            }
        }

        public ServiceInfo WelleTecSapGateway2
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 1);
            }
        }

        public ServiceInfo WelleTecSapGateway3
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 2);
            }
        }

        public ServiceInfo WelleTecSapGateway4
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 3);
            }
        }

        public ServiceInfo WelleTecSapGateway5
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 4);
            }
        }

        public ServiceInfo WelleTecSapGateway6
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 5);
            }
        }

        public ServiceInfo WelleTecSapGateway7
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 6);
            }
        }

        public ServiceInfo WelleTecSapGateway8
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 7);
            }
        }

        public ServiceInfo WelleTecSapGateway9
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 8);
            }
        }

        public ServiceInfo WelleTecSapGatewayA
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 9);
            }
        }

        public ServiceInfo WelleTecSapGatewayB
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 10);
            }
        }

        public ServiceInfo WelleTecSapGatewayC
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 11);
            }
        }

        public ServiceInfo WelleTecSapGatewayD
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 12);
            }
        }

        public ServiceInfo WelleTecSapGatewayE
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 13);
            }
        }

        public ServiceInfo WelleTecSapGatewayF
        {
            get
            {
                // WelleTecSapGatewayF is instance 14, the last one given a property.
                return CreateServiceInstance(ProductInfo.Service.SAPConnector, 14);
            }
        }

        #endregion


        ///////// Single instance services
        #region Single Instance Services

        public ServiceInfo WelleTecEDCManager
        {
            get
            {
                // Each property in this region asks only for instance 0 of its service, even if
                // the descriptor allows more.
                return CreateServiceInstance(ProductInfo.Service.EDCMGR, 0);
            }
        }
        
        public ServiceInfo WelleTecServer
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Server, 0);
            }
        }

        public ServiceInfo WelleTecDocTransport
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.DocTransport, 0);
            }
        }

        public ServiceInfo WelleTecDocTransportOem
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.DocTransportOem, 0);
            }
        }

        public ServiceInfo WelleTecFaxDb
        {
            get
            {
                // Several property names here differ from the service they return: WelleTecFaxDb
                // gives Service.Database, WelleTecETransport gives Service.Mimesend and
                // WelleTecIntegration gives Service.Production. Go by the enum value.
                return CreateServiceInstance(ProductInfo.Service.Database, 0);
            }
        }

        public ServiceInfo WelleTecETransport
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Mimesend, 0);
            }
        }

        public ServiceInfo WelleTecPaging
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Paging, 0);
            }
        }

        public ServiceInfo WelleTecQueueHandler
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Queue, 0);
            }
        }

        public ServiceInfo WelleTecRPCServer
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.RPC, 0);
            }
        }

        public ServiceInfo WelleTecIntegration
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Production, 0);
            }
        }

        public ServiceInfo WelleTecAutoReply
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.AutoReply, 0);
            }
        }

        public ServiceInfo WelleTecAlerting
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Alerting, 0);
            }
        }

        public ServiceInfo WelleTecSync
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Sync, 0);
            }
        }


        #endregion


                ///////// Non-null instance services
        #region Non-Null Instance Services

        public ServiceInfo WelleTecCapaSync
        {
            // Returns the same service and instance as WelleTecSync.
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Sync, 0);
            }
        }        

 
        public ServiceInfo WelleTecConvEngine
        {
            get
            {
                // Like the rest of this region, this returns instance 0. A service with no row in
                // the resource throws KeyNotFoundException on read.
                return CreateServiceInstance(ProductInfo.Service.IsoConv, 0);
            }
        }
        
        
        public ServiceInfo WelleTecRemoting
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Remoting, 0);
            }
        }

        public ServiceInfo WelleTecPPGAdmin
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.PPGAdmin, 0);
            }
        }

        public ServiceInfo WelleTecPPG
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.PPG, 0);
            }
        }

        public ServiceInfo WelleTecArchive
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Archive, 0);
            }
        }


        public ServiceInfo CantataBostonHost
        {
            get
            {
                // The property name and the enum value differ here too; the result is instance 0
                // of Service.BostService.
                return CreateServiceInstance(ProductInfo.Service.BostService, 0);
            }
        }

        public ServiceInfo WelleTecLicensingService
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.Licensing, 0);
            }
        }

        public ServiceInfo WelleTecEWSService
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.EWSService, 0);
            }
        }

        public ServiceInfo WelleTecSharepointAppConnector
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.SharepointApp, 0);
            }
        }

        public ServiceInfo WelleTecWorkerHost
        {
            get
            {
                return CreateServiceInstance(ProductInfo.Service.WorkerHost, 0);
            }
        }

        #endregion
    }
    
    /// <summary>
    /// Gives static access to one combined list of service instances and application entries.
    /// </summary>
    public class WelleTecProcessInfos
    {
        public WelleTecProcessInfos()
        {
            
        }

        /// <summary>
        /// Creates a WelleTecServiceInfos with the parameterless constructor, so the service
        /// instances carry an empty computer name. Each read builds a new collection.
        /// </summary>
        public static ProcessInfoCollection All
        {
            get
            {
                WelleTecServiceInfos services = new WelleTecServiceInfos();
                // Goes through GetAllServices, so None and null descriptors are already left out
                // before the application entries are added.
                ProcessInfoCollection infos = services.All;

                // The application entries are added to the same collection object that
                // GetAllServices just built.
                infos.Add( WelleTecAppInfos.All );
                
                return infos;
            }
        }
    }

}
