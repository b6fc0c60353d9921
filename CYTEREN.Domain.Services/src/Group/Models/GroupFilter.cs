/*
 * Describes a group filter option that is compared by group id and mailbox flag and can be written
 * to and read from XML. Two shared instances, All and Own, are built once with localized names and
 * marked default, and GetDefault hands out the list holding them. After reading, either reserved
 * id gets the current localized name, whatever name was serialized.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Group.Models
{
    [Serializable]
    public class GroupFilter : IEquatable<GroupFilter>, IXmlSerializable
    {
        public const string GroupIdDefaultAll = "";

        public const string GroupIdDefaultOwn = "NON_GROUP";

        /// <summary>
        /// Built once in the static constructor; GetDefault returns this same list instance to
        /// every caller, so a change made through it is seen by all.
        /// </summary>
        private static readonly List<GroupFilter> Default;

        public static GroupFilter All { get; }

        public static GroupFilter Own { get; }

        public string GroupId { get; set; }

        public string GroupName { get; set; }

        public bool IsMailbox { get; set; }

        public bool IsDefault { get; set; }

        static GroupFilter()
        {
            All = new GroupFilter(GroupIdDefaultAll, LocalizationResource.CommonAll, isDefault: true);
            Own = new GroupFilter(GroupIdDefaultOwn, LocalizationResource.CommonOwn, isDefault: true);
            Default = [All, Own];
        }

        /// <summary>
        /// Leaves every property at its default, for callers such as XmlSerializer that create the
        /// instance first and then call ReadXml.
        /// </summary>
        public GroupFilter() { }

        public GroupFilter(string groupId, string groupName, bool isMailbox = false, bool isDefault = false)
        {
            GroupId = groupId;
            GroupName = groupName;
            IsMailbox = isMailbox;
            IsDefault = isDefault;
        }

        public static List<GroupFilter> GetDefault()
        {
            return Default;
        }

        public override bool Equals(object? obj)
        {
            return obj is GroupFilter filter && Equals(filter);
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields Equals compares, so filters differing only in GroupName
            // or IsDefault count as equal.
            return HashCode.Combine(GroupId, IsMailbox);
        }

        public bool Equals(GroupFilter? other)
        {
            // With a null other, IsMailbox is compared with a null bool?, which is false, so a
            // null argument never equals, even when GroupId is null.
            return GroupId == other?.GroupId && IsMailbox == other?.IsMailbox;
        }

        // Serialization

        public XmlSchema? GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            reader.ReadStartElement(nameof(GroupFilter));

            // Each ReadElementContentAsString or Skip consumes a whole child including its end
            // tag, so the first EndElement reached closes GroupFilter; other nodes are stepped
            // over with Read.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case nameof(GroupId):
                            GroupId = reader.ReadElementContentAsString();
                            break;

                        case nameof(GroupName):
                            GroupName = reader.ReadElementContentAsString();
                            break;

                        case nameof(IsMailbox):
                            // A value that does not parse as a bool leaves IsMailbox unchanged,
                            // false on a fresh instance.
                            if (bool.TryParse(reader.ReadElementContentAsString(), out var isMailbox))
                            {
                                IsMailbox = isMailbox;
                            }
                            break;

                        case nameof(IsDefault):
                            if (bool.TryParse(reader.ReadElementContentAsString(), out var isDefault))
                            {
                                IsDefault = isDefault;
                            }
                            break;

                        default:
                            reader.Skip();
                            break;
                    }
                }
                else
                {
                    reader.Read();
                }
            }

            reader.ReadEndElement();

            // A stored Own entry comes back named LocalizationResource.CommonOwn with IsDefault
            // true, whatever name or IsDefault the XML held.
            switch (GroupId)
            {
                case GroupIdDefaultAll:
                    GroupName = LocalizationResource.CommonAll;
                    IsDefault = true;
                    break;
                case GroupIdDefaultOwn:
                    GroupName = LocalizationResource.CommonOwn;
                    IsDefault = true;
                    break;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString(nameof(GroupId), GroupId);
            writer.WriteElementString(nameof(GroupName), GroupName);
            writer.WriteElementString(nameof(IsMailbox), IsMailbox.ToString());
            writer.WriteElementString(nameof(IsDefault), IsDefault.ToString());
        }
        
        // Operators

        #pragma warning disable CA2225
        public static bool operator ==(GroupFilter left, GroupFilter right)
        {
            // A null left is handled here because Equals cannot be called on it; otherwise the
            // instance Equals decides.
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(GroupFilter left, GroupFilter right)
        {
            return !(left == right);
        }
        #pragma warning restore CA2225
    }
}
