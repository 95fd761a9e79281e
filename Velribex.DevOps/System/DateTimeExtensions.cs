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

    /// <summary>
    /// True when more than the span has passed since the target; a missing date counts as older.
    /// </summary>
    public static bool OlderThan(this DateTime target, TimeSpan span) => target.Since() > span;
    public static bool OlderThan(this DateTime? target, TimeSpan span) => !target.HasValue || target.Value.OlderThan(span);
}
