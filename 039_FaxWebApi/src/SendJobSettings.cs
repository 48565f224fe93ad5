/*
 * Holds the options for creating send jobs: coversheet templates and whether one is required, the
 * default coversheet and resolution, the available tags, and attachment limits. The constructor
 * gives the arrays and the dictionary empty values, and MaxAttachmentSize starts at 0.
 */
using System.Collections.Generic;

namespace Fax.WebApi
{
    public class SendJobSettings:Settings
    {
        public SendJobSettings() {
            AvailableCoversheetTemplates = new Template[0];
            AvailableTags = new Dictionary<string, string>();
            AllowedAttachmentExtensions = new string[0];
        }
        public Template[] AvailableCoversheetTemplates { get; set; }
        public bool IsCoversheetRequired { get; set; }
        public string CoversheetTemplateId { get; set; }
        [EnumNameType(typeof(FaxResolution))]
        public string Resolution { get; set; }
        public Dictionary<string, string> AvailableTags { get; set; }
        public string[] AllowedAttachmentExtensions { get; set; }
        public long MaxAttachmentSize { get; set; }
    }
}
