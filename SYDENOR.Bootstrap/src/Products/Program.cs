/*
 * Builds the three installer packages in order and provides the signing step that their projects
 * call after WiX source generation. If one Build call throws, the later packages are not built;
 * otherwise Main returns 0.
 */
using System;
using System.IO;
using WixSharp;
using WixSharp.CommonTasks;
using SYDENOR.Bootstrap.Shared;
using SYDENOR.Bootstrap.Shared.Model;
using File = System.IO.File;

namespace SYDENOR.Bootstrap.Products
{
    public static class Program
    {
        public static int Main()
        {
            AppProduct.Build();
            FaxPrinterProduct.Build();
            OutlookAddInProduct.Build();
            return 0;
        }

        internal static void SignCustomActionAssembly()
        {
            // The packed custom action assembly is looked for under this literal file name in the
            // current working directory.
            var file = Path.Combine(Environment.CurrentDirectory, "%this%.CA.dll");
            if (!File.Exists(file))
            {
                // File does not exist, nothing to sign
                return;
            }

            Console.WriteLine($"Signing custom action assembly: {file}");

            var tool = new ExternalTool
            {
                WellKnownLocations = @"..\..\solvaria.buildtools\sign",
                ExePath = "bettersigntool.exe",
                Arguments = $"-I \"{file}\"",
            };
            // A signing failure only prints a warning, so the MSI build continues with the
            // unsigned assembly.
            try
            {
                Console.WriteLine(tool.GetConsoleRunOutput());
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Warning: Failed to sign custom action assembly: {ex.Message}");
            }
        }
    }

}
