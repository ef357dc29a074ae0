/*
 * Plain data shapes for baseline rules: GCB and GCBUserString extend GCBexception and so also
 * carry its registry and policy fields, while GCBFirewall stands alone. GCB is filled by JSON
 * deserialization in WinOS, so a property name decides which JSON key fills it, and renaming one
 * breaks that mapping.
 */
using System;

namespace Common
{
    public class GCB : GCBexception
    {
        public String Cce_id { get; set; }
        public String Twgcb_id { get; set; }
        public String Gpo_set { get; set; }
        public String Reg_data { get; set; }
        public String Value { get; set; }
        public String Reg_type { get; set; }
        public String Original { get; set; }
    }

    public class GCBexception
    {
        public String Reg_value { get; set; }
        public String Reg { get; set; }
        public String Gpo_id { get; set; }
        public String Gpo_name { get; set; }
        public String Gpo { get; set; }
    }
    public class GCBUserString : GCBexception
    {
        public String Usersetting { get; set; }
        public String Reg_type { get; set; }
    }
    public class GCBFirewall 
    {
        public String Usersetting { get; set; }
        public String Id { get; set; }
        public String Value { get; set; }
        public String Action { get; set; }
    }
}
