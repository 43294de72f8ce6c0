/*
 * Event data naming the details tab that became selected, or carrying a string; the three static
 * instances cover each TabButton value.
 */
using System;

namespace PersonGenerator.Core;

/// <summary>Names the details tab that became selected.</summary>
public class ButtonEventArgs : EventArgs
{
    /// <summary>
    /// TabButton is read-only, so every event for a tab can reuse that tab's instance.
    /// </summary>
    public static ButtonEventArgs User { get; } = new(TabButton.userButton);
    public static ButtonEventArgs Email { get; } = new(TabButton.emailButton);
    public static ButtonEventArgs Location { get; } = new(TabButton.locationButton);

    public ButtonEventArgs(TabButton tabButton)
    {
        TabButton = tabButton;
    }

    public TabButton TabButton { get; }
}

public class StringEventArgs : EventArgs
{
    public StringEventArgs(string value)
    {
        Value = value;
    }

    public string Value { get; }
}
