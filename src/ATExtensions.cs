using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class ATExtensions
{
    /// <summary>
    /// False for null and for the empty string; whitespace counts as a value.
    /// </summary>
    public static bool HasValue(this string value)
    {
        return !string.IsNullOrEmpty(value);
    }

    /// <summary>
    /// 1 gives "1st", 2 "2nd", 3 "3rd", 11 to 13 "th".
    /// </summary>
    public static string ToOrdinal(this int number)
    {
        int lastTwo = number % 100;
        if (lastTwo >= 11 && lastTwo <= 13)
        {
            return number + "th";
        }
        switch (number % 10)
        {
            case 1: return number + "st";
            case 2: return number + "nd";
            case 3: return number + "rd";
            default: return number + "th";
        }
    }

    /// <summary>
    /// The first number in a prize title, so "1,000 Coins" gives 1000; 0 when there is none.
    /// </summary>
    public static int GetAmount(this string title)
    {
        var match = Regex.Match(title ?? string.Empty, @"\d[\d,]*");
        return match.Success ? int.Parse(match.Value.Replace(",", string.Empty)) : 0;
    }

    /// <summary>
    /// Time left until the date, as "2D 03H 15M"; a past date gives zero.
    /// </summary>
    public static string ToTimeRemaining(this DateTime date)
    {
        var left = date - DateTime.Now;
        if (left < TimeSpan.Zero)
        {
            left = TimeSpan.Zero;
        }
        return string.Format("{0}D {1:00}H {2:00}M", left.Days, left.Hours, left.Minutes);
    }

    public static bool HasParameter(this Animator animator, string parameterName)
    {
        return animator.parameters.Any(p => p.name == parameterName);
    }
}
