// Stand-in for jxmpp (org.jxmpp.jid, .impl, .parts): XMPP addresses (local@domain/resource) as 004 builds, reads and
// compares them. Local part and domain are compared in lower case, the resource as given.
using org.jxmpp.jid.parts;

namespace org.jxmpp.jid
{
    public interface Jid : IComparable
    {
        BareJid asBareJid();

        /// <summary>local@domain, or null for a server address.</summary>
        EntityBareJid asEntityBareJidIfPossible();

        /// <summary>local@domain/resource, or null without a local part or a resource.</summary>
        EntityFullJid asEntityFullJidIfPossible();

        bool hasResource();

        Resourcepart getResourceOrEmpty();

        Domainpart getDomain();

        string toString();
    }

    public interface BareJid : Jid;

    public interface EntityJid : Jid;

    public interface EntityBareJid : EntityJid, BareJid
    {
        string asEntityBareJidString();
    }

    public interface EntityFullJid : EntityJid;

    public interface DomainBareJid : BareJid;
}

namespace org.jxmpp.jid.parts
{
    public sealed class Resourcepart
    {
        private readonly string _value;

        private Resourcepart(string value) => _value = value;

        internal static readonly Resourcepart Empty = new(string.Empty);

        /// <summary>
        /// Only an empty value is refused here; jxmpp also runs the resource through stringprep and
        /// a length check before accepting it.
        /// </summary>
        public static Resourcepart from(string resource) => string.IsNullOrEmpty(resource)
            ? throw new stringprep.XmppStringprepException(resource, "Resourcepart must not be empty")
            : new Resourcepart(resource);

        public override string ToString() => _value;
    }

    public sealed class Domainpart(string domain)
    {
        public override string ToString() => domain;
    }
}

namespace org.jxmpp.stringprep
{
    public class XmppStringprepException(string input, string message) : java.lang.Exception($"{message}: '{input}'");
}

namespace org.jxmpp.jid.impl
{
    public static class JidCreate
    {
        /// <summary>The bare part of the address; a resource in it is dropped.</summary>
        public static BareJid bareFrom(string jid) => Parse(jid).asBareJid();

        public static BareJid bareFromOrNull(string jid)
        {
            try
            {
                return bareFrom(jid);
            }
            catch (stringprep.XmppStringprepException)
            {
                return null;
            }
        }

        public static EntityBareJid entityBareFrom(string jid) =>
            Parse(jid).asEntityBareJidIfPossible() ?? throw new stringprep.XmppStringprepException(jid, "No local part");

        public static EntityFullJid fullFrom(string jid) =>
            Parse(jid).asEntityFullJidIfPossible() ?? throw new stringprep.XmppStringprepException(jid, "Not a full JID");

        /// <summary>Splits local@domain/resource; null for a missing or empty address (stanza attributes).</summary>
        internal static Jid FromOrNull(string jid) => string.IsNullOrEmpty(jid) ? null : Parse(jid);

        private static AddressJid Parse(string jid)
        {
            if (string.IsNullOrEmpty(jid))
            {
                throw new stringprep.XmppStringprepException(jid, "JID must not be empty");
            }

            int slash = jid.IndexOf('/');
            string address = slash < 0 ? jid : jid[..slash];
            string resource = slash < 0 ? null : jid[(slash + 1)..];
            int at = address.IndexOf('@');
            string local = at < 0 ? null : address[..at];
            string domain = address[(at + 1)..].TrimEnd('.');
            // Only an empty domain, local part or resource is rejected, and the local part and
            // domain are only passed through ToLowerInvariant. jxmpp also applies stringprep, so
            // characters it forbids and over-long parts throw there but pass here.
            if (domain.Length == 0 || local?.Length == 0 || resource?.Length == 0)
            {
                throw new stringprep.XmppStringprepException(jid, "Malformed JID");
            }

            return AddressJid.Create(local?.ToLowerInvariant(), domain.ToLowerInvariant(), resource);
        }
    }

    /// <summary>One address; the interfaces it shows depend on which parts it has.</summary>
    internal abstract class AddressJid(string local, string domain, string resource) : Jid
    {
        internal static AddressJid Create(string local, string domain, string resource) =>
            resource != null ? new Full(local, domain, resource)
            : local != null ? new EntityBare(local, domain)
            : new DomainBare(domain);

        public BareJid asBareJid() => (BareJid)Create(local, domain, null);

        public EntityBareJid asEntityBareJidIfPossible() => local == null ? null : (EntityBareJid)Create(local, domain, null);

        public EntityFullJid asEntityFullJidIfPossible() => local != null && resource != null ? (EntityFullJid)this : null;

        public bool hasResource() => resource != null;

        public Resourcepart getResourceOrEmpty() => resource == null ? Resourcepart.Empty : Resourcepart.from(resource);

        public Domainpart getDomain() => new(domain);

        public string toString() => (local == null ? "" : local + "@") + domain + (resource == null ? "" : "/" + resource);

        public override string ToString() => toString();

        public override bool Equals(object obj) => obj is AddressJid other && other.toString() == toString();

        public override int GetHashCode() => toString().GetHashCode();

        public int CompareTo(object obj) => string.CompareOrdinal(toString(), (obj as Jid)?.toString());

        private sealed class EntityBare(string local, string domain) : AddressJid(local, domain, null), EntityBareJid
        {
            public string asEntityBareJidString() => toString();
        }

        private sealed class DomainBare(string domain) : AddressJid(null, domain, null), DomainBareJid;

        /// <summary>With a resource; a server address with a resource is held the same way.</summary>
        private sealed class Full(string local, string domain, string resource) : AddressJid(local, domain, resource), EntityFullJid;
    }
}
