/*
 * EventArgs pairing an InstrumentType with a bool flag, both filled in by the constructor.
 */
using System;

public class CollectButtonEventArgs : EventArgs
{
  public InstrumentType instrumentType;
  public bool active;

  public CollectButtonEventArgs(InstrumentType instrumentType, bool active)
  {
    this.instrumentType = instrumentType;
    this.active = active;
  }
}
