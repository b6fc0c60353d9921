/*
 * Holds one group membership's id, name and three flags, and exposes the name and each flag as an
 * observable of changes. The internal constructor pushes the starting flags, and the internal Set
 * methods update a property and push only when the value actually differs. Assigning the public
 * properties directly changes the value without emitting anything.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CYTEREN.Domain.Services.Group.Models
{
    public class OneHubGroupMembership
    {
        /// <summary>
        /// A replay buffer of one means a late subscriber immediately receives the latest value,
        /// such as the one pushed from the constructor.
        /// </summary>
        private readonly ReplaySubject<string?> _nameChanged = new(1);

        private readonly ReplaySubject<bool> _isLoggedOnChanged = new(1);

        private readonly ReplaySubject<bool> _visibleChanged = new(1);

        private readonly ReplaySubject<bool> _readOnlyChanged = new(1);

        public IObservable<string?> NameChanged => _nameChanged.AsObservable();

        public IObservable<bool> IsLoggedOnChanged => _isLoggedOnChanged.AsObservable();

        public IObservable<bool> VisibleChanged => _visibleChanged.AsObservable();

        public IObservable<bool> ReadOnlyChanged => _readOnlyChanged.AsObservable();

        public string? Id { get; set; }

        public string? Name { get; set; }

        public bool IsLoggedOn { get; set; }

        public bool Visible { get; set; }

        public bool ReadOnly { get; set; }

        /// <summary>
        /// The flags are assigned and pushed directly, so their initial state is emitted even when
        /// it equals the default false.
        /// </summary>
        internal OneHubGroupMembership(string? id, string? name, bool isLoggedOn, bool visible, bool readOnly)
        {
            Id = id;
            // SetName compares with Name, still null here, so a null name emits nothing and
            // NameChanged stays silent until a non-null name is set.
            SetName(name);
            IsLoggedOn = isLoggedOn;
            _isLoggedOnChanged.OnNext(isLoggedOn);
            Visible = visible;
            _visibleChanged.OnNext(visible);
            ReadOnly = readOnly;
            _readOnlyChanged.OnNext(readOnly);
        }

        internal void SetName(string? name)
        {
            // Unchanged values return early, so repeated calls with the same name produce no
            // duplicate notification.
            if (name == Name)
            {
                return;
            }

            Name = name;
            _nameChanged.OnNext(name);
        }

        internal void SetIsLoggedOn(bool isLoggedOn)
        {
            if (isLoggedOn == IsLoggedOn)
            {
                return;
            }

            IsLoggedOn = isLoggedOn;
            _isLoggedOnChanged.OnNext(isLoggedOn);
        }

        internal void SetVisible(bool visible)
        {
            if (visible == Visible)
            {
                return;
            }

            Visible = visible;
            _visibleChanged.OnNext(visible);
        }

        internal void SetReadOnly(bool readOnly)
        {
            if (readOnly == ReadOnly)
            {
                return;
            }

            ReadOnly = readOnly;
            _readOnlyChanged.OnNext(readOnly);
        }
    }
}
