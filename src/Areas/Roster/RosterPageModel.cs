using System;
using System.Collections.Generic;
using System.Linq;
using Core.Models;
using Core.Services;
using PrineNo.Areas.WebView;
using PrineNo.Helpers;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace PrineNo.Areas.Roster
{
    /// <summary>
    /// The signed-in user's roster as a month calendar or a week list. The bottom bar's tabs leave the
    /// page as they do from a web view page.
    /// </summary>
    public class RosterPageModel : WebViewPageModel
    {
        readonly IRosterProvider _rosterProvider;
        DateTime _weekStart;
        bool _isCalendarVisible = true;

        public RosterPageModel(IRosterProvider rosterProvider)
        {
            _rosterProvider = rosterProvider;
        }

        public List<RosterRecord> Rosters { get; private set; } = new List<RosterRecord>();

        public List<RosterRecord> WeekListItems { get; private set; }

        public bool IsWeekLeftArrow { get; private set; }

        public bool IsWeekRightArrow { get; private set; }

        public bool IsCalendarVisible
        {
            get => _isCalendarVisible;
            set
            {
                if (_isCalendarVisible == value) return;
                _isCalendarVisible = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsWeekVisible));
                RaisePropertyChanged(nameof(IsMonthlyVisible));
                RaisePropertyChanged(nameof(IsWeeklyVisible));
            }
        }

        public bool IsWeekVisible => !IsCalendarVisible;

        /// <summary>The toggle shows the view that is on screen.</summary>
        public bool IsMonthlyVisible => IsCalendarVisible;

        public bool IsWeeklyVisible => IsWeekVisible;

        public override void Init(object initData)
        {
            base.Init(initData);
            var profile = Utils.GetCurrentUserProfile();
            if (_rosterProvider.HasRoster(profile))
                Rosters = _rosterProvider.Load(profile, false);
            // Weeks start on Monday.
            _weekStart = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
            ShowWeek();
        }

        public Command ToggleButton => new Command(() => IsCalendarVisible = !IsCalendarVisible);

        public Command WeekLeftArrow => new Command(() => MoveWeek(-7));

        public Command WeekRightArrow => new Command(() => MoveWeek(7));

        /// <summary>A day with a duty opens its details; any other day a popup that says why there are none.</summary>
        public Command DateClicked => new Command<DateTime>(async date =>
        {
            try
            {
                var record = Rosters.FirstOrDefault(r => r.Date.Date == date.Date);
                if (record != null && !string.IsNullOrEmpty(record.DutyID))
                    await PopupNavigation.Instance.PushAsync(new RosterDetailsPopup(record, date));
                else
                    await PopupNavigation.Instance.PushAsync(new SimplePopup(record == null ? "No duty is rostered for this day." : $"{record.DutyType}: rostered day off.", date));
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
        });

        void MoveWeek(int days)
        {
            _weekStart = _weekStart.AddDays(days);
            ShowWeek();
        }

        /// <summary>The seven days of the week on show, and an arrow to each side that has duties.</summary>
        void ShowWeek()
        {
            WeekListItems = Enumerable.Range(0, 7).Select(i => _weekStart.AddDays(i))
                .Select(day => Rosters.FirstOrDefault(r => r.Date.Date == day) ?? new RosterRecord { Date = day })
                .ToList();
            IsWeekLeftArrow = HasDuties(_weekStart.AddDays(-7));
            IsWeekRightArrow = HasDuties(_weekStart.AddDays(7));
            RaisePropertyChanged(nameof(WeekListItems));
            RaisePropertyChanged(nameof(IsWeekLeftArrow));
            RaisePropertyChanged(nameof(IsWeekRightArrow));
        }

        bool HasDuties(DateTime weekStart) => Rosters.Any(r => r.Date >= weekStart && r.Date < weekStart.AddDays(7));
    }
}
