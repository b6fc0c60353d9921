/*
 * Publishes contacts as a change-set stream; Load takes a filter and a reload flag.
 */
using DynamicData;
using CYTEREN.Domain.Services.Contact.Models;

namespace CYTEREN.Domain.Services.Contact;

public interface IAddressBookService : IDisposable
{
    IObservable<IChangeSet<OneHubContact>> ConnectContacts();

    void Load(AddressBookFilter addressBookFilter, bool reload);
}
