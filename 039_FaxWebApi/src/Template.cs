/*
 * Describes a template, such as a coversheet, with its usage, macro names, permission flags,
 * content type and links. Name, Description and MacroNames start empty, so they are never null on
 * a new instance; Id, Usage, ContentType and Links start null.
 */
using System;

namespace Fax.WebApi
{
    public class Template
    {
        public Template() {
            Name = string.Empty;
            Description = string.Empty;
            MacroNames = new string[0];
        }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        [EnumNameType(typeof(TemplateUsage))]
        public string Usage { get; set; }
        public string[] MacroNames { get; set; }
        public bool CanGetContent { get; set; }
        public bool CanModify { get; set; }
        public bool CanPreview { get; set; }
        public String ContentType { get; set; }
        public Link[] Links { get; set; }
    }
}
