/*
 * Declares the WCF contract for contacts: a paged, ordered and text-searched list per owner with
 * optional shared and group filters, a single lookup, create, save, delete, and changes to group
 * membership.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Grappler
{
    [ServiceContract]
    public interface IGrappleContactService
    {
        [OperationContract]
        GrappleResultSet<GrappleContact> Get(string forOwnerId, Boolean? isShared, Boolean? isGroup, int? skip, int? take,
                                             GrappleContactOrder toGrapplerOrderBy, string find);

        /// <summary>
        /// Declares ItemNotFoundFault, so a missing contact can reach the client as
        /// FaultException&lt;ItemNotFoundFault&gt;.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(GrapplerFaults.ItemNotFoundFault), Name = "ItemNotFoundFault")]
        GrappleContact GetSingle(int id, string forUserId);

        [OperationContract]
        IEnumerable<string> GetGroupMembers(string groupId);

        /// <summary>
        /// Create and Save declare the same three faults; a duplicate arrives as UniqueRuleFault,
        /// whose UniqueValueName carries the name the service gave.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(GrapplerFaults.UniqueRuleFault), Name = "UniqueRuleFault")]
        [FaultContract(typeof(GrapplerFaults.GeneralFault), Name = "GeneralFault")]
        [FaultContract(typeof(GrapplerFaults.DataTimeoutFault),Name="DataTimeoutFault")]
        string Create(GrappleContact contact, string userId);

        [OperationContract]
        [FaultContract(typeof(GrapplerFaults.UniqueRuleFault), Name = "UniqueRuleFault")]
        [FaultContract(typeof(GrapplerFaults.GeneralFault), Name = "GeneralFault")]
        [FaultContract(typeof(GrapplerFaults.DataTimeoutFault),Name="DataTimeoutFault")]
        void Save(GrappleContact contact, string userId);

        [OperationContract]
        bool Delete(string id, string userId);

        /// <summary>
        /// Takes a sequence of contact ids, so several contacts are added or removed in one call.
        /// </summary>
        [OperationContract]
        void AddToGroup(string groupId, IEnumerable<string> contactId);

        [OperationContract]
        void RemoveFromGroup(string groupId, IEnumerable<string> contactId);
    }
}
