using System;

/// <summary>
/// A cooker (fryer or grill) whose power a cooking area follows.
/// </summary>
public interface ICookingController
{
    bool IsActive { get; }
    event Action<bool> OnPowerStateChanged;
}
