/*
 * Start modes for a timed task, with explicit values 0 to 3, so reordering the members keeps their
 * numbers.
 */
namespace AlveTix.OtherModel
{
    public enum TimeTaskStartTime 
    {
        Immediate = 0,
        Timing = 1,
        /// <summary>
        /// 循环测量
        /// </summary>
        LoopMeasure = 2,
        Interval = 3,
    }
}
