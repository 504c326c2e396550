/// <summary>
/// Kind of diary note.
/// </summary>
public enum NoteType
{
    Normal
}
