/*
 * Turns a time span, or a number of seconds, into a short localized string of days, hours, minutes
 * and seconds joined by a separator. Each part carries a label looked up in the localization
 * dictionary.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Additional/Create RightTime", fileName = "RightTime")]
public class RightTime : ScriptableObject
{
    public LocalizationDictionary localizationDictionary;
   
    public string dayString = "dd";
    public string hourString = "hh";
    public string minuteString = "mm";
    public string secondString = "ss";

    public string separator = ":";

    public string ToReadableString(System.TimeSpan span)
    {
        // Each part appears only when its absolute value is above zero. For 3725 seconds the
        // result is 1, the hour label, the separator, 2, the minute label, the separator, 5, then
        // the seconds label.
        string formatted = string.Format("{0}{1}{2}{3}",
            span.Duration().Days > 0 ? string.Format("{0:0}" + localizationDictionary.GetLocalizedValueName(dayString, "not localized") + separator, span.Days) : string.Empty,
            span.Duration().Hours > 0 ? string.Format("{0:0}" + localizationDictionary.GetLocalizedValueName(hourString, "not localized") + separator, span.Hours) : string.Empty,
            span.Duration().Minutes > 0 ? string.Format("{0:0}" + localizationDictionary.GetLocalizedValueName(minuteString, "not localized") + separator, span.Minutes) : string.Empty,
            span.Duration().Seconds > 0 ? string.Format("{0:0}" + localizationDictionary.GetLocalizedValueName(secondString, "not localized"), span.Seconds) : string.Empty    );
   
        // With zero seconds, as in 3600, the text ends on the separator after the hours, so one
        // character is cut off here.
        if (formatted.EndsWith(separator))
        {
            formatted = formatted.Substring(0, formatted.Length - 1);
        }

        // A span of zero produces no parts at all, so it is shown as 0 with the seconds label.
        if (string.IsNullOrEmpty(formatted))
        {
            formatted = "0" + localizationDictionary.GetLocalizedValueName(secondString, "not localized");
        }
        return formatted;
    }

    public string ToReadableString(float time)
    {
        return ToReadableString(System.TimeSpan.FromSeconds(time));
    }
}
