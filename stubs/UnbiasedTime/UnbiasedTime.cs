// Stand-in for the unbiased device time plug-in's UnbiasedTime: the machine's clock.
using System;

public class UnbiasedTime
{
    public static readonly UnbiasedTime Instance = new UnbiasedTime();

    public DateTime Now()
    {
        return DateTime.Now;
    }
}
