/*
 * One rostered duty. Only Date is typed: times and durations stay the strings read from the list
 * JSON and are not parsed or checked here.
 */
using System;

namespace Core.Models
{
    public class RosterRecord
    {
        public DateTime Date { get; set; }
        public string DutyID { get; set; }
        public string DutyType { get; set; }
        public string LocationStart { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string MealLocation { get; set; }
        public string MealStart { get; set; }
        public string MealEnd { get; set; }
        public string WorkingDuration { get; set; }
        public string SplitDuration { get; set; }
    }
}
