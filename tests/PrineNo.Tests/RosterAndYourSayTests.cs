/*
 * Exercises the native roster and Your Say pages, both reached through "post" messages. The roster
 * test reads the page model from Top.BindingContext and finds days in the current month with a
 * split duty, with a CDO and with nothing. It taps their calendar cells, then steps through the
 * weeks until the arrows turn off. The Your Say tests open each form, submit one and read what the
 * test server saved in its YourSay list.
 */
using PrineNo.Areas.Roster;
using PrineNo.Areas.Yoursay;
using Rg.Plugins.Popup.Services;

namespace PrineNo.Tests
{
    public class RosterAndYourSayTests : AppTest
    {
        /// <summary>
        /// The cast holds only while a RosterPage is the top page.
        /// </summary>
        RosterPageModel Roster => (RosterPageModel)Top.BindingContext;

        [Fact]
        public void Roster_months_weeks_and_day_details()
        {
            SignInWithPin();
            Phone.Run("post roster");
            WaitForPage<RosterPage>();
            var today = DateTime.Today;
            var month = Roster.Rosters.Where(r => r.Date.Month == today.Month && r.Date.Year == today.Year).ToList();

            // Calendar cells read "] day code"; the day is taken from the model, so the test
            // follows whatever month it runs in.
            Tap($"] {month.First(r => r.DutyType == "Split").Date.Day} S330");
            WaitForPage<RosterDetailsPopup>();
            foreach (var shown in new[] { "S330", "Split", "East Yard", "06:40", "18:55", "10:15", "14:05", "7:46", "12:15" })
                Assert.Contains(shown, Screen);
            Phone.Run("back");
            Tap($"] {month.First(r => r.DutyType == "CDO").Date.Day} CDO");
            WaitForPage<SimplePopup>();
            Assert.Contains("CDO: rostered day off.", Screen);
            Phone.Run("back");
            // The first day from 1 to 28 with no entry is chosen, and 28 keeps the date valid in
            // every month; if entries cover days 1 to 3, the result is day 4.
            var free = Enumerable.Range(1, 28).Select(d => new DateTime(today.Year, today.Month, d)).First(d => month.All(r => r.Date != d));
            // exactly: true stops "] 4" from also matching "] 14" or "] 24".
            Phone.Run(Item($"] {free.Day}", exactly: true).ToString());
            WaitForPage<SimplePopup>();
            Assert.Contains("No duty is rostered for this day.", Screen);
            Phone.Run("back");
            // Every popup was closed with back, so none may be left on the stack.
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            Tap("AndToggleMonthly");
            Assert.Contains($"{today:ddd dd MMM}", Screen);
            // Each loop stops when the arrow hides or after 10 taps, so an arrow that never hides
            // cannot hang the test; the ends must show the earliest and latest rostered dates.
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

        [Fact]
        public void Your_say_opens_the_form_of_each_kind_and_sends_a_route_and_a_message()
        {
            SignInWithPin();
            Phone.Run("post yoursay");
            WaitForPage<YoursayPage>();
            foreach (var (label, kind) in new[] { ("Make a suggestion", "Suggestion"), ("Provide feedback", "Feedback"), ("Give a compliment", "Compliment"), ("Report a safety incident", "Safety incident") })
            {
                Tap(label);
                WaitForPage<YoursayFormPage>();
                Assert.Equal(kind, ((YoursayFormPageModel)Top.BindingContext).Kind);
                Phone.Run("back");
                WaitForPage<YoursayPage>();
            }

            Tap("Provide feedback");
            WaitForPage<YoursayFormPage>();
            Type("Journey route", "Route 96");
            Type("Your message", "The 7:10 was early");
            Tap("SUBMIT");
            WaitForPage<ConfirmationPage>();
            Tap("RETURN TO MYTOOLS");
            WaitForPage<YoursayPage>();
            // Assert.Single also proves that opening and leaving the four forms sent nothing.
            var sent = Assert.Single(Server.Data["lists"]["YourSay"].AsArray());
            Assert.Equal("Feedback", (string)sent["Kind"]);
            // The typed "Route 96" is saved with the route's full name.
            Assert.Equal("Route 96 East Brunswick - St Kilda Beach", (string)sent["Route"]);
            Assert.Equal("The 7:10 was early", (string)sent["Message"]);
            Assert.Equal(Driver, (string)sent["Username"]);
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
            // The alert keeps the form on top, and the list stays empty.
            Assert.Empty(Server.Data["lists"]["YourSay"].AsArray());
        }
    }
}
