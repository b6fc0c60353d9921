/*
 * Holds two string-to-string dictionaries, metadata and elements, assigned only within the
 * assembly.
 */
using System.Collections.Generic;

namespace JabraSDK
{
    public class NamedAsset : INamedAsset
    {
        public Dictionary<string, string> AssetMetaData { get; internal set; }

        public Dictionary<string, string> AssetElement { get; internal set; }
    }
}
