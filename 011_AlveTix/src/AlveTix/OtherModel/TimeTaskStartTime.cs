namespace AlveTix.OtherModel
{
    public enum TimeTaskStartTime 
    {
        Immediate = 0,
        Timing = 1,
        /// <summary>
        /// Values are explicit and 2 is skipped, so a stored Interval must stay 3.
        /// </summary>
        Interval = 3,
    }
}
