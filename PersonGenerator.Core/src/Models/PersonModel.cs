using Newtonsoft.Json;

namespace PersonGenerator.Core.Models;

/// <summary>
/// A person as a list row. Entity is the stored favourite row, set while the person is a favourite;
/// the legacy favourites JSON holds Person and IsFavorite.
/// </summary>
public class PersonModel : BasePersonModel
{
    private bool _isFavorite;

    /// <summary>For deserialisation.</summary>
    public PersonModel()
    {
    }

    /// <summary>
    /// A freshly generated person. When an email value is set, it replaces the domain of the email.
    /// </summary>
    public PersonModel(Person person)
    {
        Person = person;

        var domain = SettingsService.SelectedEmail;
        var at = person.Email?.IndexOf('@') ?? -1;
        if (!string.IsNullOrEmpty(domain) && at >= 0)
        {
            person.Email = person.Email.Substring(0, at + 1) + domain;
        }
    }

    public PersonModel(FavoriteModel model)
    {
        Person = model.Person;
        Entity = model.Entity;
        IsFavorite = true;
    }

    public Person Person { get; set; }

    public bool IsFavorite
    {
        get => _isFavorite;
        set => SetProperty(ref _isFavorite, value);
    }

    [JsonIgnore]
    public FavoriteEntity Entity { get; set; }
}
