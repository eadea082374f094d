// Replaces the Unbiased Time plugin (a clock the player cannot move): the machine's local time.
using System;

public class UnbiasedTime
{
    private static readonly UnbiasedTime s_instance = new UnbiasedTime();

    public static UnbiasedTime Instance
    {
        get { return s_instance; }
    }

    public DateTime Now()
    {
        return DateTime.Now;
    }
}
