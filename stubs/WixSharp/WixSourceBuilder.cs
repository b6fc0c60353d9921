// Stand-in for WixSharp (not served here): writes a Project as WiX v3 source. Element and attribute
// names follow the public WiX v3 schema (wix.xsd) and its firewall extension.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace WixSharp
{
    internal class WixSourceBuilder
    {
        static readonly XNamespace Wix = "http://schemas.microsoft.com/wix/2006/wi";
        static readonly XNamespace Firewall = "http://schemas.microsoft.com/wix/FirewallExtension";

        readonly Project _project;
        readonly XElement _targetDir = new XElement("Directory", new XAttribute("Id", "TARGETDIR"), new XAttribute("Name", "SourceDir"));
        readonly Dictionary<Feature, List<string>> _components = new Dictionary<Feature, List<string>>();
        readonly HashSet<string> _fileIds = new HashSet<string>();

        public WixSourceBuilder(Project project)
        {
            _project = project;
        }

        /// <summary>The source, its elements still without namespace so that handlers can add plain ones.</summary>
        public XDocument Build()
        {
            var p = _project;
            var product = new XElement("Product",
                new XAttribute("Id", "*"),
                new XAttribute("Name", p.Name),
                new XAttribute("Language", "1033"),
                new XAttribute("Version", p.Version),
                Attr("Manufacturer", p.ControlPanelInfo.Manufacturer),
                Attr("UpgradeCode", p.UpgradeCode),
                new XElement("Package",
                    new XAttribute("InstallerVersion", "500"),
                    new XAttribute("Compressed", "yes"),
                    new XAttribute("InstallScope", p.InstallScope),
                    new XAttribute("InstallPrivileges", p.InstallPrivileges),
                    new XAttribute("Platform", p.Platform)));
            if (p.MajorUpgrade != null)
                product.Add(new XElement("MajorUpgrade", Attr("DowngradeErrorMessage", p.MajorUpgrade.DowngradeErrorMessage)));
            product.Add(p.Media.Select((m, i) => new XElement("Media",
                new XAttribute("Id", i + 1), new XAttribute("Cabinet", m.Cabinet), YesNo("EmbedCab", m.EmbedCab))));

            // Only MediaTemplate, Property and Dir items are written here (ManagedAction items are
            // handled below), and items of any other kind are passed over. WixSharp also compiles
            // other entity kinds given among a project's items, such as registry values and
            // environment variables.
            foreach (var item in p.Items)
            {
                if (item is MediaTemplate template)
                    product.Add(new XElement("MediaTemplate", YesNo("EmbedCab", template.EmbedCab)));
                else if (item is Property property)
                    product.Add(new XElement("Property", new XAttribute("Id", property.Name), new XAttribute("Value", property.Value)));
                else if (item is Dir dir)
                    AddDir(_targetDir, "TARGETDIR", dir);
            }
            AddRegKeys();
            product.Add(_targetDir);
            AddFeatures(product);
            AddActions(product, p.Items.OfType<ManagedAction>().ToList());

            if (p.LicenceFile != null)
            {
                product.Add(new XElement("WixVariable", new XAttribute("Id", "WixUILicenseRtf"), new XAttribute("Value", ToWixPath(p.LicenceFile))));
                product.Add(new XElement("UIRef", new XAttribute("Id", "WixUI_Minimal")));
            }
            return new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("Wix", product));
        }

        void AddDir(XElement parent, string parentId, Dir dir)
        {
            var names = dir.Name.Split(Extensions.Separators, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < names.Length; i++)
            {
                bool installDir = dir is InstallDir && i == names.Length - 1;
                parent = Directory(parent, installDir ? "INSTALLDIR" : null, parentId, names[i]);
                parentId = (string)parent.Attribute("Id");
            }
            AddItems(parent, parentId, dir.Items);
        }

        void AddItems(XElement dir, string dirId, IEnumerable<WixEntity> items)
        {
            foreach (var item in items)
            {
                if (item is Dir subDir)
                    AddDir(dir, dirId, subDir);
                else if (item is File file)
                    AddFile(dir, dirId, file);
                else if (item is Files files)
                    AddFiles(dir, dirId, files);
            }
        }

        /// <summary>Each matching file, its subfolder kept, in name order; the filter sees the path first.</summary>
        void AddFiles(XElement dir, string dirId, Files files)
        {
            var sourceDir = files.SourcePath.PathGetDirName();
            var mask = files.SourcePath.PathGetFileName();
            var pattern = new Regex("^" + Regex.Escape(mask == "*.*" ? "*" : mask).Replace(@"\*", ".*").Replace(@"\?", ".") + "$",
                RegexOptions.IgnoreCase);
            var localDir = ToLocalPath(sourceDir);
            foreach (var path in System.IO.Directory.GetFiles(localDir, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
            {
                if (!pattern.IsMatch(Path.GetFileName(path)))
                    continue;
                var relative = ToWixPath(path.Substring(localDir.Length).TrimStart(Extensions.Separators));
                var name = ToWixPath(sourceDir) + "\\" + relative;
                if (files.Filter != null && !files.Filter(name))
                    continue;

                var file = new File(files.Feature, name);
                files.OnProcess?.Invoke(file);

                var target = dir;
                var targetId = dirId;
                foreach (var subName in relative.PathGetDirName().Split(Extensions.Separators, StringSplitOptions.RemoveEmptyEntries))
                {
                    target = Directory(target, null, targetId, subName);
                    targetId = (string)target.Attribute("Id");
                }
                AddFile(target, targetId, file);
            }
        }

        void AddFile(XElement dir, string dirId, File file)
        {
            var source = ToWixPath(file.Name).TrimEnd('\\');
            var id = file.Id?.Value ?? UniqueFileId(source.PathGetFileName());
            _fileIds.Add(id);
            var element = new XElement("File", new XAttribute("Id", id), new XAttribute("Source", source), new XAttribute("KeyPath", "yes"));
            foreach (var typeLib in file.Items.OfType<TypeLib>())
            {
                element.Add(new XElement("TypeLib",
                    Attr("Id", typeLib.Id?.ToString("B").ToUpperInvariant()),
                    YesNo("Advertise", typeLib.Advertise),
                    Attr("Description", typeLib.Description),
                    new XAttribute("Language", typeLib.Language),
                    new XAttribute("MajorVersion", typeLib.MajorVersion),
                    new XAttribute("MinorVersion", typeLib.MinorVersion)));
            }
            for (int i = 0; i < file.FirewallExceptions.Length; i++)
            {
                var exception = file.FirewallExceptions[i];
                element.Add(new XElement(Firewall + "FirewallException",
                    new XAttribute("Id", $"Firewall.{id}.{i + 1}"),
                    new XAttribute("Name", exception.Name),
                    YesNo("IgnoreFailure", exception.IgnoreFailure),
                    new XAttribute("Profile", exception.Profile),
                    new XAttribute("Scope", exception.Scope)));
            }
            foreach (var shortcut in file.Shortcuts)
            {
                var folder = Directory(_targetDir, null, "TARGETDIR", shortcut.Location);
                element.Add(new XElement("Shortcut",
                    new XAttribute("Id", $"Shortcut.{id}.{folder.Attribute("Id").Value}"),
                    new XAttribute("Name", shortcut.Name),
                    new XAttribute("Directory", folder.Attribute("Id").Value),
                    new XAttribute("WorkingDirectory", dirId)));
            }

            var component = Component("Component." + id, "*", element);
            if (file.Condition != null)
                component.Add(new XElement("Condition", file.Condition.Value));
            dir.Add(component);
            Register(file.Feature, component);
        }

        void AddRegKeys()
        {
            int number = 0;
            foreach (var regKey in _project.RegKeys)
            {
                var root = regKey.Root == RegistryHive.LocalMachine ? "HKLM" : "HKCR";
                var key = new XElement("RegistryKey", new XAttribute("Root", root), new XAttribute("Key", regKey.Key),
                    regKey.Values.Length == 0 ? new XAttribute("ForceCreateOnInstall", "yes") : null);
                foreach (var value in regKey.Values)
                {
                    key.Add(new XElement("RegistryValue",
                        Attr("Name", value.Name),
                        new XAttribute("Value", Convert.ToString(value.Value, CultureInfo.InvariantCulture)),
                        new XAttribute("Type", value.Value is int ? "integer" : "string")));
                }
                // A component without a file keeps its GUID from its key, so each build gives the same one.
                var component = Component("Registry." + ++number, StableGuid(_project.UpgradeCode + root + regKey.Key), key);
                _targetDir.Add(component);
                Register(regKey.Feature, component);
            }
        }

        void AddFeatures(XElement product)
        {
            var roots = _components.Keys.Concat(new[] { _project.DefaultFeature }).Where(f => f != null)
                .Select(f => { while (f.Parent != null) f = f.Parent; return f; })
                .Distinct();
            product.Add(roots.Select(FeatureElement));
        }

        XElement FeatureElement(Feature feature)
        {
            return new XElement("Feature",
                new XAttribute("Id", feature.Id),
                new XAttribute("Title", feature.Name),
                Attr("Description", feature.Description),
                new XAttribute("Level", feature.IsEnabled ? 1 : 2),
                new XAttribute("Absent", feature.AllowChange ? "allow" : "disallow"),
                _components.TryGetValue(feature, out var ids) ? ids.Select(id => new XElement("ComponentRef", new XAttribute("Id", id))) : null,
                feature.Children.Select(FeatureElement));
        }

        static void AddActions(XElement product, List<ManagedAction> actions)
        {
            foreach (var assembly in actions.Select(a => a.AssemblyName).Distinct())
                product.Add(new XElement("Binary", new XAttribute("Id", ToId(assembly) + ".CA.dll"), new XAttribute("SourceFile", assembly + ".CA.dll")));
            foreach (var action in actions.GroupBy(a => a.MethodName).Select(g => g.First()))
            {
                product.Add(new XElement("CustomAction",
                    new XAttribute("Id", action.MethodName),
                    new XAttribute("BinaryKey", ToId(action.AssemblyName) + ".CA.dll"),
                    new XAttribute("DllEntry", action.MethodName),
                    new XAttribute("Return", action.Return),
                    new XAttribute("Execute", "immediate")));
            }
            foreach (var sequence in actions.GroupBy(a => a.Sequence))
            {
                product.Add(new XElement(sequence.Key.ToString(), sequence.Select(a =>
                    new XElement("Custom", new XAttribute("Action", a.MethodName), new XAttribute(a.When.ToString(), a.Step), a.Condition.Value))));
            }
        }

        /// <summary>The child directory of that name, made once; "%Name%" is the standard folder NameFolder.</summary>
        static XElement Directory(XElement parent, string id, string parentId, string name)
        {
            bool standard = name.StartsWith("%") && name.EndsWith("%");
            if (standard)
            {
                name = name.Trim('%');
                id = name.EndsWith("Folder") ? name : name + "Folder";
            }
            id = id ?? parentId + "." + ToId(name);
            var dir = parent.Elements("Directory").FirstOrDefault(d => (string)d.Attribute("Id") == id);
            if (dir == null)
                parent.Add(dir = new XElement("Directory", new XAttribute("Id", id), standard ? null : new XAttribute("Name", name)));
            return dir;
        }

        XElement Component(string id, string guid, XElement content)
        {
            return new XElement("Component", new XAttribute("Id", id), new XAttribute("Guid", guid),
                _project.Platform == Platform.x64 ? new XAttribute("Win64", "yes") : null, content);
        }

        void Register(Feature feature, XElement component)
        {
            feature = feature ?? _project.DefaultFeature;
            if (!_components.TryGetValue(feature, out var ids))
                _components[feature] = ids = new List<string>();
            ids.Add((string)component.Attribute("Id"));
        }

        string UniqueFileId(string fileName)
        {
            var id = ToId(fileName);
            for (int n = 2; _fileIds.Contains(id); n++)
                id = ToId(fileName) + "." + n;
            return id;
        }

        static string StableGuid(string text)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).ToString("B").ToUpperInvariant();
        }

        static XAttribute Attr(string name, object value)
        {
            return value == null || value as string == "" ? null : new XAttribute(name, value);
        }

        static XAttribute YesNo(string name, bool value)
        {
            return new XAttribute(name, value ? "yes" : "no");
        }

        /// <summary>Puts the plain elements into the WiX namespace, before the source is saved.</summary>
        internal static void SetWixNamespace(XDocument document)
        {
            foreach (var element in document.Root.DescendantsAndSelf().Where(e => e.Name.Namespace == XNamespace.None))
                element.Name = Wix + element.Name.LocalName;
            if (document.Descendants(Firewall + "FirewallException").Any())
                document.Root.Add(new XAttribute(XNamespace.Xmlns + "fire", Firewall));
        }

        /// <summary>A WiX identifier: letters, digits, '_' and '.', not starting with a digit or '.'.</summary>
        internal static string ToId(string text)
        {
            var id = new string(text.Select(c => c < 128 && (char.IsLetterOrDigit(c) || c == '.') ? c : '_').ToArray());
            return id.Length > 0 && (char.IsLetter(id[0]) || id[0] == '_') ? id : "_" + id;
        }

        /// <summary>A path of this machine, from one written with '\' or '/'.</summary>
        internal static string ToLocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>A path as the Windows WiX tools read it.</summary>
        static string ToWixPath(string path)
        {
            return path.Replace('/', '\\');
        }
    }
}
