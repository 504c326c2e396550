/// <summary>
/// State of a diary note.
/// </summary>
public enum NoteState
{
    New,
    Read,
    Hidden
}
