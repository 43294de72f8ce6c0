/*
 * Exercises the core library offline. A fixed two-person JSON document is parsed into PersonModel
 * objects, which the tests then store as FavoriteEntity rows, read back, re-serialize or turn into
 * FavoriteModel, and also use to check settings and text rules. Each test gets its own temp folder
 * holding the preferences file and the SQLite database, plus a fresh IoC container with a
 * messenger hub registered. That repoints the static Preferences.StorageFile and Mvx.IoCProvider
 * before every test. Dispose closes every connection made through Open before deleting the folder.
 * The Device collection keeps these tests from running in parallel with other tests in that
 * collection.
 */
using Microsoft.Maui.Storage;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using PersonGenerator.Core;
using PersonGenerator.Core.Models;
using SQLite;
using Xunit;

namespace PersonGenerator.Tests;

[Collection("Device")]
public class CoreTests : IDisposable
{
    /// <summary>
    /// The two postcodes come as a JSON number and as a JSON string, and the tests expect both as
    /// text, "12345" and "LS1 4AB".
    /// </summary>
    private const string PeopleJson = """
        {"results":[
          {"gender":"female","name":{"title":"Ms","first":"Aoife","last":"Byrne"},
           "location":{"street":{"number":12,"name":"Main Street"},"city":"Cork","state":"Munster","country":"Ireland","postcode":12345},
           "email":"aoife.byrne@example.com","login":{"username":"greenfox12","password":"secret"},
           "dob":{"date":"1990-05-04T10:00:00.000Z","age":34},"phone":"051-123-4567",
           "picture":{"large":"http://p/l.jpg","medium":"http://p/m.jpg","thumbnail":"http://p/t.jpg"},"nat":"IE"},
          {"gender":"male","name":{"title":"Mr","first":"Tom","last":"Smith"},
           "location":{"street":{"number":7,"name":"High Road"},"city":"Leeds","state":"Yorkshire","country":"United Kingdom","postcode":"LS1 4AB"},
           "email":"tom.smith@example.com","login":{"username":"bluecat7","password":"hunter"},
           "dob":{"date":"1985-01-02T00:00:00.000Z","age":40},"phone":"0113 496 0000",
           "picture":{"large":"http://p/l2.jpg","medium":"http://p/m2.jpg","thumbnail":"http://p/t2.jpg"},"nat":"GB"}
        ],"info":{"seed":"x","results":2,"page":1,"version":"1.4"}}
        """;

    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own folder,
    /// preferences file and database.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "pg-core-tests-" + Guid.NewGuid().ToString("N"));
    private readonly IMvxMessenger _messenger = new MvxMessengerHub();
    private readonly List<SQLiteAsyncConnection> _connections = new();

    public CoreTests()
    {
        Directory.CreateDirectory(_dir);
        Preferences.StorageFile = Path.Combine(_dir, "prefs.json");
        // The generic argument is inferred from the field's declared type, so the hub is
        // registered under IMvxMessenger rather than MvxMessengerHub.
        MvxIoCProvider.Initialize().RegisterSingleton(_messenger);
    }

    public void Dispose()
    {
        // Connections are closed first because an open database file can stop the folder from
        // being deleted; any IOException left over is swallowed so cleanup cannot fail a test.
        _connections.ForEach(x => x.CloseAsync().Wait());
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }

    private SQLiteAsyncConnection Open()
    {
        // Every call opens another connection to the same favorites.sqlite in this test's folder.
        var connection = new SQLiteAsyncConnection(Path.Combine(_dir, "favorites.sqlite"));
        _connections.Add(connection);
        return connection;
    }

    private static List<PersonModel> ReadPeople()
        => JsonConvert.DeserializeObject<Response>(PeopleJson).Results.Select(x => new PersonModel(x)).ToList();

    [Fact]
    public void PeopleJson_IsReadIntoPersonModels_WithPostcodeNumberOrText()
    {
        var people = ReadPeople();

        Assert.Equal(2, people.Count);
        Assert.Equal("12345", people[0].Person.Location.Postcode);
        Assert.Equal("LS1 4AB", people[1].Person.Location.Postcode);
        Assert.Equal("Aoife Byrne", people[0].Person.Name.ToString());
        Assert.Equal("12 Main Street", people[0].Person.Location.Street.ToString());
        // Only the calendar day is compared, so the 10:00 time of day in the fixture does not
        // affect the result.
        Assert.Equal(new DateTime(1990, 5, 4), people[0].Person.Dob.Date.Date);
        Assert.Equal(34, people[0].Person.Dob.Age);
        Assert.Equal("bluecat7", people[1].Person.Login.Username);
        Assert.Equal("tom.smith@example.com", people[1].Person.Email);
        // Models freshly read from the JSON are not favourites.
        Assert.False(people[0].IsFavorite);
    }

    [Fact]
    public void SelectedEmail_ReplacesTheDomainOfGeneratedEmails()
    {
        SettingsService.SelectedEmail = "corp.test";

        var people = ReadPeople();

        Assert.Equal("aoife.byrne@corp.test", people[0].Person.Email);
        Assert.Equal("tom.smith@corp.test", people[1].Person.Email);
    }

    [Fact]
    public async Task FavoritesRepository_InsertsGetsAndDeletes()
    {
        var connection = Open();
        var repository = new Repository<FavoriteEntity>(connection);
        var entities = ReadPeople().Select(x => new FavoriteEntity(x)).ToList();

        // Each insert reports one affected row.
        foreach (var entity in entities)
            Assert.Equal(1, await repository.Insert(entity));

        Assert.Equal(2, (await repository.Get<FavoriteEntity>()).Count);
        Assert.Equal(2, (await repository.Get<List<FavoriteEntity>>()).Count);
        // The filter matches every row that has an id. The expected order sorts ids as strings
        // because sqlite-net stores a Guid as text, so the database orders them by their text
        // form.
        var ordered = await repository.Get(x => x.Id != Guid.Empty, x => x.Id);
        Assert.Equal(entities.Select(x => x.Id).OrderBy(x => x.ToString()), ordered.Select(x => x.Id));

        Assert.Equal(1, await repository.Delete(entities[0]));
        // Deleting a row that is already gone gives 0 rather than throwing.
        Assert.Equal(0, await repository.Delete(entities[0]));
        Assert.Equal(entities[1].Id, Assert.Single(await repository.Get<FavoriteEntity>()).Id);
    }

    [Fact]
    public async Task StoredFavorite_IsReadBackAsFavoriteModel()
    {
        var connection = Open();
        var entity = new FavoriteEntity(ReadPeople()[0]);
        await new Repository<FavoriteEntity>(connection).Insert(entity);

        // A new repository over the same connection reads the row back from the database, so the
        // checks cover what survived storage, including the postcode as text.
        var stored = Assert.Single(await new Repository<FavoriteEntity>(connection).Get<FavoriteEntity>());
        var model = new FavoriteModel(stored);

        Assert.Equal(entity.Id, model.Id);
        Assert.Equal("Aoife Byrne", model.Fullname);
        Assert.Equal("aoife.byrne@example.com", model.Email);
        Assert.Equal("12345", model.Person.Location.Postcode);

        // A PersonModel made from a stored favourite comes back flagged as a favourite and keeps
        // the same entity id.
        var reopened = new PersonModel(model);
        Assert.True(reopened.IsFavorite);
        Assert.Equal(entity.Id, reopened.Entity.Id);
    }

    [Fact]
    public void LegacyFavoritesJson_IsReadIntoPersonModels()
    {
        // The Select flags each model as a favourite before serializing, so the JSON is a list of
        // favourite PersonModels. The test then checks that this form reads back and still
        // converts to an entity and a FavoriteModel.
        var legacy = JsonConvert.SerializeObject(ReadPeople().Select(x => { x.IsFavorite = true; return x; }).ToList());

        var people = JsonConvert.DeserializeObject<List<PersonModel>>(legacy);

        Assert.Equal(2, people.Count);
        Assert.All(people, x => Assert.True(x.IsFavorite));
        Assert.Equal("Tom Smith", people[1].Person.Name.ToString());
        Assert.Equal("LS1 4AB", people[1].Person.Location.Postcode);
        Assert.Equal("Tom Smith", new FavoriteModel(new FavoriteEntity(people[1])).Fullname);
    }

    [Fact]
    public void FavoriteDeleteCommand_PublishesDeleteItemMessageWithEntityId()
    {
        var model = new FavoriteModel(new FavoriteEntity(ReadPeople()[1]));
        var received = new List<DeleteItemMessage>();
        // The returned token is not kept; this hub holds subscriptions strongly, so delivery still
        // reaches the list. The message can only arrive if the model publishes through the
        // messenger registered in the constructor.
        _messenger.Subscribe<DeleteItemMessage>(received.Add);

        model.DeleteCommand.Execute();

        var message = Assert.Single(received);
        Assert.Equal(model.Entity.Id, message.Id);
        // The model itself must be the message's sender.
        Assert.Same(model, message.Sender);
    }

    [Fact]
    public void SearchAndCountryText_FollowTheRules()
    {
        // Diacritics become base letters and the trailing hyphen is dropped, so "Zoë Núñez-" gives
        // "Zoe Nunez".
        Assert.Equal("Zoe Nunez", "Zoë Núñez-".RemoveSpecialChars());
        // Both sides are stripped, so a plain-letter search text is found inside an accented name.
        Assert.Contains("Jose".RemoveSpecialChars(), "José Álvarez".RemoveSpecialChars());
        Assert.Equal("Ireland", "ie".GetCountryName());
        // An unknown country code comes back unchanged rather than failing.
        Assert.Equal("xx", "xx".GetCountryName());
        Assert.Equal("Munster", "munster".FirstCharToUpper());
    }
}
