/*
 * Resolves assemblies the runtime cannot find, either from those already loaded in the current
 * AppDomain or from manifest resources of the executing assembly, which may be stored plain or
 * deflate-compressed. Attach hooks ResolveAssembly into AppDomain.AssemblyResolve. ResolveAssembly
 * first checks nullCache, then ReadExistingAssembly, then ReadFromEmbeddedResources.
 * ReadFromEmbeddedResources turns the request into a lowercase, culture-prefixed key, looks up the
 * resource name in assemblyNames, and adds symbols when symbolNames has the same key. A name with
 * no matching resource goes into nullCache, so later requests for it return null at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace Costura
{
    static class AssemblyLoader
    {
        /// <summary>
        /// Holds the names of requests that found no embedded resource; only the key is checked.
        /// Access is locked on the dictionary itself because resolve events can arrive on several
        /// threads.
        /// </summary>
        static readonly Dictionary<string, bool> nullCache = new Dictionary<string, bool>();

        /// <summary>
        /// Maps a lowercase short name, prefixed by the culture name when one is set, to a manifest
        /// resource name; a ".zip" suffix makes LoadStream decompress it.
        /// </summary>
        static readonly Dictionary<string, string> assemblyNames = new Dictionary<string, string>();
        /// <summary>
        /// Uses the same keys as assemblyNames; a match makes Assembly.Load receive the symbol
        /// bytes together with the assembly bytes.
        /// </summary>
        static readonly Dictionary<string, string> symbolNames = new Dictionary<string, string>();

        static AssemblyLoader()
        {
            assemblyNames.Add("sharpsnmplib.full", "costura.sharpsnmplib.full.dll.zip");
            assemblyNames.Add("sharpsnmplib.portable", "costura.sharpsnmplib.portable.dll.zip");
        }

        /// <summary>
        /// Maps a null culture to the same value as the invariant culture, whose Name is empty, so
        /// both compare as equal.
        /// </summary>
        static string CultureToString(CultureInfo culture)
        {
            if (culture == null)
            {
                return "";
            }
            return culture.Name;
        }

        static Assembly ReadExistingAssembly(AssemblyName name)
        {
            var currentDomain = AppDomain.CurrentDomain;
            var assemblies = currentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                var assemblyName = assembly.GetName();

                // Compares only name and culture, ignoring case, version and public key; a request
                // for "SharpSnmpLib.Full" with no culture matches a loaded "sharpsnmplib.full" of
                // any version.
                if (string.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) && string.Equals(CultureToString(assemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly;
                }
            }

            return null;
        }

    
        static void CopyTo(Stream source, Stream destination)
        {
            var array = new byte[81920];
            int count;
            // Read returns 0 only at end of stream, which ends the copy.
            while ((count = source.Read(array, 0, array.Length)) != 0)
            {
                destination.Write(array, 0, count);
            }
        }

        static Stream LoadStream(string fullname)
        {
            var current = Assembly.GetExecutingAssembly();

            // The ".zip" resources hold raw deflate data and are inflated into a MemoryStream
            // rewound to 0 so callers can use Length. The using blocks dispose the resource and
            // deflate streams, but the returned memory stream stays open for the caller.
            if (fullname.EndsWith(".zip"))
            {
                using (var stream = current.GetManifestResourceStream(fullname))
                { 
                    using (var deflateStream = new DeflateStream(stream, CompressionMode.Decompress))
                    {
                        var memStream = new MemoryStream();
                        CopyTo(deflateStream, memStream);
                        memStream.Position = 0;

                        return memStream;
                    }
                 }
            }

            

            return current.GetManifestResourceStream(fullname);
        }

        static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string resourceName;
            // A missing key yields null, which ReadFromEmbeddedResources treats as "not embedded".
            if (resourceNames.TryGetValue(name, out resourceName))
            {
                return LoadStream(resourceName);
            }

            return null;
        }

        static byte[] ReadStream(Stream stream)
        {
            // Sizes the buffer from Length, so the stream must know its length, as the
            // MemoryStream and manifest resource streams here do.
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            var assemblyShortName = requestedAssemblyName.Name.ToLowerInvariant();

            // Builds the key; for example, "SharpSnmpLib.Full" with culture de-DE becomes
            // "de-DE.sharpsnmplib.full", and with no culture it becomes "sharpsnmplib.full", the
            // first registered key. The culture part keeps its case.
            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                assemblyShortName = string.Format("{0}.{1}", requestedAssemblyName.CultureInfo.Name, assemblyShortName);
            }

            byte[] assemblyData;
            using (var assemblyStream = LoadStream(assemblyNames, assemblyShortName))
            {
                if (assemblyStream == null)
                {
                    return null;
                }

                assemblyData = ReadStream(assemblyStream);
            }

            // Symbols are optional; without them the assembly is loaded from its bytes alone.
            using (var symbolsStream = LoadStream(symbolNames, assemblyShortName))
            {
                if (symbolsStream != null)
                {
                    var symbolsData = ReadStream(symbolsStream);
                    return Assembly.Load(assemblyData, symbolsData);
                }

                return Assembly.Load(assemblyData);
            }
        }

        public static Assembly ResolveAssembly(string assemblyName)
        {
            lock (nullCache)
            {
                // A name that failed before returns null without a fresh resource search.
                if (nullCache.ContainsKey(assemblyName))
                {
                    return null;
                }
            }

            var requestedAssemblyName = new AssemblyName(assemblyName);

            var existingAssembly = ReadExistingAssembly(requestedAssemblyName);
            if (existingAssembly != null)
            {
                return existingAssembly;
            }

            var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, requestedAssemblyName);
            if (assembly == null)
            {
                lock (nullCache)
                {
                    nullCache[assemblyName] = true;
                }

                // Runs after caching the failure. Only a name whose Flags equal exactly
                // Retargetable falls back to a normal load by name.
                if (requestedAssemblyName.Flags == AssemblyNameFlags.Retargetable)
                {
                    assembly = Assembly.Load(requestedAssemblyName);
                }
            }

            return assembly;
        }

        public static void Attach()
        {
            var currentDomain = AppDomain.CurrentDomain;

            // Resolution works only after this call, and each call adds another handler.
            currentDomain.AssemblyResolve += (sender, e) => ResolveAssembly(e.Name);
        }
    }
}
