/*
 * Stores a date and time as six plain integer fields so Unity can serialize it, and converts it
 * back to a DateTime for display and ordering.
 */
using System;
using UnityEngine;

[Serializable]
public class DateAndTime : IComparable<DateAndTime>
{
    public int sec; //0-59
    public int min; //0-59
    public int hour; //0-23
    public int day;
    public int mon;
    public int year;

    /// <summary>
    /// Copies the components as given, with no time zone conversion, although AsDateTime labels the
    /// result UTC.
    /// </summary>
    public DateAndTime(DateTime dateTime)
    {
        sec = dateTime.Second;
        min = dateTime.Minute;
        hour = dateTime.Hour;
        day = dateTime.Day;
        mon = dateTime.Month;
        year = dateTime.Year;
    }
    /// <summary>
    /// If the fields form no valid date, for example mon = 0 on a default instance, the DateTime
    /// constructor throws and DateTime.MinValue is returned instead.
    /// </summary>
    public DateTime AsDateTime()
    {
        try
        {
            return new DateTime(year, mon, day, hour, min, sec, DateTimeKind.Utc);
        }
        catch
        {
            return DateTime.MinValue;
        }
    }
    public override string ToString()
    {
        return AsDateTime().ToShortDateString();
    }
    /// <summary>
    /// Sorting with this order puts the latest time first.
    /// </summary>
    public int CompareTo(DateAndTime other)
    {
        // Invert the comparison
        return other.AsDateTime().CompareTo(AsDateTime());
    }
}
