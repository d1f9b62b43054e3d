/*
 * Drives a drill-down menu on a Xamarin.Forms page that is its own binding context. Construction
 * loads the current user profile and its menu tree into listMenu. Tapping an entry with submenus
 * swaps the list's ItemsSource to its children and saves the list and title being left. Tapping a
 * leaf either sends its URL in a page-navigation message or opens it in another app. The left
 * arrow undoes one level by reading those saved lists back, so Level, the saved lists, the title
 * fields and the deeperMenus stack must change together in both handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using FreshMvvm;

using Xamarin.Essentials;
using Xamarin.Forms;

using PrineNo.Areas.Authentication;
using PrineNo.Helpers;

using SharedLogic;

using Core.Models;
using Core.Helpers;

using PrineNo.Areas.WebView;
using Newtonsoft.Json.Linq;

namespace PrineNo.Areas.Main
{
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Top-level menu tree for the current user, loaded in SetControls and shown again on
        /// returning to Level 0.
        /// </summary>
        List<Menus> menuItems;
        /// <summary>
        /// Set to the list being left each time a tap opens Level 1 or 2; the back step to Level 1
        /// shows it, so while Level is 2 it holds the level-1 list.
        /// </summary>
        List<Menus> subMenuItems;
        /// <summary>
        /// Set to the list being left when a tap opens Level 3 or deeper; a back step to Level 2 or
        /// deeper shows it, and above Level 2 it is then refilled from deeperMenus.
        /// </summary>
        List<Menus> subSubMenuItems;
        // The lists and titles left at Level 4 and deeper, each pushed when the next level opens.
        readonly Stack<(List<Menus> Items, string Title)> deeperMenus = new Stack<(List<Menus> Items, string Title)>();
        bool isSubmenu;
        /// <summary>
        /// Title of the entry whose submenus are listed; OldParentMenu and OldOldParentMenu keep
        /// the titles to put back on a back step.
        /// </summary>
        string parentMenu;
        string oldParentMenu;
        string oldOldParentMenu;
        /// <summary>
        /// Depth of the list shown: 0 is the top level, each submenu tap adds one and each
        /// left-arrow tap takes one away.
        /// </summary>
        int level;
        string versionText;
        /// <summary>
        /// Kept as text: "0" at the top level and "Auto" once a submenu opens.
        /// </summary>
        string parentMenuHeight = "0";
        UserProfile userProfile;

        public List<Menus> MenuItems
        {
            get => menuItems;
            set
            {
                // Object.Equals compares these lists by reference, so only assigning the same
                // instance is skipped; a new list with equal items still raises notices.
                if (Equals(MenuItems, value))
                {
                    return;
                }

                menuItems = value;
                // ChangePassword and Help read MenuItems when run and hand out a new Command on
                // each get, so their notices are raised along with the list's own.
                OnPropertyChanged(nameof(ChangePassword));

                OnPropertyChanged(nameof(Help));

                OnPropertyChanged(nameof(MenuItems));
            }
        }


        public List<Menus> SubMenuItems
        {
            get => subMenuItems;
            set
            {
                if (Equals(SubMenuItems, value))
                {
                    return;
                }

                subMenuItems = value;
                OnPropertyChanged(nameof(SubMenuItems));
            }
        }

        public List<Menus> SubSubMenuItems
        {
            get => subSubMenuItems;
            set
            {
                if (Equals(SubSubMenuItems, value))
                {
                    return;
                }

                subSubMenuItems = value;
                OnPropertyChanged(nameof(SubSubMenuItems));
            }
        }


        public bool IsSubmenu
        {
            get => isSubmenu;
            set
            {
                if (isSubmenu == value)
                {
                    return;
                }

                isSubmenu = value;
                OnPropertyChanged(nameof(IsSubmenu));
            }
        }

        public string ParentMenu
        {
            get => parentMenu;
            set
            {
                if (string.Equals(parentMenu, value, StringComparison.Ordinal))
                {
                    return;
                }

                parentMenu = value;
                OnPropertyChanged(nameof(ParentMenu));
            }
        }

        string OldParentMenu
        {
            get => oldParentMenu;
            set
            {
                if (string.Equals(oldParentMenu, value, StringComparison.Ordinal))
                {
                    return;
                }

                oldParentMenu = value;
                OnPropertyChanged(nameof(OldParentMenu));
            }
        }

        string OldOldParentMenu
        {
            get => oldOldParentMenu;
            set
            {
                if (string.Equals(oldOldParentMenu, value, StringComparison.Ordinal))
                {
                    return;
                }

                oldOldParentMenu = value;
                OnPropertyChanged(nameof(OldOldParentMenu));
            }
        }


        int Level
        {
            get => level;
            set
            {
                if (level == value)
                {
                    return;
                }

                level = value;
                OnPropertyChanged(nameof(Level));
            }
        }


        public string VersionText
        {
            get => versionText;
            set
            {
                if (string.Equals(versionText, value, StringComparison.Ordinal))
                {
                    return;
                }

                versionText = value;
                OnPropertyChanged(nameof(VersionText));
            }
        }

        public string ParentMenuHeight
        {
            get => parentMenuHeight;
            set
            {
                if (string.Equals(parentMenuHeight, value, StringComparison.Ordinal))
                {
                    return;
                }

                parentMenuHeight = value;
                OnPropertyChanged(nameof(ParentMenuHeight));
            }
        }

        
        protected UserProfile UserProfile
        {
            get => userProfile; set
            {
                if (Equals(userProfile, value))
                {
                    return;
                }

                userProfile = value;
                OnPropertyChanged(nameof(UserProfile));
            }
        }
       
        public MenuPage()
        {
            InitializeComponent();

            // The page binds to its own properties and commands rather than to a separate page
            // model.
            BindingContext = this;

            Level = 0;

            SetControls();
        }

        void SetControls()
        {

            // Pages pushed from here show a back button with no title, and this page shows no
            // navigation bar.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, false);

            // The profile is read first because the menu lookup takes it as its argument.
            UserProfile = Utils.GetCurrentUserProfile();
            MenuItems = MenuManager.GetMenuItems(UserProfile);
            // ItemsSource is set directly, and every later level change swaps it the same way.
            listMenu.ItemsSource = MenuItems;
            VersionText = "Ding! Version " + Utils.GetCurrentVersion();
            ParentMenuHeight = "0";

            // The name labels are filled only when DisplayName has text; otherwise both labels are
            // left untouched.
            if (UserProfile != null && !string.IsNullOrEmpty(UserProfile.DisplayName))
            {
                lblFirstName.Text = UserProfile.FirstName;
                lblLastName.Text = UserProfile.LastName;
            }
        }


        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var senderMenu = (ListView)sender;
                // The selected item is read, not e.Item; if it is not a Menus, the null reference
                // throws and the catch below passes it to Utils.HandleError.
                var subMenus = (senderMenu.SelectedItem as Menus).SubMenus;

                if (subMenus != null && subMenus.Count > 0)
                {
                    IsSubmenu = true;
                    ParentMenuHeight = "Auto";
                   
                    // Example: from the top level, one tap makes Level 1 and saves MenuItems in
                    // SubMenuItems. A second tap makes Level 2, saving the level-1 list there and
                    // the first title in OldParentMenu. A third tap makes Level 3 and takes the
                    // branch below, saving the level-2 list in SubSubMenuItems.
                    Level++;

                    if (Level <= 2)
                    {

                        // The previous title is kept before ParentMenu is overwritten, so the back
                        // step to Level 1 can restore it.
                        OldParentMenu = ParentMenu;
                        ParentMenu = (senderMenu.SelectedItem as Menus).Title;

                        SubMenuItems = (List<Menus>)listMenu.ItemsSource;
                        listMenu.ItemsSource = (senderMenu.SelectedItem as Menus).SubMenus;
                    }

                    // From Level 3 on, the list being left is stored in SubSubMenuItems instead,
                    // so going back to Level 2 restores the level-2 list. From Level 4 on, the
                    // list and title held there are first pushed, so each back step finds its own.
                    if (Level > 2)
                    {
                        if (Level > 3)
                            deeperMenus.Push((SubSubMenuItems, OldOldParentMenu));

                        // Example at Level 4: the level-2 list and its title are pushed first.
                        // OldOldParentMenu then takes the level-3 title and SubSubMenuItems the
                        // level-3 list, which the back step to Level 3 shows before popping.
                        OldOldParentMenu = ParentMenu;
                        ParentMenu = (senderMenu.SelectedItem as Menus).Title;

                        SubSubMenuItems = (List<Menus>)listMenu.ItemsSource;
                        listMenu.ItemsSource = (senderMenu.SelectedItem as Menus).SubMenus;
                    }

                }
                else
                {
                    // A leaf entry changes neither Level nor the lists, and a null or empty Url
                    // makes the tap do nothing.
                    var url = (senderMenu.SelectedItem as Menus).Url;

                    if (!string.IsNullOrEmpty(url))
                    {
                        // Any URL containing this text is replaced by a fixed portal address and
                        // goes through the in-app navigation message, skipping the default-app
                        // check.
                        if(url.Contains("staff-benefits"))
                        {
                            url = "https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/my-tools/page-next/staff-benefits";
                        }
                        else if (Utils.ShouldOpenInDefaultApp(url))
                        {
                            Utils.OpenDefaultAppAsync(url);
                            // Returning here skips both the navigation message and the roster
                            // tracking for URLs opened in another app.
                            return;
                        }

                        // The URL is sent with this page as sender; whatever subscribes to
                        // PageNavigationMessage decides how it opens.
                        MessagingCenter.Send(this as object, App.Messages.PageNavigationMessage, url);

                        // The match ignores case, so any URL with roster in it is tracked, after
                        // its message has been sent.
                        if (url.Contains("roster", StringComparison.OrdinalIgnoreCase))
                        {
                            Utils.TrackUserAction("Roster");
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
        }


        void Handle_Left_Arrow_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Level is lowered before the switch, so the case names the level being returned
                // to; a value below 0 changes only Level and leaves the list as it is.
                Level--;

                switch (Level)
                {
                    case 0:
                        // Back at the top, the submenu flag and height are reset; SubMenuItems
                        // keeps its old list until the next tap overwrites it.
                        IsSubmenu = false;
                        ParentMenuHeight = "0";
                        listMenu.ItemsSource = MenuItems;
                        break;
                    case 1:
                        // SubMenuItems holds the level-1 list that was saved when Level 2 was
                        // opened.
                        ParentMenu = OldParentMenu;
                        listMenu.ItemsSource = SubMenuItems;
                        break;
                    case 2:
                        ParentMenu = OldOldParentMenu;
                        listMenu.ItemsSource = SubSubMenuItems;
                        break;
                    // Example from Level 4: the tap gives Level 3 and shows the level-3 list held
                    // in SubSubMenuItems under its title. The pop then puts the level-2 list and
                    // title back, ready for the step to Level 2.
                    case int deeper when deeper > 2:
                        ParentMenu = OldOldParentMenu;
                        listMenu.ItemsSource = SubSubMenuItems;
                        (SubSubMenuItems, OldOldParentMenu) = deeperMenus.Pop();
                        break;
                }

            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
        }

        void Handle_Cancel_Tapped(object sender, EventArgs e)
        {
            // Closing is only signalled, with no arguments; the page itself is not removed here.
            MessagingCenter.Send((object)this, App.Messages.MenuCloseMessage);
        }


        public Command LogOut
        {
            get
            {
                // Running the command swaps the whole app root for a PIN page, so the menu and
                // everything on the current navigation stack are dropped.
                return new Command(() => {

                    try
                    {
                        // The PIN page model is resolved through FreshMvvm with the PinAuth view
                        // state and wrapped in a new navigation container.
                        var navContainer = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<PinPageModel>(AuthenticateViewState.PinAuth));
                        Xamarin.Forms.Application.Current.MainPage = navContainer;

                    }
                    catch (Exception ex)
                    {
                        Utils.HandleError(ex);
                    }

                });
            }
        }


        public Command ChangePassword
        {
            get
            {
                return new Command(() => {

                    try
                    {
                        // The URL is looked up from the current top-level list when the command
                        // runs, so it follows any later change to MenuItems.
                        var url = MenuManager.GetChangePasswordUrl(MenuItems);
                        MessagingCenter.Send((object)this, App.Messages.PageNavigationMessage, url);
                    }
                    catch (Exception ex)
                    {
                        Utils.HandleError(ex);
                    }
                });
            }
        }


        public Command Help
        {
            get
            {
                return new Command(() => {
                    try
                    {
                        // Follows the same path as ChangePassword, differing only in the URL
                        // lookup; any failure goes to Utils.HandleError instead of leaving the
                        // command.
                        var url = MenuManager.GetHelpUrl(MenuItems);
                        MessagingCenter.Send((object)this, App.Messages.PageNavigationMessage, url);
                    }
                    catch (Exception ex)
                    {
                        Utils.HandleError(ex);
                    }
                });
            }
        }
    }
}
