/*
 * Holds a checkbox's label, checked state and either an integer or a string value; each
 * constructor sets only one of the two values, leaving the other at its default.
 */
namespace PersonGenerator.Core.Models;

public class CheckBoxModel
{
    public string Name { get; set; }
    public int Value { get; set; }
    public string StringValue { get; set; }
    
    public bool IsChecked { get; set; }
    
    public CheckBoxModel(string name, int value, bool isChecked = false)
    {
        Name = name;
        Value = value;
        IsChecked = isChecked;
    }
    
    public CheckBoxModel(string name, string value, bool isChecked = false)
    {
        Name = name;
        StringValue = value;
        IsChecked = isChecked;
    }
}
