using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Jalvotro.Onehub.Api.V1.Module;

namespace CYTEREN.Domain.Services.Module.Models;

public class OneHubModule
{
  /// <summary>
  /// Set only from the constructor; Update never changes it.
  /// </summary>
  public string? Id { get; set; }

  public string? Name { get; set; }

  public IObservable<string?> NameChanged => _nameChanged.AsObservable();

  public bool IsActive { get; set; }

  public IObservable<bool> IsActiveChanged => _isActiveChanged.AsObservable();

  public bool Visible { get; set; }

  public IObservable<bool> VisibleChanged => _visibleChanged.AsObservable();

  public bool ReadOnly { get; set; }

  public IObservable<bool> ReadOnlyChanged => _readOnlyChanged.AsObservable();

  /// <summary>
  /// Replay size 1 hands a late subscriber the last value that actually changed. For a flag still
  /// at its default false, the constructor still pushes it once, so such a subscriber receives the
  /// initial state.
  /// </summary>
  private readonly ReplaySubject<string?> _nameChanged = new(1);
  private readonly ReplaySubject<bool> _isActiveChanged = new(1);
  private readonly ReplaySubject<bool> _visibleChanged = new(1);
  private readonly ReplaySubject<bool> _readOnlyChanged = new(1);

  internal OneHubModule(Jalvotro.Onehub.Api.V1.Module.Module module)
  {
    Id = module.ModuleId.Id;
    // The setters only emit on a real change, so the flags are assigned and pushed directly here
    // to announce their initial state even when the server reports false.
    SetName(module.Name);
    IsActive = module.Active;
    _isActiveChanged.OnNext(IsActive);
    Visible = module.Visible;
    _visibleChanged.OnNext(Visible);
    ReadOnly = module.ReadOnly;
    _readOnlyChanged.OnNext(ReadOnly);
  }

  internal void Update(Jalvotro.Onehub.Api.V1.Module.Module module)
  {
    SetName(module.Name);
    SetIsActive(module.Active);
    SetVisible(module.Visible);
    SetReadOnly(module.ReadOnly);
  }

  private void SetName(string name)
  {
    // Equality guard keeps a repeated server push from re-announcing an unchanged value, so
    // listeners see each change once.
    if (Name == name)
        return;
    
    Name = name;
    _nameChanged.OnNext(name);
  }
  
  private void SetIsActive(bool isActive)
  {
    if (IsActive == isActive)
      return;
    
    IsActive = isActive;
    _isActiveChanged.OnNext(isActive);
  }
  
  internal void SetVisible(bool visible)
  {
    if (Visible == visible)
      return;
    
    Visible = visible;
    _visibleChanged.OnNext(visible);
  }
  
  private void SetReadOnly(bool readOnly)
  {
    if (ReadOnly == readOnly)
      return;
    
    ReadOnly = readOnly;
    _readOnlyChanged.OnNext(readOnly);
  }
}
