using System;

namespace PersonGenerator.Core.Models;

/// <summary>
/// A row of the favourites list. Its delete id is the entity id, so a swipe publishes
/// DeleteItemMessage with the id of the stored row.
/// </summary>
public class FavoriteModel : DeletableItem
{
    public FavoriteModel(FavoriteEntity entity) : base(entity.Id)
    {
        Id = entity.Id;
        Entity = entity;
        Person = entity.Person;
        Fullname = Person.Name.ToString();
        Email = Person.Email;
    }

    public Guid Id { get; }
    public FavoriteEntity Entity { get; }
    public Person Person { get; }
    public string Fullname { get; }
    public string Email { get; }
}
