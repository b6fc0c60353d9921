/*
 * Records the contacts Office places in a subscription and marks each UcOfficeContact through
 * AddSubscription and RemoveSubscription. UcOfficeContactManager reads that through IsSubscribed
 * when deciding what to evict. Subscribe and Unsubscribe only store the requested refresh
 * settings.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Uc;

namespace SolvaRia.IMProvider
{
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class UcOfficeContactSubscription : ContactSubscription
	{
		public ContactSubscriptionRefreshRate LastSubscribedRefreshRate { get; private set; }
		public ContactInformationType[] LastSubscribedContactInformation { get; private set; }
		/// <summary>
		/// Each read returns a new array copy of the current list.
		/// </summary>
		public Contact[] Contacts => _contacts.ToArray();

		private List<Contact> _contacts;

		#region constructor
		internal UcOfficeContactSubscription()
		{
			_contacts = new List<Microsoft.Office.Uc.Contact>();
		}
		#endregion constructor

		#region overrides
		public void Subscribe(ContactSubscriptionRefreshRate subscriptionFreshness,
			ContactInformationType[] contactInformationTypes)
		{
			// just save this state
			LastSubscribedRefreshRate = subscriptionFreshness;
			LastSubscribedContactInformation = contactInformationTypes;
		}

		public void Unsubscribe()
		{
			// Only the rate is reset; the contact list and each contact's subscription marking are
			// left as they were.
			LastSubscribedRefreshRate = ContactSubscriptionRefreshRate.ucSubscriptionFreshnessNone;
		}

		public void AddContact(Contact contact)
		{
			_contacts.Add(contact);
			if (contact is UcOfficeContact officeContact)
			{
				// Adding the same contact twice lists it twice and calls AddSubscription twice.
				officeContact.AddSubscription();
			}
		}

		public void RemoveContact(Contact contact)
		{
			// Contacts not in the list are ignored; only the first occurrence is removed.
			if (!_contacts.Remove(contact))
			{
				return;
			}

			// RemoveSubscription is called only while the contact still reports IsSubscribed.
			if (contact is UcOfficeContact officeContact && officeContact.IsSubscribed)
			{
				officeContact.RemoveSubscription();
			}
		}

		public void AddContactByUri(string contactUri)
		{
			throw new System.NotImplementedException();
		}

		public void AddContacts(Contact[] contacts)
		{
			foreach (Contact contact in contacts)
			{
				AddContact(contact);

				// A contact of another type skips the rest of this iteration; later contacts in
				// the array are still added.
				if (contact is not UcOfficeContact officeContact)
				{
					continue;
				}

				officeContact.AddSubscription();
			}
		}
		#endregion
	}
}
