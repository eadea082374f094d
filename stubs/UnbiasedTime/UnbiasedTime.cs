// Replaces the Unbiased Time plugin (a clock the player cannot move): the machine's local time.
using System;

public class UnbiasedTime
{
    public static UnbiasedTime Instance { get; } = new UnbiasedTime();

    public DateTime Now()
    {
        return DateTime.Now;
    }
}
