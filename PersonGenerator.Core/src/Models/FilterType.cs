namespace PersonGenerator.Core.Models;

/// <summary>Which genders the favourites list shows.</summary>
public class FilterType
{
    public bool IsMaleSelected { get; set; }
    public bool IsFemaleSelected { get; set; }
}
