/*
 * Draws the current month as a Monday-first grid of day labels, each showing the day number and,
 * when a roster record falls on that date, its duty ID or else its duty type. The grid is rebuilt
 * whenever Rosters is set; a tap on a day passes that date to whatever DateClicked holds at the
 * time of the tap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Core.Models;
using Xamarin.Forms;

namespace PrineNo.Areas.Roster
{
    /// <summary>This month's days in a week-by-week grid; a tap on a day runs DateClicked with its date.</summary>
    public class RosterMonthlyView : ContentView
    {
        /// <summary>
        /// Setting Rosters is what builds the grid; until then the view is empty, and replacing
        /// DateClicked needs no rebuild.
        /// </summary>
        public static readonly BindableProperty RostersProperty = BindableProperty.Create(nameof(Rosters), typeof(List<RosterRecord>), typeof(RosterMonthlyView), null, propertyChanged: (view, o, n) => ((RosterMonthlyView)view).Build());

        public static readonly BindableProperty DateClickedProperty = BindableProperty.Create(nameof(DateClicked), typeof(ICommand), typeof(RosterMonthlyView));

        public List<RosterRecord> Rosters
        {
            get => (List<RosterRecord>)GetValue(RostersProperty);
            set => SetValue(RostersProperty, value);
        }

        public ICommand DateClicked
        {
            get => (ICommand)GetValue(DateClickedProperty);
            set => SetValue(DateClickedProperty, value);
        }

        void Build()
        {
            var first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            var grid = new Grid { ColumnSpacing = 2, RowSpacing = 2 };
            grid.Children.Add(new Label { Text = first.ToString("MMMM yyyy"), HorizontalTextAlignment = TextAlignment.Center }, 0, 7, 0, 1);
            // Shifts DayOfWeek so Monday is column 0 and Sunday column 6; a month starting on
            // Wednesday gets offset 2, so day 1 sits in column 2 of row 1 and day 6 wraps to
            // column 0 of row 2.
            var offset = ((int)first.DayOfWeek + 6) % 7;
            for (var day = first; day.Month == first.Month; day = day.AddDays(1))
            {
                // A per-day copy, so each tap command keeps its own date and not the loop's last
                // value.
                var date = day;
                // The first record on that date wins, and its time of day is ignored.
                var duty = Rosters?.FirstOrDefault(r => r.Date.Date == date);
                var cell = new Label { Text = duty == null ? $"{date.Day}" : $"{date.Day} {(string.IsNullOrEmpty(duty.DutyID) ? duty.DutyType : duty.DutyID)}", HorizontalTextAlignment = TextAlignment.Center };
                cell.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => DateClicked?.Execute(date)) });
                var index = offset + date.Day - 1;
                // Row 0 holds the month title across all seven columns, so weeks start at row 1.
                grid.Children.Add(cell, index % 7, index / 7 + 1);
            }
            Content = grid;
        }
    }
}
