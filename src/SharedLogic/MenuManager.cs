using System;
using System.Collections.Generic;
using System.Linq;
using Core.Models;

namespace SharedLogic
{
    public static class MenuManager
    {
        /// <summary>
        /// The top menu entries that the profile's role may see, each holding its sub menus; the list
        /// on the server is flat and names each entry's parent.
        /// </summary>
        public static List<Menus> GetMenuItems(UserProfile profile)
        {
            var items = Site.Client<Menus>().GetListItems("Menus")
                .Where(m => string.IsNullOrEmpty(m.Audience) || m.Audience.Split(',').Any(a => string.Equals(a.Trim(), profile?.EmployeeRole, StringComparison.OrdinalIgnoreCase)))
                .ToList();
            foreach (var item in items)
                item.SubMenus = items.Where(m => m.ParentId == item.Id).ToList();
            return items.Where(m => m.ParentId == 0).ToList();
        }

        public static string GetChangePasswordUrl(List<Menus> menus) => Find(menus, "Change Password")?.Url;

        public static string GetHelpUrl(List<Menus> menus) => Find(menus, "Help")?.Url;

        static Menus Find(List<Menus> menus, string title)
            => menus?.FirstOrDefault(m => string.Equals(m.Title, title, StringComparison.OrdinalIgnoreCase))
               ?? menus?.Select(m => Find(m.SubMenus, title)).FirstOrDefault(m => m != null);
    }
}
