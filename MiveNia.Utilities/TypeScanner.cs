/*
 * Discovers types in the application folder's assemblies by loading each candidate file and
 * reflecting over its types, and returns the matches ordered by a priority key. The candidate file
 * list is built once, on the first read of FileNames. The Find overloads feed a file pass, which
 * reuses loaded assemblies or loads new ones, and then an assembly pass that applies the
 * attribute, base-type and name rules. CachedFind wraps Find with a lock-guarded static cache of
 * type handles, and its generic overloads index those handles by strings read from each type's
 * attribute. Load failures are remembered in static bags and skipped on later calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text.RegularExpressions;

namespace MiveNia.Utilities
{
    /// <summary>
    /// Has only static members, so every scan shares the same ignore bags, cache and file list.
    /// </summary>
    public class TypeScanner
    {
        /// <summary>
        /// HACK for DynamicsGP CEFDevExpressPager code
        /// </summary>
        public static string FileNameFilter { get; set; }

        #region Assembly searching

        #region Fields and Properties

        /// <summary>
        /// Each entry is compared case-insensitively against the end of every candidate path in
        /// GetFileNames, and a match drops the file before any load is tried.
        /// </summary>
        private static readonly string[] _skipFiles = { "application.dynamics.dll",
        "CefSharp.BrowserSubprocess.Core.dll",
"CefSharp.BrowserSubprocess.exe",
"CefSharp.Core.dll",
"CefSharp.dll",
"CefSharp.Winforms.dll",
"chrome_elf.dll",
"d3dcompiler_47.dll",
"libcef.dll",
"libEGL.dll",
"libGLESv2.dll"
        };

        /// <summary>
        /// Holds full paths whose load failed in Find; GetFileNames and Find skip them, and nothing
        /// here ever removes an entry, so a path that failed once stays skipped for the rest of the
        /// process.
        /// </summary>
        private static readonly ConcurrentBag<string> _ignoreFiles = new ConcurrentBag<string>();
        /// <summary>
        /// Holds full names of assemblies whose GetTypes threw ReflectionTypeLoadException;
        /// GetLoadedAssembly and the file-based Find skip these, but the assembly-based Find does
        /// not check this bag.
        /// </summary>
        private static readonly ConcurrentBag<string> _ignoreAssemblies = new ConcurrentBag<string>();

        /// <summary>
        /// Stores scanned files for a specific search, keyed by base type and then by attribute type,
        /// type name, interface setting and file list
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<(Type, string, bool, string), List<RuntimeTypeHandle>>> _cachedTypesScans = new Dictionary<Type, Dictionary<(Type, string, bool, string), List<RuntimeTypeHandle>>>();

        /// <summary>
        /// Picks the folder to scan from the entry assembly, falling back to the executing assembly
        /// when GetEntryAssembly returns null.
        /// </summary>
        private static string Folder
        {
            get
            {
                string baseFolder = "";

                if (Assembly.GetEntryAssembly() != null)
                {
                    baseFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().CodeBase);
                }
                else
                {
                    baseFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                }

                if (baseFolder.StartsWith(@"file:\"))
                {
                    baseFolder = baseFolder.Substring(6).Replace("/", @"\");
                }

                // When the entry process path contains dynamics.exe, the scan targets that
                // folder's Addins subfolder instead.
                if (Assembly.GetEntryAssembly() != null && Assembly.GetEntryAssembly().Location.ToLower().Contains("dynamics.exe"))
                {
                    baseFolder = Path.Combine(baseFolder, "Addins");
                }

                return baseFolder;
            }
        }

        /// <summary>
        /// Builds the list that FileNames returns; it runs only once, from the singleton's field
        /// initializer, so later changes to FileNameFilter have no effect on it.
        /// </summary>
        private static List<string> GetFileNames()
        {
            var fileNames = Directory.GetFiles(Folder, "*.dll")
                .Concat(Directory.GetFiles(Folder, "*.exe"))
                // filtering #1
                .ToList();

            if (FileNameFilter != null)
            {
                // The filter is a regex matched anywhere in the name without its extension, so the
                // filter Core keeps both Core.dll and MyCore.exe unless the pattern is anchored.
                fileNames = fileNames.Where(z => Regex.Match(Path.GetFileNameWithoutExtension(z), FileNameFilter).Success).ToList();
            }

            // Walks backwards so that RemoveAt never shifts an entry that has not been visited
            // yet.
            for (int i = fileNames.Count-1; i >= 0; i--)
            {
                // filtering #2
                if (_ignoreFiles.Contains(fileNames[i]))
                {
                    fileNames.RemoveAt(i);
                    continue;
                }

                // remove files we know are bad
                foreach (var skip in _skipFiles)
                {
                    if (fileNames[i].ToLower().EndsWith(skip.ToLower()))
                    {
                        fileNames.RemoveAt(i);
                        // The break is required: after RemoveAt, index i no longer refers to this
                        // file and may be past the end of the list.
                        break;
                    }
                }
            }

            return fileNames;
        }

        private static LazyFileNameSingleton Instance =>
            LazyFileNameSingleton.Instance;

        /// <summary>
        /// Returns the same list instance on every read, so a caller that modifies it changes the
        /// candidates for every later default scan.
        /// </summary>
        public static List<string> FileNames =>
            LazyFileNameSingleton.Instance.FileNames;

        /// <summary>
        /// Delays GetFileNames until FileNames is first read and runs it at most once. The explicit
        /// static constructor stops the field initializer from running early. If GetFileNames
        /// throws, for example on a missing folder, later reads throw TypeInitializationException.
        /// </summary>
        private sealed class LazyFileNameSingleton
        {
            static LazyFileNameSingleton()
            {
            }

            private LazyFileNameSingleton(List<string> fileNames)
            {
                FileNames = fileNames;
            }

            internal static readonly LazyFileNameSingleton Instance =
                new LazyFileNameSingleton(GetFileNames());

            public List<string> FileNames { get; private set; }
        }
        #endregion

        /// <summary>
        /// Returns the assembly already loaded in the current domain from the given file, or null.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Assembly GetLoadedAssembly(string fileName)
        {
            // Both sides are lowercased so the match ignores case; Location is a full path, so
            // fileName must be a full path as well.
            string fileNameLower = fileName.ToLower();
            foreach (var assm in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    // Dynamic assemblies are passed over before Location is read, because Location
                    // is not supported for them; any NotSupportedException that still arises is
                    // caught below and that assembly is skipped.
                    if (assm.ManifestModule is System.Reflection.Emit.ModuleBuilder)
                    {
                        // Skipping: assm.ManifestModule is System.Reflection.Emit.ModuleBuilder:
                        continue;
                    }

                    if (assm.ManifestModule.GetType().FullName == "System.Reflection.Emit.InternalModuleBuilder") // or ModuleBuilderData
                    {
                        continue;
                    }

                    if (assm is System.Reflection.Emit.AssemblyBuilder)
                    {
                        // Skipping: assm is System.Reflection.Emit.AssemblyBuilder:
                        continue;
                    }

                    // Assemblies whose full names start with these prefixes are never returned,
                    // even when their Location matches.
                    if (assm.FullName.StartsWith("DevExpress"))
                    {
                        continue;
                    }

                    if (assm.FullName.StartsWith("Temp"))
                    {
                        // Skipping: assm.FullName.StartsWith("Temp (Causes a crash)"):
                        continue;
                    }

                    if (assm.FullName.StartsWith("Microsoft.GeneratedCode"))
                    {
                        // Skipping: assm.FullName.StartsWith("Microsoft.GeneratedCode"):
                        continue;
                    }

                    if (_ignoreAssemblies.Contains(assm.FullName))
                    {
                        continue;
                    }

                    // The first loaded assembly at that path is returned; null tells Find it must
                    // load the file itself.
                    if (assm.Location.ToLower() == fileNameLower)
                    {
                        return assm;
                    }
                }
                catch (NotSupportedException nse)
                {
                }
            }

            return null;
        }

        public static List<Type> Find(Type baseType, bool ignoreInterfaces = true)
        {
            // The default overloads scan FileNames with an empty typeName, which no type name
            // equals, so only base-type matches are returned.
            return Find(baseType, null, FileNames, "", ignoreInterfaces);
        }

        public static List<Type> Find(Type baseType, Type attribType, bool ignoreInterfaces = true)
        {
            return Find(baseType, attribType, FileNames, "", ignoreInterfaces);
        }

        public static List<Type> Find(Type baseType, List<string> fileNames, bool ignoreInterfaces = true)
        {
            return Find(baseType, null, fileNames, "", ignoreInterfaces);
        }

        /// <summary>
        /// Turns paths into assemblies and then passes them to the assembly-based Find.
        /// </summary>
        public static List<Type> Find(Type baseType, Type withAttributeType, List<string> fileNames, string typeName = "", bool ignoreInterfaces = true)
        {
            var assms = new List<Assembly>();
            foreach (var fileName in fileNames)
            {
                // filtering #3
                if (_ignoreFiles.Contains(fileName))
                {
                    continue;
                }

                // Paths containing vshost or adxload anywhere, including in folder names, are
                // skipped without being added to _ignoreFiles.
                if (fileName.ToLower().Contains("vshost"))
                {
                    continue;
                }

                if (fileName.ToLower().Contains("adxload"))
                {
                    continue;
                }

                var assm = GetLoadedAssembly(fileName);

                if (assm == null)
                {
                    var assemblyLoaded = false;

                    try
                    {
                        // LoadFrom is only reached when no loaded assembly already has this path,
                        // so the same file is not loaded a second time.
                        assm = Assembly.LoadFrom(fileName);
                        assemblyLoaded = true;
                    }
                    catch (FileNotFoundException fex)
                    {
                    }
                    catch (ArgumentException aex)
                    {
                        // used when assemblies are being loaded/searched, if they've partially loaded only
                    }
                    catch (BadImageFormatException biex)
                    {
                    }
                    catch (FileLoadException flex)
                    {
                    }
                    catch (PathTooLongException plex)
                    {
                    }
                    catch (SecurityException sex)
                    {
                    }

                    // Any of the caught load failures marks the path as ignored for all later
                    // scans; exception types not listed above reach the caller.
                    if (!assemblyLoaded)
                    {
                        _ignoreFiles.Add(fileName);
                    }
                }

                if (assm == null) continue;

                // An assembly whose types failed to load on an earlier scan is left out, even
                // though it is loaded.
                if (_ignoreAssemblies.Contains(assm.FullName))
                {
                    continue;
                }

                assms.Add(assm);
            }

            return Find(baseType, withAttributeType, assms, typeName, ignoreInterfaces);
        }

        /// <summary>
        /// A type is kept only if it passes the interface and attribute filters and then one of the
        /// base-type rules; results come back ordered by their priority key.
        /// </summary>
        public static List<Type> Find(Type baseType, Type withAttributeType, List<Assembly> assms, string typeName = "", bool ignoreInterfaces = true)
        {
            var refs = new List<Type>();
            // simillar to ordered set implementation
            var sortedRefs = new SortedList<decimal, Type>();

            foreach (var assm in assms)
            {
                try
                {
                    // GetTypes throws before yielding anything, so a bad assembly adds no types
                    // and its name goes to _ignoreAssemblies.
                    foreach (var type in assm.GetTypes())
                    {
                        if (type.IsInterface && ignoreInterfaces)
                        {
                            continue;
                        }

                        if (withAttributeType != null)
                        {
                            // Because inherit is false, the attribute must be declared on the type
                            // itself, not inherited from a base class.
                            if (type.GetCustomAttributes(withAttributeType, false).Length == 0)
                            {
                                continue;
                            }
                        }

                        // For an open generic base only the direct base class is compared, so for
                        // Repo<> a class A : Repo<int> matches but a class B : A does not.
                        if (baseType.IsGenericType)
                        {
                            if (type.BaseType == null || !type.BaseType.IsGenericType ||
                                type.BaseType.GetGenericTypeDefinition() != baseType) continue;

                            AddToList(sortedRefs, TypePriorityAttribute.Get(type), type);
                        }
                        else if (baseType.IsInterface)
                        {
                            // GetInterfaces includes interfaces inherited from base types, so an
                            // implementer at any depth of inheritance matches.
                            var interfaces = type.GetInterfaces();

                            if (interfaces == null || interfaces.Length <= 0 || Array.IndexOf(interfaces, baseType) < 0)
                                continue;

                            AddToList(sortedRefs, TypePriorityAttribute.Get(type), type);
                        }
                        else
                        {
                            // IsSubclassOf excludes baseType itself; a type that is not a subclass
                            // is still kept when its simple name equals typeName, ignoring case,
                            // whatever its ancestry.
                            if (type.IsSubclassOf(baseType))
                            {
                                AddToList(sortedRefs, TypePriorityAttribute.Get(type), type);
                            }
                            else
                            {
                                if (type.Name.Equals(typeName, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    AddToList(sortedRefs, TypePriorityAttribute.Get(type), type);
                                }
                            }
                        }
                    }
                }
                catch (ReflectionTypeLoadException x)
                {
                    // ignore this assembly if it contains bad data
                    _ignoreAssemblies.Add(assm.FullName);
                }
            }

            // SortedList.Values is in ascending key order, so types with lower priority keys come
            // first.
            foreach (var type in sortedRefs.Values)
            {
                refs.Add(type);
            }

            return refs;
        }

        /// <summary>
        /// Keeps types with equal priorities instead of rejecting them: three types at key 5 get
        /// keys 5, 5.0000001 and 5.0000002, so ties keep the order of the scan.
        /// </summary>
        private static void AddToList(SortedList<decimal, Type> list, decimal key, Type type)
        {
            while (list.ContainsKey(key)) key += 0.0000001M;
            list.Add(key, type);
        }
        #endregion

        #region Searching cached assemblies
        /// <summary>
        /// Returns the found types indexed by two values taken from their attribute.
        /// </summary>
        /// <remarks>
        /// we are getting issues when the reflected object has a method registered to it,
        /// then query's the type from our lists, we are sharing the instance and causing havoc internally
        /// using DevExpress's framework.
        /// </remarks>
        /// <typeparam name="AttrType"></typeparam>
        /// <param name="baseType"></param>
        /// <param name="withAttributeType"></param>
        /// <param name="firstIndexerFunc"></param>
        /// <param name="secondIndexerFunc"></param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, RuntimeTypeHandle>> CachedFind<AttrType>(Type baseType, Type withAttributeType,
            Func<AttrType, string> firstIndexerFunc, Func<AttrType, string> secondIndexerFunc, List<string> fileNames = null) where AttrType : Attribute
        {
            // The outer key comes from firstIndexerFunc and the inner key from secondIndexerFunc;
            // both receive the type's first declared withAttributeType attribute cast to AttrType,
            // which is null when the cast fails.
            var dict = new Dictionary<string, Dictionary<string, RuntimeTypeHandle>>();

            // typeName is null and interfaces are skipped, so only base-type matches that carry
            // the attribute are indexed, and the scan result is cached.
            var foundHandles = CachedFind(baseType, withAttributeType, null, true, fileNames);
            if (foundHandles != null)
            {
                foreach (var handle in foundHandles)
                {
                    // find the alias and absoult path attribute
                    var attrs = Type.GetTypeFromHandle(handle).GetCustomAttributes(withAttributeType, false);

                    var classId = firstIndexerFunc(attrs.FirstOrDefault() as AttrType);
                    var absPath = secondIndexerFunc(attrs.FirstOrDefault() as AttrType);

                    if (!dict.ContainsKey(classId))
                    {
                        dict[classId] = new Dictionary<string, RuntimeTypeHandle>();
                    }

                    // Add throws ArgumentException when two types produce the same pair of keys.
                    dict[classId].Add(absPath, handle);
                }
            }

            return dict;
        }

        /// <summary>
        /// Some types do not have an attribute type, this function handles that
        /// </summary>
        /// <typeparam name="AttrType"></typeparam>
        /// <param name="baseType"></param>
        /// <param name="withAttributeType"></param>
        /// <param name="indexerFunc"></param>
        /// <param name="fileNames"></param>
        /// <returns></returns>
        public static Dictionary<string, RuntimeTypeHandle> CachedFind<AttrType>(Type baseType, Type withAttributeType,
            Func<AttrType, string> indexerFunc, List<string> fileNames = null) where AttrType : Attribute
        {
            var dict = new Dictionary<string, RuntimeTypeHandle>();

            // Runs the same cached scan as the two-level overload; dict.Add throws
            // ArgumentException if two types map to the same key.
            var foundHandles = CachedFind(baseType, withAttributeType, null, true, fileNames);
            if (foundHandles != null)
            {
                foreach (var handle in foundHandles)
                {
                    var runType = Type.GetTypeFromHandle(handle);
                    var attrs = runType.GetCustomAttributes(withAttributeType, false);

                    var classId = indexerFunc(attrs.FirstOrDefault() as AttrType);

                    dict.Add(classId, handle);
                }
            }

            return dict;
        }

        /// <summary>
        /// Remember when calling TypeScanner.Find(baseType, withAttributeType) the result is a list
        /// But when calling TypeScanner.CachedFind, the result is sorted and most relevant type is first
        /// take this into account
        /// </summary>
        /// <param name="baseType"></param>
        /// <param name="withAttributeType"></param>
        /// <param name="typeName"></param>
        /// <param name="ignoreInterfaces"></param>
        /// <returns></returns>
        public static List<RuntimeTypeHandle> CachedFind(Type baseType, Type withAttributeType = null, string typeName = null, bool ignoreInterfaces = true, List<string> fileNames = null)
        {
            var refs = new List<RuntimeTypeHandle>();

            // Dictionary has no internal locking, so every read and write of the cache happens
            // inside this lock; a scan in progress blocks all other CachedFind calls.
            lock (_cachedTypesScans)
            {
                // we first cache the search of the base type
                if (!_cachedTypesScans.ContainsKey(baseType))
                {
                    _cachedTypesScans[baseType] = new Dictionary<(Type, string, bool, string), List<RuntimeTypeHandle>>();
                }
                var currentCache = _cachedTypesScans[baseType];

                // we then cache the attribute path for the base type
                if (withAttributeType == null)
                {
                    // A null attribute type is stored as baseType so the key holds a type, and the
                    // Find call converts it back; passing baseType itself as the attribute type
                    // therefore also means no attribute filter.
                    withAttributeType = baseType;
                }

                // The search options are part of the key, so a call with other values scans again.
                var cacheKey = (withAttributeType, typeName, ignoreInterfaces, fileNames == null ? null : string.Join("|", fileNames));
                // fileNames is joined with |, so null (meaning FileNames) and an empty list (key
                // "") are cached separately, and the same files given in another order are scanned
                // again.
                if (!currentCache.ContainsKey(cacheKey))
                {
                    currentCache[cacheKey]
                        = Find(baseType, withAttributeType == baseType ? null : withAttributeType, fileNames ?? FileNames, typeName, ignoreInterfaces)
                        .Select(z => z.TypeHandle)
                        .ToList();
                }

                // Callers receive the cached list instance itself, which is shared with every
                // later call for the same key.
                refs = currentCache[cacheKey];
            }

            return refs;
        }
        #endregion
    }
}
