namespace PersonGenerator.Core.Models;

/// <summary>Favourites order; the values are the sort popup's radio values.</summary>
public enum SortType
{
    NameAsc = 0,
    NameDesc = 1,
    CountryAsc = 2,
    CountryDesc = 3,
    AgeAsc = 4,
    AgeDesc = 5
}

public enum Gender
{
    Male,
    Female
}
