/*
 * A named group of menu items, linked to a tag by TagId; Items starts null.
 */
using System.Collections.Generic;

namespace Fax.WebApi
{
    public class SystemMenuGroup
    {
        public string Name { get; set; }
        public List<SystemMenuItem> Items { get; set; }  
        public string TagId { get; set; }
    }
}
