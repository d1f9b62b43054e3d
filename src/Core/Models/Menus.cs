using System.Collections.Generic;

namespace Core.Models
{
    public class Menus
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        /// <summary>Comma-separated roles that see the entry; empty for everybody.</summary>
        public string Audience { get; set; }
        public List<Menus> SubMenus { get; set; }
    }
}
