using System.Collections;
using System.IO;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace Dashboard.Tests
{
    // TuningViewModel is not tested here: it holds a ChartPlotter, a WPF control, and so does
    // not load under Mono.
    public class StartTests
    {
        [Fact]
        public void EmbeddedAssemblyLoaderHasNoSuchAssembly()
        {
            Assert.Null(EmbeddedAssemblyLoader.GetAssembly("NotEmbedded, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
        }

        /// <summary>
        /// App.xaml has no BAML, so WPF resolves its relative StartupUri from the application's
        /// root, lowercased and with the page's compiled extension.
        /// </summary>
        [Fact]
        public void StartupUriNamesACompiledPage()
        {
            string root = Path.GetFullPath(Path.Combine(typeof(StartTests).Assembly.Location, "../../../../../.."));
            string app = File.ReadAllText(Path.Combine(root, "Dashboard", "App.xaml"));
            string page = Path.ChangeExtension(Regex.Match(app, "StartupUri=\"([^\"]+)\"").Groups[1].Value, ".baml").ToLowerInvariant();

            bool found = false;
            using (Stream resources = typeof(DashboardViewModel).Assembly.GetManifestResourceStream("Dashboard.g.resources"))
            using (ResourceReader reader = new ResourceReader(resources))
            {
                IDictionaryEnumerator entries = reader.GetEnumerator();
                while (entries.MoveNext())
                    found |= (string)entries.Key == page;
            }
            Assert.True(found, page);
        }
    }
}
