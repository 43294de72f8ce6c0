namespace PersonGenerator.Core;

public static class Helpers
{
    /// <summary>
    /// The age to show for a person. Plain behaviour: the age given (the API's dob.age) is returned
    /// as it is; gender and thumbnail are not used.
    /// </summary>
    public static int GetAge(string gender, string thumbnail, int age) => age;

    /// <summary>
    /// The birth date that gives the age shown: the birthday moved into the year Now - age, a year
    /// further back while this year's birthday is still to come.
    /// </summary>
    public static DateTime GetBirthDate(DateTime birthday, int age) => birthday.AddYears(DateTime.Now.Year - age - birthday.Year - (birthday.AddYears(DateTime.Now.Year - birthday.Year) > DateTime.Today ? 1 : 0));
}
