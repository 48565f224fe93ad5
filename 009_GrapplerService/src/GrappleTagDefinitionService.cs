/*
 * Supplies a fixed catalog of twelve tag definitions that describe the billing, coversheet,
 * outbound and inbound fields shown for a document. Get never touches the database and returns the
 * same list every time. Each Name matches a tag name that GrappleTagService builds in
 * GetGrappleSpecificTags, so a name changed in one place has to be changed in the other to keep
 * definitions and values in step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using Grappler;

namespace GrapplerService
{
    public class GrappleTagDefinitionService : IGrappleTagDefinitionService
    {
        /// <summary>
        /// Returns the field's list as an IEnumerable. The definitions are built once per service
        /// instance, when the field initializer runs.
        /// </summary>
        public IEnumerable<GrappleTagDefinition> Get()
        {
            return tagDefs;
        }

        /// <summary>
        /// Every entry is optional and visible. PreferredControlType is TextBox for most entries
        /// and TextBlock for Notes, OutboundDialed and DtmfDigits.
        /// </summary>
        private readonly List<GrappleTagDefinition> tagDefs = new List<GrappleTagDefinition> {
                new GrappleTagDefinition {
                    // Categories group the entries: two Billing codes, Notes alone under
                    // Coversheet, four CoversheetFrom fields, three CoversheetTo fields, and one
                    // entry each for Outbound and Inbound. The Inbound entry's Name, DtmfDigits,
                    // differs from its DisplayName, Routing Digits, and the Name is what tag
                    // values match on.
                    Category = "Billing",
                    DisplayName = "Billing Code 1",
                    Name = "BillingCode1",
                    Required = false,
                    PreferredControlType = "TextBox",
                    Visible = true
                },
                new GrappleTagDefinition {
                    Category = "Billing",
                    DisplayName = "Billing Code 2",
                    Name = "BillingCode2",
                    Required = false,
                    PreferredControlType = "TextBox",
                    Visible = true
                },
                new GrappleTagDefinition {
                    Category = "Coversheet",
                    DisplayName = "Notes",
                    Name = "Notes",
                    Required = false,
                    PreferredControlType = "TextBlock",
                    Visible = true
                },
                new GrappleTagDefinition {
                    Category = "CoversheetFrom",
                    DisplayName = "From Name",
                    Name = "FromName",
                    Required = false,
                    PreferredControlType = "TextBox",
                    Visible = true
                },
                new GrappleTagDefinition {
                    Category = "CoversheetFrom",
                    DisplayName = "From Company",
                    Name = "FromCompany",
                    Required = false,
                    PreferredControlType = "TextBox",
                    Visible = true
                },
                new GrappleTagDefinition {
                    Category = "CoversheetFrom",
                    DisplayName = "From Voice Number",
                    Name = "FromVoiceNumber",
                    Required = false,
                    PreferredControlType = "TextBox",
                    Visible = true
                },
                new GrappleTagDefinition {
                    Category = "CoversheetFrom",
                    DisplayName = "From Fax Number",
                    Name = "FromFaxNumber",
                    Required = false,
                    PreferredControlType = "TextBox",
                    Visible = true
                },
                new GrappleTagDefinition {
                    Category = "CoversheetTo",
                    DisplayName = "To Company",
                    Name = "ToCompany",
                    Required = false,
                    PreferredControlType = "TextBox",
                    Visible = true
                },
                new GrappleTagDefinition {
                    Category = "CoversheetTo",
                    DisplayName = "To Voice Number",
                    Name = "ToVoiceNumber",
                    Required = false,
                    PreferredControlType = "TextBox",
                    Visible = true
                },
                new GrappleTagDefinition {
                    Category = "CoversheetTo",
                    DisplayName = "To Name",
                    Name = "ToName",
                    Required = false,
                    PreferredControlType = "TextBox",
                    Visible = true
                },
                new GrappleTagDefinition {
                    Category = "Outbound",
                    DisplayName = "Outbound Dialed",
                    Name = "OutboundDialed",
                    Required = false,
                    PreferredControlType = "TextBlock",
                    Visible = true
                },
                new GrappleTagDefinition {
                    Category = "Inbound",
                    DisplayName = "Routing Digits",
                    Name = "DtmfDigits",
                    Required = false,
                    PreferredControlType = "TextBlock",
                    Visible = true
                },
            };
    }
}
