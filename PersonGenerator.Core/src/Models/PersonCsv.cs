/*
 * Turns one API person into a CSV row, with the same case fixes and derived age, birth date and
 * country that the details screen shows.
 */
using System;

namespace PersonGenerator.Core.Models;

/// <summary>
/// One CSV row: the values the details screen shows, worked out the same way, one property per
/// column in column order.
/// </summary>
public class PersonCsv
{
    public PersonCsv(Person person)
    {
        // Only Picture may be missing (?.); a null Name, Dob, Login or Location throws here or in
        // the lines below.
        var age = Helpers.GetAge(person.Gender, person.Picture?.Thumbnail, person.Dob.Age);
        var birthday = person.Dob.Date.Date;

        Fullname = person.Name.ToString();
        Firstname = person.Name.First.FirstCharToUpper();
        Surname = person.Name.Last.FirstCharToUpper();
        Age = age;
        // If the birthday is still to come this year and age is 33, the birth year becomes this
        // year minus 34. ToShortDateString uses the current culture.
        DateOfBirth = Helpers.GetBirthDate(birthday, age).ToShortDateString();
        Gender = person.Gender.FirstCharToUpper();
        Email = person.Email;
        Phone = person.Phone;
        Username = person.Login.Username;
        Password = person.Login.Password;
        // Nat arrives upper case, so "IE" becomes "ie", and RegionInfo gives Ireland; a code it
        // rejects is kept as it is.
        Country = person.Nat.ToLower().GetCountryName();
        Region = person.Location.State.FirstCharToUpper();
        PostalCode = person.Location.Postcode;
        City = person.Location.City.FirstCharToUpper();
        StreetAddress = person.Location.Street.ToString();
    }

    public string Fullname { get; set; }
    public string Firstname { get; set; }
    public string Surname { get; set; }
    public int Age { get; set; }
    public string DateOfBirth { get; set; }
    public string Gender { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }
    public string Country { get; set; }
    public string Region { get; set; }
    public string PostalCode { get; set; }
    public string City { get; set; }
    public string StreetAddress { get; set; }
}
