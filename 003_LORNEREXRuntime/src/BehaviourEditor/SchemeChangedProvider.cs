/*
 * Holds a shared unsaved-changes flag and raises OnFlagChanged on every set or clear, even when
 * the value stays the same.
 */
using System;

namespace LORNEREX.Runtime.BehaviourEditor
{
  public sealed class SchemeChangedProvider : ISchemeChangedProvider
  {

    public bool IsSchemeChanged { get; private set; }
    public event Action OnFlagChanged;

    public void SetChangedFlag()
    {
      IsSchemeChanged = true;
      OnFlagChanged?.Invoke();
    }

    public void ClearChangedFlag()
    {
      IsSchemeChanged = false;
      OnFlagChanged?.Invoke();
    }
  }
}
