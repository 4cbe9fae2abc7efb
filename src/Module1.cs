using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal static class Module1
{

    private static Dictionary<string, Assembly> assemblies;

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
        return null;
    }


}
