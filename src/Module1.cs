/*
 * Loads dependency assemblies that are embedded as manifest resources, whenever normal binding
 * fails to find them. A module initializer registers the resolve handler before other code in this
 * assembly runs. Each loaded assembly is cached by resource name, so repeat requests reuse it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal static class Module1
{

    private static Dictionary<string, Assembly> assemblies;

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Initialize()
    {
        assemblies = new Dictionary<string, Assembly>();
        AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
    }

    private static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
    {
        string resourceName = "Vitevic.EmbeddedAssembly." + new AssemblyName(args.Name).Name + ".dll";
        if (assemblies.ContainsKey(resourceName))
        {
            return assemblies[resourceName];
        }
        Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
        try
        {
            if (stream != null)
            {
                byte[] content = new byte[stream.Length];
                stream.Read(content, 0, content.Length);
                Assembly asm = Assembly.Load(content);
                assemblies[resourceName] = asm;
                return asm;
            }
        }
        finally
        {
            if (stream != null) stream.Dispose();
        }
        // Returning null tells the runtime that this handler cannot supply the assembly.
        return null;
    }


}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Defines the attribute by the name the compiler recognizes, so Initialize runs when the
    /// module loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
