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
    }
}
