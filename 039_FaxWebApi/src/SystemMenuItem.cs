/*
 * One menu entry: its name, description, logo with alt text, the Uri it links to, and a TagId.
 */
using System;

namespace Fax.WebApi
{
    public class SystemMenuItem
    {
        public String Name { get; set; }
        public String Description { get; set; }
        public Uri Logo { get; set; }
        public String LogoAlt { get; set; }
        public Uri Link { get; set; }
        public String TagId { get; set; }
    }
}
