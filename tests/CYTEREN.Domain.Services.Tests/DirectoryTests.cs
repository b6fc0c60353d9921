/*
 * Tests the contact, address book and favorite services against the fixture's signed-in server.
 * Before each test, InitializeAsync awaits the server's ListeningAsync for FavoriteEventResponse.
 * Each test removes what it adds, the new contact and the new favorite category, so the shared
 * seed data stays as the other tests expect. Waits use WaitForAsync together with Live and Until
 * from Waits.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using CYTEREN.Domain.Services.Contact;
using CYTEREN.Domain.Services.Contact.Models;
using CYTEREN.Domain.Services.Favorite;
using CYTEREN.Domain.Services.Favorite.Models;
using Jalvotro.Onehub.Api.V1.Favorite;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;
using static CYTEREN.Domain.Services.Tests.Waits;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>Contacts and the address book, favorites.</summary>
[Collection(DomainServicesCollection.Name)]
public class DirectoryTests(DomainServicesFixture fixture) : IAsyncLifetime
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every test in the class.
    /// </summary>
    public Task InitializeAsync() => fixture.Server.ListeningAsync<FavoriteEventResponse>();

    public Task DisposeAsync() => Task.CompletedTask;

    [Fact]
    public async Task AddressBookListsFiltersSortsAndEditsContacts()
    {
        var contacts = Get<IOneHubContactService>();
        var addressBook = Get<IAddressBookService>();
        // The folder list is awaited until it holds three folders, which must be "", "cf-public"
        // and "cf-users" in this order.
        var folders = await WaitForAsync(Live(contacts.ConnectContactFolders()), f => f.Count == 3);
        Assert.Equal(["", "cf-public", "cf-users"], folders.Select(f => f.Id));
        var company = folders.Single(f => f.Id == "cf-public");

        // Three filters in turn: the public folder sorted by company with true gives Engel, Dietz;
        // all folders by last name with false gives Engel, Dietz, Berger, a descending order; the
        // text "LOGISTIK" leaves only Dietz.
        addressBook.Load(new AddressBookFilter(company, "", new SortBy(SortByProperty.Company, true)), reload: true);
        await Listed(addressBook, "Engel", "Dietz");
        addressBook.Load(new AddressBookFilter(OneHubContactFolder.All, "", new SortBy(SortByProperty.LastName, false)), reload: true);
        await Listed(addressBook, "Engel", "Dietz", "Berger");
        addressBook.Load(new AddressBookFilter(OneHubContactFolder.All, "LOGISTIK", new SortBy(SortByProperty.FirstName, true)), reload: true);
        await Listed(addressBook, "Dietz");

        // The ContactAdded wait starts before CreateContactAsync, so the event can't be missed.
        var added = contacts.ContactAdded.FirstAsync().ToTask();
        Assert.True(await contacts.CreateContactAsync([Summary("Frida", "Fink", "Fink GmbH")], company.Id));
        await added;
        // The search for "Fink" must find exactly one contact, the one just created, in the public
        // folder.
        var frida = Assert.Single(await contacts.GetContactsAsync(25, 0, "Fink", "", OneHubContactDisplayType.Surname, Common.OneHubOrderDirection.Ascending));
        Assert.Equal(("Frida", "Fink GmbH", "cf-public"), (frida.FirstName, frida.Company, frida.ContactFolder!.Id));

        // Attribute 2 of the block built by Summary is the company, so this sets the company to
        // "Fink AG".
        frida.ContactBlocks[0].ContactAttributes[2].Value = "Fink AG";
        Assert.True(await contacts.UpdateContactAsync(frida));
        Assert.Equal("Fink AG", (await contacts.GetContactAsync(frida.Id!))!.Company);

        // DeleteContactAsync gives null on success and the server's RpcException on refusal, as
        // the ct-bob case below shows.
        Assert.Null(await contacts.DeleteContactAsync(frida.Id!));
        Assert.Null(await contacts.GetContactAsync(frida.Id!));
        // A contact of the users' folder can't be deleted: the server's refusal is handed back.
        var bob = (await contacts.GetContactAsync("ct-bob"))!;
        // ct-bob is editable but not deletable, matching the FailedPrecondition refusal that
        // follows.
        Assert.Equal((true, false), (bob.IsEditable, bob.IsDeletable));
        Assert.Equal(Grpc.Core.StatusCode.FailedPrecondition, (await contacts.DeleteContactAsync("ct-bob"))!.StatusCode);
    }

    [Fact]
    public async Task FavoritesAreGroupedAddedMovedAndRemoved()
    {
        var favorites = Get<IOneHubFavoriteService>();
        var groups = Live(favorites.Connect());
        // The seed's "fg-team" group must hold Bob, Support and Dora in this order.
        var team = (await WaitForAsync(groups, g => g.Any(x => x.Id == "fg-team"))).Single(g => g.Id == "fg-team");
        Assert.Equal(["Bob", "Support", "Dora"], team.Favorites.Select(f => f.Name));

        // The new category "Customers" at position 2 starts with one direct call favorite; a user
        // and a group favorite follow, and Until polls this same customers object until it lists
        // all three.
        await favorites.CreateFavoriteCategoryAsync("Customers", 2, [new OneHubNewDirectCallFavorite("Emil", 1, "+4989555010")]);
        var customers = (await WaitForAsync(groups, g => g.Any(x => x.Name == "Customers"))).Single(g => g.Name == "Customers");
        await favorites.CreateUserFavoriteAsync(customers.Id, "Carol", 2, "u-carol");
        await favorites.CreateCategoryFavoriteAsync(customers.Id, "Support", 3, "g-support");
        await Until(() => customers.Favorites.Count == 3);
        Assert.Equal("+4989555010", Assert.IsType<OneHubDirectCallFavoriteContent>(customers.Favorites[0].Content).PhoneNumber);
        Assert.Equal("Cramer", Assert.IsType<OneHubUserFavoriteContent>(customers.Favorites[1].Content).User.LastName);
        Assert.Equal("g-support", Assert.IsType<OneHubGroupFavoriteContent>(customers.Favorites[2].Content).Group.Id);

        // Carol's favorite moves to position 4 and the category to position 0; both objects read
        // earlier must show the new positions.
        var carol = customers.Favorites[1];
        await favorites.MoveFavoriteAsync(carol.Id, 4);
        await favorites.MoveFavoriteCategoryAsync(customers.Id, 0);
        await Until(() => carol.Position == 4 && customers.Position == 0);

        var support = customers.Favorites[2];
        // Moving Support into the team group must also remove it from customers; after it and
        // Carol are deleted, customers keeps only Emil and team its original three.
        await favorites.MoveFavoriteToAnotherGroupAsync(support.Id, team.Id, 4);
        await Until(() => team.Favorites.Any(f => f.Id == support.Id && f.Position == 4));
        Assert.DoesNotContain(customers.Favorites, f => f.Id == support.Id);
        await favorites.DeleteFavoriteAsync(support.Id);

        await favorites.DeleteFavoriteAsync(carol.Id);
        await Until(() => customers.Favorites.Count == 1 && team.Favorites.Count == 3);
        await favorites.DeleteFavoriteCategoryAsync(customers.Id);
        // Deleting the category must drop it from the group list.
        await WaitForAsync(groups, g => g.All(x => x.Id != customers.Id));
    }

    /// <summary>
    /// Met once the address book lists exactly these last names, in this order.
    /// </summary>
    private static Task Listed(IAddressBookService addressBook, params string[] lastNames) =>
        WaitForAsync(Live(addressBook.ConnectContacts()), c => c.Select(x => x.LastName).SequenceEqual(lastNames));

    /// <summary>
    /// Attributes are name, surname, company in this order; the company edit relies on company
    /// being index 2.
    /// </summary>
    private static OneHubContactBlock Summary(string firstName, string lastName, string company) => new("Summary", "summary",
    [
        new(OneHubContactDisplayType.Name, "name", firstName, "First name", []),
        new(OneHubContactDisplayType.Surname, "surname", lastName, "Last name", []),
        new(OneHubContactDisplayType.Company, "company", company, "Company", [])
    ]);
}
