namespace PersonGenerator.Core;

public static class Helpers
{
    /// <summary>
    /// The age to show for a person. Plain behaviour: the age given (the API's dob.age) is returned
    /// as it is; gender and thumbnail are not used.
    /// </summary>
    public static int GetAge(string gender, string thumbnail, int age) => age;
}
