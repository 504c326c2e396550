/// <summary>
/// Plays a dialog.
/// </summary>
public delegate void PlayDialogDelegate(Dialog dialog);
