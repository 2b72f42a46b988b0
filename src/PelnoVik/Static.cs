/*
 * When the assembly holding CLI defines no PelnoVik.MPLACE type, fetches PelnoVikMplace.dll as
 * bytes from MercatorResources.dll next to the running assembly and loads them into the process.
 */
using System.IO;
using System.Reflection;

namespace PelnoVik;

public static class Static
{
    public static void CleanPelnoVikMPLACE()
    {
        var dataBaseAssembly = typeof(CLI).Assembly;
        if (dataBaseAssembly.GetType("PelnoVik.MPLACE") == null)
        {
            var moduleFile = MercatorApi.Api.JustPath(Assembly.GetExecutingAssembly().Location) +
                             "MercatorResources.dll";
            // If the resource file is absent, nothing is loaded and no error is raised.
            if (!File.Exists(moduleFile)) return;
            var assembly = Assembly.LoadFrom(moduleFile);
            var main = assembly.CreateInstance("MercatorResources.MainResources", true);
            var resourcesMethod = main.GetType().GetMethod("Bytes");
            var stream = resourcesMethod.Invoke(main, ["PelnoVikMplace.dll"]) as byte[];
            if (stream != null)
            {
                // Load failures are swallowed, so the method returns normally whether or not the
                // load succeeded.
                try
                {
                    Assembly.Load(stream);
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
