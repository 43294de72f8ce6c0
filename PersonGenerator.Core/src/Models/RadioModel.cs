/*
 * One option of the radio popup, which flips IsSelected in place; Value carries a number such as a
 * SortType.
 */
namespace PersonGenerator.Core.Models;

/// <summary>One option of a single-choice list.</summary>
public class RadioModel
{
    public RadioModel(string name, int value, bool isSelected)
    {
        Name = name;
        Value = value;
        IsSelected = isSelected;
    }

    public string Name { get; set; }
    public int Value { get; set; }
    public bool IsSelected { get; set; }
}
