/*
 * Defines a menu with a title, a logo and its alt text, and groups of items; Groups starts null.
 */
using System;
using System.Collections.Generic;

namespace Fax.WebApi
{
    public class SystemMenu : Settings
    {
        public String Title { get; set; }
        public Uri Logo { get; set; }
        public String LogoAlt { get; set; }
        public List<SystemMenuGroup> Groups { get; set; }
    }
}
