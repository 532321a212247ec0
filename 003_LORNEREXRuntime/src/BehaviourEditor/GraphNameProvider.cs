/*
 * Holds the current graph name and raises OnNameChanged on every assignment, even an unchanged
 * one; NameOnLoad is stored separately.
 */
using System;

namespace LORNEREX.Runtime.BehaviourEditor
{
  public sealed class GraphNameProvider : IGraphNameProvider
  {
    public event Action OnNameChanged;

    private string _name;

    public string Name
    {
      get => _name;
      set
      {
        _name = value;
        OnNameChanged?.Invoke();
      }
    }

    public string NameOnLoad { get; set; }
  }
}
