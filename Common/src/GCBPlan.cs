/*
 * Holds a schedule's settings; StartTime and EndTime default to "0" and Cycle to "10", while
 * Month, MonthDay, Week and QApply stay null until set.
 */
using System;

namespace Common
{
    public class GCBPlan
    {
        public string StartTime { get; set; } = "0";
        public string EndTime { get; set; } = "0";
        public String Cycle { get; set; } = "10";
        public String Month { get; set; }
        public String MonthDay { get; set; }
        public String[] Week { get; set; }
        public String[] QApply { get; set; }
        
    }
}
