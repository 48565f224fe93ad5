namespace AlraVia.Orca.P2PDelivery.ClientDataAccess.Resources {
    
    /// <summary>
    ///   A strongly-typed resource class for the transmitter's messages (Transmitter_Resource.resx).
    /// </summary>
    public class Transmitter_Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("AlraVia.Orca.P2PDelivery.ClientDataAccess.Resources.Transmitter_Resource", typeof(Transmitter_Resource).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture { get; set; }
        
        public static string InitiateTransmissionErrorPrefix {
            get { return ResourceManager.GetString("InitiateTransmissionErrorPrefix", Culture); }
        }
        
        public static string TransmissionRequestDetailsInsufficient_Error {
            get { return ResourceManager.GetString("TransmissionRequestDetailsInsufficient_Error", Culture); }
        }
        
        public static string TransmissionFailed_HashNotMatching {
            get { return ResourceManager.GetString("TransmissionFailed_HashNotMatching", Culture); }
        }
    }
}
