using System;

/// <summary>
/// A date that JsonUtility can write, kept as ticks. Converted from a DateTime with a cast and
/// back to a DateTime without one.
/// </summary>
[Serializable]
public class JsonDateTime
{
    public long value;

    public static explicit operator JsonDateTime(DateTime dateTime)
    {
        JsonDateTime jsonDateTime = new JsonDateTime();
        jsonDateTime.value = dateTime.Ticks;
        return jsonDateTime;
    }

    public static implicit operator DateTime(JsonDateTime jsonDateTime)
    {
        // A missing date reads as the earliest date, as a blank record would.
        return jsonDateTime == null ? new DateTime() : new DateTime(jsonDateTime.value);
    }
}
