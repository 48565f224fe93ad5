namespace AlraVia.Orca.P2PDelivery.ClientDataAccess
{
    /// <summary>
    /// Entity of the P2P_Receivers set (fax numbers this fax system receives for, synchronised by SyncReceivers).
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="OrcaModel", Name="P2P_Receivers")]
    public partial class P2P_Receivers : global::System.Data.Objects.DataClasses.EntityObject
    {
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String FaxNumber { get; set; }
    }
}
