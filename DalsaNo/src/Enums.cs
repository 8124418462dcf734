namespace DalsaNo
{
    /// <summary>
    /// The user rules that decide which parties a user sees and may change. Each value is the
    /// rule's RuleId_Fk in the rows that Usp_GetUserRuleAccess returns.
    /// </summary>
    public enum UserRules
    {
        SeeAssigned = 42,
        SeeUnassigned = 43,
        SeeOthers = 44,
        IsDirectDropOff = 45,
        Remove = 52,
        Edit = 53
    }

    public static class Enums
    {
        /// <summary>
        /// The respcode values that the stored procedures return; "1" means success.
        /// </summary>
        public enum ResposeCodes
        {
            Success = 1
        }
    }
}
