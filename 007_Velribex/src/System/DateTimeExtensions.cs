using System;

namespace System;

public static class DateTimeExtensions
{
    /// <summary>
    /// Both use local time, so a target built as UTC is off by the local offset; Since is positive
    /// for past values and Until for future ones.
    /// </summary>
    public static TimeSpan Since(this DateTime target) => DateTime.Now - target;
    public static TimeSpan Until(this DateTime target) => target - DateTime.Now;
}
