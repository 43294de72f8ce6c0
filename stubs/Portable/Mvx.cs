// Stand-in for MvvmCross's static entry point (MvvmCross.Mvx): holds the app's IoC container.
using MvvmCross.IoC;

namespace MvvmCross;

public static class Mvx
{
    public static IMvxIoCProvider IoCProvider { get; set; }
}

/// <summary>Asks the linker to keep a class (and, with AllMembers, all its members); nothing trims here.</summary>
[AttributeUsage(AttributeTargets.All)]
public sealed class PreserveAttribute : Attribute
{
    public bool AllMembers { get; set; }
}
