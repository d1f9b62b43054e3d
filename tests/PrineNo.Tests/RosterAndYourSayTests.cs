using System.Globalization;
using PrineNo.Areas.Roster;
using PrineNo.Areas.Yoursay;
using PrineNo.Converters;
using Rg.Plugins.Popup.Services;

namespace PrineNo.Tests
{
    public class RosterAndYourSayTests : AppTest
    {
        RosterPageModel Roster => (RosterPageModel)Top.BindingContext;

        [Fact]
        public void Roster_months_weeks_and_day_details()
        {
            SignInWithPin();
            Phone.Run("post roster");
            WaitForPage<RosterPage>();
            var today = DateTime.Today;
            var month = Roster.Rosters.Where(r => r.Date.Month == today.Month && r.Date.Year == today.Year).ToList();

            Tap($"] {month.First(r => r.DutyType == "Split").Date.Day} S330");
            WaitForPage<RosterDetailsPopup>();
            foreach (var shown in new[] { "S330", "Split", "East Yard", "06:40", "18:55", "10:15", "14:05", "7:46", "12:15" })
                Assert.Contains(shown, Screen);
            Phone.Run("back");
            Tap($"] {month.First(r => r.DutyType == "CDO").Date.Day} CDO");
            WaitForPage<SimplePopup>();
            Assert.Contains("CDO: rostered day off.", Screen);
            Phone.Run("back");
            var free = Enumerable.Range(1, 28).Select(d => new DateTime(today.Year, today.Month, d)).First(d => month.All(r => r.Date != d));
            Phone.Run(Item($"] {free.Day}", exactly: true).ToString());
            WaitForPage<SimplePopup>();
            Assert.Contains("No duty is rostered for this day.", Screen);
            Phone.Run("back");
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            Tap("AndToggleMonthly");
            Assert.Contains($"{today:ddd dd MMM}", Screen);
            for (var weeks = 0; Roster.IsWeekLeftArrow && weeks < 10; weeks++) Tap("] <");
            Assert.Contains(Roster.WeekListItems, r => r.Date == Roster.Rosters.Min(x => x.Date));
            for (var weeks = 0; Roster.IsWeekRightArrow && weeks < 10; weeks++) Tap("] >");
            Assert.Contains(Roster.WeekListItems, r => r.Date == Roster.Rosters.Max(x => x.Date));
            Assert.False(Roster.IsWeekRightArrow);
            Tap("AndToggleWeekly");
            Assert.True(Roster.IsCalendarVisible);

            Tap("My Tools");
            WaitFor(() => Top is Areas.Main.MainPage);
        }

        [Fact]
        public void A_user_without_a_roster_sees_no_duties()
        {
            SignInWithPin(OfficeUser, OfficePassword);
            Phone.Run("post roster");
            WaitForPage<RosterPage>();
            Phone.Run(Item($"] {DateTime.Today.Day}", exactly: true).ToString());
            WaitForPage<SimplePopup>();
            Assert.Contains("No duty is rostered for this day.", Screen);
        }

        [Theory]
        [InlineData("Late", false, true)]
        [InlineData("CDO", false, false)]
        [InlineData("Rostered cdo", false, false)]
        [InlineData(null, false, false)]
        [InlineData("Late", true, false)]
        public void The_weekly_row_hides_times_on_free_and_cdo_days(string dutyType, bool flag, bool shown)
            => Assert.Equal(shown, new RosterTwoValueConverter().Convert(dutyType, typeof(bool), flag.ToString(), CultureInfo.InvariantCulture));

        [Fact]
        public void Your_say_sends_each_kind_with_a_route_and_a_message()
        {
            SignInWithPin();
            Phone.Run("post yoursay");
            WaitForPage<YoursayPage>();
            var kinds = new[] { ("Make a suggestion", "Suggestion"), ("Provide feedback", "Feedback"), ("Give a compliment", "Compliment"), ("Report a safety incident", "Safety incident") };
            foreach (var (label, kind) in kinds)
            {
                Tap(label);
                WaitForPage<YoursayFormPage>();
                Type("Journey route", "Route 96");
                Type("Your message", "Message about " + kind);
                Tap("SUBMIT");
                WaitForPage<ConfirmationPage>();
                Tap("RETURN TO MYTOOLS");
                WaitForPage<YoursayPage>();
            }
            var sent = Server.Data["lists"]["YourSay"].AsArray();
            Assert.Equal(kinds.Select(k => k.Item2), sent.Select(i => (string)i["Kind"]));
            Assert.All(sent, i => Assert.Equal("Route 96 East Brunswick - St Kilda Beach", (string)i["Route"]));
            Assert.All(sent, i => Assert.Equal(Driver, (string)i["Username"]));
        }

        [Fact]
        public void Your_say_alerts_on_an_empty_message_and_sends_nothing()
        {
            SignInWithPin();
            Phone.Run("post yoursay");
            WaitForPage<YoursayPage>();
            Tap("Give a compliment");
            WaitForPage<YoursayFormPage>();
            Tap("SUBMIT");
            Assert.Contains(Alerts, a => a == "Your Say: Please enter a message.");
            Assert.IsType<YoursayFormPage>(Top);
            Assert.Empty(Server.Data["lists"]["YourSay"].AsArray());
        }
    }
}
