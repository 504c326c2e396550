/// <summary>
/// Analytics label: whether items came in or went out.
/// </summary>
public enum ItemEventType
{
    income,
    decome
}
