using System;
using System.Collections.Generic;

namespace PersonGenerator.Core.Models;

// The people API's JSON (randomuser's format), with just the fields the app shows. Property names
// match the JSON keys case-insensitively.

public class Response
{
    public List<Person> Results { get; set; }
}

public class Person
{
    /// <summary>"male" or "female", lower case as the API gives it.</summary>
    public string Gender { get; set; }
    public Name Name { get; set; }
    public Location Location { get; set; }
    public string Email { get; set; }
    public Login Login { get; set; }
    public Dob Dob { get; set; }
    public string Phone { get; set; }
    public Picture Picture { get; set; }
    /// <summary>Nationality code, upper case as the API gives it ("IE").</summary>
    public string Nat { get; set; }
}

public class Name
{
    public string Title { get; set; }
    public string First { get; set; }
    public string Last { get; set; }

    public override string ToString() => $"{First} {Last}";
}

public class Location
{
    public Street Street { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Country { get; set; }
    /// <summary>Text; the JSON gives a number for some countries and text for others.</summary>
    public string Postcode { get; set; }
}

public class Street
{
    public int Number { get; set; }
    public string Name { get; set; }

    public override string ToString() => $"{Number} {Name}";
}

public class Login
{
    public string Username { get; set; }
    public string Password { get; set; }
}

public class Dob
{
    public DateTime Date { get; set; }
    public int Age { get; set; }
}

public class Picture
{
    public string Large { get; set; }
    public string Medium { get; set; }
    public string Thumbnail { get; set; }
}
