/*
 * Exposes one week of roster records, two arrow flags and two arrow commands as bindable
 * properties, so a page can bind them while the view's XAML, loaded by InitializeComponent, shows
 * them. Each property is a plain GetValue/SetValue wrapper over its static BindableProperty.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Core.Models;
using Xamarin.Forms;

namespace PrineNo.Areas.Roster
{
    /// <summary>One week's days, with arrows to the weeks before and after.</summary>
    public partial class RosterWeeklyView : ContentView
    {
        /// <summary>
        /// No default value is given, so WeekListItems reads null until something sets or binds it.
        /// </summary>
        public static readonly BindableProperty WeekListItemsProperty = BindableProperty.Create(nameof(WeekListItems), typeof(List<RosterRecord>), typeof(RosterWeeklyView));
        /// <summary>
        /// Both arrow flags start false: no default is passed, and bool is a value type.
        /// </summary>
        public static readonly BindableProperty IsWeekLeftArrowProperty = BindableProperty.Create(nameof(IsWeekLeftArrow), typeof(bool), typeof(RosterWeeklyView));
        public static readonly BindableProperty IsWeekRightArrowProperty = BindableProperty.Create(nameof(IsWeekRightArrow), typeof(bool), typeof(RosterWeeklyView));
        /// <summary>
        /// The arrow commands default to null and are only stored here, so the page supplies what
        /// the arrows run.
        /// </summary>
        public static readonly BindableProperty WeekLeftArrowCommandProperty = BindableProperty.Create(nameof(WeekLeftArrowCommand), typeof(ICommand), typeof(RosterWeeklyView));
        public static readonly BindableProperty WeekRightArrowCommandProperty = BindableProperty.Create(nameof(WeekRightArrowCommand), typeof(ICommand), typeof(RosterWeeklyView));

        public RosterWeeklyView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The list is stored as given and is neither copied nor watched. Changing it in place
        /// raises no property change, and setting the same instance again is skipped, so assign a
        /// new list to refresh the bindings.
        /// </summary>
        public List<RosterRecord> WeekListItems
        {
            get => (List<RosterRecord>)GetValue(WeekListItemsProperty);
            set => SetValue(WeekListItemsProperty, value);
        }

        public bool IsWeekLeftArrow
        {
            get => (bool)GetValue(IsWeekLeftArrowProperty);
            set => SetValue(IsWeekLeftArrowProperty, value);
        }

        public bool IsWeekRightArrow
        {
            get => (bool)GetValue(IsWeekRightArrowProperty);
            set => SetValue(IsWeekRightArrowProperty, value);
        }

        public ICommand WeekLeftArrowCommand
        {
            get => (ICommand)GetValue(WeekLeftArrowCommandProperty);
            set => SetValue(WeekLeftArrowCommandProperty, value);
        }

        public ICommand WeekRightArrowCommand
        {
            get => (ICommand)GetValue(WeekRightArrowCommandProperty);
            set => SetValue(WeekRightArrowCommandProperty, value);
        }
    }
}
