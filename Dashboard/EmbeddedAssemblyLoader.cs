using System.IO;
using System.Linq;
using System.Reflection;

namespace Dashboard
{
    /// <summary>
    /// Loads library assemblies that are embedded in the executable as manifest resources named
    /// after the assembly ("...Name.dll").
    /// </summary>
    public static class EmbeddedAssemblyLoader
    {
        /// <summary>
        /// Returns null when no embedded assembly has the requested simple name.
        /// </summary>
        public static Assembly GetAssembly(string name)
        {
            Assembly executable = typeof(EmbeddedAssemblyLoader).Assembly;
            string fileName = new AssemblyName(name).Name + ".dll";
            string resource = executable.GetManifestResourceNames().FirstOrDefault(r => r == fileName || r.EndsWith("." + fileName));
            if (resource == null)
                return null;

            using (Stream stream = executable.GetManifestResourceStream(resource))
            using (MemoryStream bytes = new MemoryStream())
            {
                stream.CopyTo(bytes);
                return Assembly.Load(bytes.ToArray());
            }
        }
    }
}
