/*
 * Describes how a tag is presented: whether it is visible or required, its display name, its
 * preferred control type and its category. The strings start empty and the booleans false.
 */
namespace Fax.WebApi
{
    public class TagDefinition
    {
        public TagDefinition() {
            Name = "";
            DisplayName = "";
            PreferredControlType = "";
            Category = "";
        }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public bool Required { get; set; }
        public string DisplayName { get; set; }
        public string PreferredControlType { get; set; }
        public string Category { get; set; }
    }
}
