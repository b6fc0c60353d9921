// Stand-in for WixSharp (not served here): the entities 005's packages are built from, written from
// their callers. WixSourceBuilder turns them into WiX v3 source.
using System;
using System.Collections.Generic;

namespace WixSharp
{
    /// <summary>Anything a Project, Dir or File is built from.</summary>
    public abstract class WixEntity
    {
    }

    /// <summary>An explicit WiX identifier, e.g. for a file that registry values name as [#Id].</summary>
    public class Id
    {
        public Id(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    /// <summary>A Windows Installer condition expression.</summary>
    public class Condition
    {
        public static readonly Condition Always = new Condition("1");

        public Condition(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public class Feature : WixEntity
    {
        public Feature(string name, bool isEnabled, bool allowChange)
            : this(name, null, isEnabled, allowChange)
        {
        }

        public Feature(string name, string description, bool isEnabled, bool allowChange)
        {
            Name = name;
            Description = description;
            IsEnabled = isEnabled;
            AllowChange = allowChange;
        }

        public string Name { get; }
        public string Description { get; }
        /// <summary>Installed by default (Level 1); otherwise only when chosen (Level 2).</summary>
        public bool IsEnabled { get; }
        /// <summary>False: the feature cannot be left out (Absent="disallow").</summary>
        public bool AllowChange { get; }
        public Feature Parent { get; private set; }
        public List<Feature> Children { get; } = new List<Feature>();
        /// <summary>The WiX identifier, made from the name.</summary>
        public string Id => WixSourceBuilder.ToId(Name);

        public void Add(params Feature[] features)
        {
            foreach (var feature in features)
            {
                feature.Parent = this;
                Children.Add(feature);
            }
        }
    }

    public class Property : WixEntity
    {
        public Property(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }

    public class MediaTemplate : WixEntity
    {
        public bool EmbedCab { get; set; }
    }

    /// <summary>The cabinet a new Project holds unless its Media list is cleared for a MediaTemplate.</summary>
    public class Media : WixEntity
    {
        public string Cabinet { get; set; } = "Cabinet.cab";
        public bool EmbedCab { get; set; } = true;
    }

    /// <summary>A target directory: a path of one or more names; "%Name%" is a standard folder.</summary>
    public class Dir : WixEntity
    {
        public Dir(string path, params WixEntity[] items)
        {
            Name = path;
            Items = new List<WixEntity>(items);
        }

        public string Name { get; }
        public List<WixEntity> Items { get; }
    }

    /// <summary>The directory whose last part is INSTALLDIR.</summary>
    public class InstallDir : Dir
    {
        public InstallDir(string path, params WixEntity[] items)
            : base(path, items)
        {
        }
    }

    /// <summary>One source file; Name is its path as written into the WiX source.</summary>
    public class File : WixEntity
    {
        public File(Feature feature, string sourcePath, params WixEntity[] items)
        {
            Feature = feature;
            Name = sourcePath;
            Items = new List<WixEntity>(items);
        }

        public string Name { get; set; }
        public Feature Feature { get; set; }
        public Id Id { get; set; }
        /// <summary>Installs the file only where the condition holds.</summary>
        public Condition Condition { get; set; }
        public FirewallException[] FirewallExceptions { get; set; } = new FirewallException[0];
        public FileShortcut[] Shortcuts { get; set; } = new FileShortcut[0];
        public List<WixEntity> Items { get; }
    }

    /// <summary>
    /// The files matching a wildcard in a source folder and its subfolders (kept as subdirectories),
    /// less those the filter rejects; OnProcess sees each before it is added.
    /// </summary>
    public class Files : WixEntity
    {
        public Files(Feature feature, string sourcePath, Predicate<string> filter = null)
        {
            Feature = feature;
            SourcePath = sourcePath;
            Filter = filter;
        }

        public Feature Feature { get; }
        public string SourcePath { get; }
        public Predicate<string> Filter { get; }
        public Action<File> OnProcess { get; set; }
    }

    public class TypeLib : WixEntity
    {
        public Guid? Id { get; set; }
        public bool Advertise { get; set; }
        public string Description { get; set; }
        public int Language { get; set; }
        public int MajorVersion { get; set; }
        public int MinorVersion { get; set; }
    }

    public enum FirewallExceptionProfile
    {
        all
    }

    public enum FirewallExceptionScope
    {
        any
    }

    /// <summary>Lets the file's program through the Windows firewall (WiX firewall extension).</summary>
    public class FirewallException : WixEntity
    {
        public string Name { get; set; }
        public bool IgnoreFailure { get; set; }
        public FirewallExceptionProfile Profile { get; set; }
        public FirewallExceptionScope Scope { get; set; }
    }

    /// <summary>A shortcut to the file in a standard folder such as "%Desktop%".</summary>
    public class FileShortcut : WixEntity
    {
        public FileShortcut(string name, string location)
        {
            Name = name;
            Location = location;
        }

        public string Name { get; }
        public string Location { get; }
    }

    public enum RegistryHive
    {
        LocalMachine,
        ClassesRoot
    }

    public class RegValue : WixEntity
    {
        /// <summary>An empty name is the key's default value; an int is written as an integer.</summary>
        public RegValue(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }

    /// <summary>A registry key with its values; a key without values is created empty.</summary>
    public class RegKey : WixEntity
    {
        public RegKey(Feature feature, RegistryHive root, string key, params RegValue[] values)
        {
            Feature = feature;
            Root = root;
            Key = key;
            Values = values;
        }

        public Feature Feature { get; }
        public RegistryHive Root { get; }
        public string Key { get; }
        public RegValue[] Values { get; }
    }

    public class MajorUpgrade
    {
        public string DowngradeErrorMessage { get; set; }
    }

    public class ControlPanelInfo
    {
        public string Manufacturer { get; set; }
    }

    public enum InstallScope
    {
        perMachine
    }

    public enum InstallPrivileges
    {
        elevated
    }

    public enum Platform
    {
        x64
    }
}
