namespace WelleTec.Tools.Bump
{
    /// <summary>
    /// Keys for licensed feature values. No member has an explicit number, so each value is its
    /// position in the list: MaximumUsers is 0, MaximumChannels 1, ExpirationDate 2. Inserting,
    /// removing or reordering a member shifts every value after it, which breaks anything that
    /// stores or exchanges these numbers.
    /// </summary>
    public enum LicensedFeaturesProperties
    {
        MaximumUsers,                   // uint const, < 0
        MaximumChannels,                // uint const, < 0

        ExpirationDate,                 // uint const, < 0

        IsSmallBusinessServer,          // bool const
        IsSatelliteServer,              // bool const
        IsEnterpriseServer,             // bool const
        IsBusinessServer,               // bool const
        IsDemo,                         // bool const

        ProductionEnabled,              // bool 
        TeleConnectEnabled,             // bool 
        DocsOnDemandEnabled,            // bool 
        InternetLinkEnabled,            // bool 
        OcrConverterEnabled,            // bool 
        OcrRouterEnabled,               // bool 
        PdfModuleEnabled,               // bool 
        ProductionFilterEnabled,        // bool 
        ProductionNotifyEnabled,        // bool 
        SecureDocsEnabled,              // bool 
        ExchangeGatewayEnabled,         // bool 
        NotesGatewayEnabled,            // bool 
        ProductionLiteEnabled,          // bool 
        ProductionLite2Enabled,         // bool 
        WebClientEnabled,               // bool 
        AlertingEnabled,                // bool 
        EdcEnabled,                     // bool 
        FinancialEnabled,               // bool 
        SapEnabled,                     // bool 
        SnmpAlertingEnabled,            // bool 
        IsIpPlus,
        EncryptionEnabled,              // bool 
        CollectiveEnabled,              // bool 
        DoNotDialEnabled,               // bool 
        SmsEnabled,                     // bool 
        BarcodeEnabled,                 // bool 
        SPDFEnabled,                    // bool 

        // EDC Feature Detail

        EDC_HPMFPDevices,
        EDC_HPOXPDMFPDevices,
        EDC_KMMFPDevices,
        EDC_KMBESTMFPDevices,
        EDC_XeroxMFPDevices,
        EDC_RicohMFPDevices,
        EDC_XeroxEIPMFPDevices,
        EDC_SMTPMFPDevices,
        EDC_XMLMFPDevices,

    }
}
