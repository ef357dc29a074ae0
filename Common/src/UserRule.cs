/*
 * Three record shapes sharing an Id from UserRuleListID; one adds CheckAction and the other
 * UserSetting.
 */
using System;

namespace Common
{
    public class UserRuleListID
    {
        public String Id { get; set; }
    }
    public class UserRuleList : UserRuleListID
    {
        public String CheckAction { get; set; }
    }
    public class UserRuleListUserSetting : UserRuleListID
    {
        public String UserSetting { get; set; }
    }
}
