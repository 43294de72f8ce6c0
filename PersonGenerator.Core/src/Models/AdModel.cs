using System;

namespace PersonGenerator.Core.Models;

/// <summary>A native ad row; its Id keys the ad shown in it.</summary>
public class AdModel : BasePersonModel
{
    public Guid Id { get; } = Guid.NewGuid();
}
