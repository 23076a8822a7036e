/*
 * Resolves assemblies the runtime cannot find by loading them from this executable's embedded
 * manifest resources, caching each loaded assembly under its simple name in _libs.
 * CurrentDomain_AssemblyResolve has the AppDomain.AssemblyResolve handler signature: it returns a
 * cached assembly if present, otherwise finds a resource whose name ends with the requested name
 * plus ".dll", reads all its bytes and loads them. When no resource matches it returns null, so
 * resolution fails as it normally would.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

namespace InsurgenceLauncher.Core{
    public static class DLLs
    {
        private static Assembly assembly;
        public static Dictionary<string, Assembly> _libs = new Dictionary<string, Assembly>();

        public static List<string> dllList = new List<string>{"Newtonsoft.Json.dll",
                                                                "CSharpAnalytics.Net45.dll"
        };


        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
                // Parsing through AssemblyName drops version, culture and key token, so a full
                // name such as "Newtonsoft.Json, Version=..., Culture=neutral" becomes
                // "Newtonsoft.Json", the key used for the cache and the resource lookup.
                var dllName = new AssemblyName(args.Name).Name;

                if (_libs.ContainsKey(dllName))
                        return _libs[dllName];

                // The suffix match lets resource names carry a namespace prefix, e.g.
                // "SomeNamespace.Newtonsoft.Json.dll".
                var resourceName = DllResourceName(dllName + ".dll");
                if (resourceName == string.Empty)
                        return null;

                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    var buffer = new BinaryReader(stream).ReadBytes((int)stream.Length);
                    assembly = Assembly.Load(buffer);
                    _libs[dllName] = assembly;
                }

                return assembly;

            }

        private static string DllResourceName(string dllName)
        {
            var resourceName = string.Empty;
            foreach (var assemblyResourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                // The first resource name in the enumerated order that ends with the DLL name
                // wins.
                if (assemblyResourceName.EndsWith(dllName))
                {
                    resourceName = assemblyResourceName;
                    break;
                }
            }
            return resourceName;
        }




    }







}
