/*
 * Keeps a favourite as one SQLite row: the person serialised to JSON, deserialised afresh on every
 * read of Person.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace PersonGenerator.Core.Models;

/// <summary>A stored favourite: one SQLite row with the person as JSON.</summary>
[Table("FavoriteEntity")]
public class FavoriteEntity
{
    public FavoriteEntity()
    {
    }

    public FavoriteEntity(PersonModel model)
    {
        Id = Guid.NewGuid();
        PersonJson = JsonConvert.SerializeObject(model.Person);
    }

    [PrimaryKey]
    public Guid Id { get; set; }

    public string PersonJson { get; set; }

    /// <summary>
    /// A null PersonJson gives a null Person.
    /// </summary>
    [Ignore]
    public Person Person => JsonConvert.DeserializeObject<Person>(PersonJson ?? "null");
}
