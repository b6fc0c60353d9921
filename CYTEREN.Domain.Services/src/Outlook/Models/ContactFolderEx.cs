/*
 * Wraps a Graph contact folder with its Id, a display name and a preferred flag that reports each
 * real change through an observable. The two-argument constructor builds a nested name such as
 * "Work / Clients" from the parent and child names. The flag always starts false and that starting
 * value is never published. The subject keeps every value, so a late subscriber replays each
 * change in order.
 */
using System;



using System.Reactive.Linq;

using System.Reactive.Subjects;



using Microsoft.Graph.Models;



namespace CYTEREN.Domain.Services.Outlook.Models

{
    public class ContactFolderEx

    {

        #region PROPS

        public IObservable<bool> IsPreferredChanged => _isPreferredChanged;

        /// <summary>
        /// Unbounded replay: each subscriber receives every earlier change to the flag, not just
        /// the latest one.
        /// </summary>
        private readonly ReplaySubject<bool> _isPreferredChanged = new ReplaySubject<bool>();



        /// <summary>

        /// Id.

        /// </summary>

        public string Id { get; }



        /// <summary>

        /// DisplayName.

        /// </summary>

        public string DisplayName { get; }







        /// <summary>

        /// IsPreferred.

        /// </summary>

        public bool IsPreferred { get; private set; }



        #endregion



        #region METHODS



        /// <summary>

        /// ContactFolderEx.

        /// </summary>

        /// <param name="contactFolder">contactFolder.</param>

        public ContactFolderEx(ContactFolder contactFolder)

        {

            Id = contactFolder.Id;

            DisplayName = contactFolder.DisplayName;

            IsPreferred = false;

        }



        public ContactFolderEx(ContactFolder contactFolder, string parentName)

        {

            Id = contactFolder.Id;

            DisplayName = parentName + " / " + contactFolder.DisplayName;

            IsPreferred = false;

        }



        /// <summary>

        /// SetIsPreferred.

        /// </summary>

        /// <param name="isPreferred">isPreferred.</param>

        public void SetIsPreferred(bool isPreferred)

        {

            // Setting the current value again publishes nothing.
            if (isPreferred == this.IsPreferred) return;

            this.IsPreferred = isPreferred;

            _isPreferredChanged.OnNext(isPreferred);

        }



        #endregion

    }

}
