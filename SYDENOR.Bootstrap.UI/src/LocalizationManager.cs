/*
 * Decides the language of the interface. The static constructor scans the application folder once
 * for satellite resource folders and builds SupportedCultures from them. InitializeCulture maps
 * the current UI language to German, French or English and falls back to English when that culture
 * has no satellite folder. It then applies the culture to the resource class and the current
 * thread, and refreshes the XAML data provider so bound text is read again.
 */
using SYDENOR.Bootstrap.UI.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace SYDENOR.Bootstrap.UI
{
    public class LocalizationManager
    {
        private static readonly bool FoundCultures;
        private static ObjectDataProvider _resourceProvider;

        public static List<CultureInfo> SupportedCultures { get; }

        private static ObjectDataProvider ResourceProvider
        {
            // Looked up lazily in the application's resources and cached once found. It stays null
            // while there is no current Application, and the null-conditional in InitializeCulture
            // allows for that.
            get { return _resourceProvider ??= (ObjectDataProvider)Application.Current?.FindResource("LocalizationResource") ; }
        }

        static LocalizationManager()
        {
            SupportedCultures = new List<CultureInfo>();

            if (FoundCultures)
            {
                return;
            }

            foreach (var directory in Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory))
            {
                try
                {
                    var directoryInfo = new DirectoryInfo(directory);
                    // For a folder name that is not a culture name this throws
                    // CultureNotFoundException, an ArgumentException, which the catch below skips.
                    var cultureInfo = CultureInfo.GetCultureInfo(directoryInfo.Name);

                    // If the satellite directory does not have resources.dll then we know that it is not for our project
                    if (directoryInfo.GetFiles(Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location) + ".resources.dll").Length != 0)
                    {
                        SupportedCultures.Add(cultureInfo);
                    }
                }
                catch (ArgumentException e)
                {
                    // swallow because this is expected if the directory
                    // name is not valid culture info name
                }
            }

            FoundCultures = true;
        }

        public static void InitializeCulture()
        {
            // Example: a UI culture of de-CH gives "de", which is kept if a de satellite folder
            // was found; ja-JP gives "en".
            var cultureInfo = new CultureInfo(GetDefaultLanguageCode());

            LocalizationResource.Culture = ValidateCulture(cultureInfo);
            Thread.CurrentThread.CurrentUICulture = ValidateCulture(cultureInfo);
            Thread.CurrentThread.CurrentCulture = ValidateCulture(cultureInfo);

            // Bindings to the provider read their strings again using the culture just set.
            ResourceProvider?.Refresh();
        }

        public static LocalizationResource GetLocalizationResource()
        {
            return new LocalizationResource();
        }

        private static string GetDefaultLanguageCode()
        {
            var language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            return language is "de" or "fr" ? language : "en";
        }

        private static CultureInfo ValidateCulture(CultureInfo cultureInfo)
        {
            return SupportedCultures.Contains(cultureInfo) ? cultureInfo : new CultureInfo("en");
        }
    }
}
