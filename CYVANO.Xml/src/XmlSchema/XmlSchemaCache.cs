/*
 * Loads and caches one compiled XmlSchemaSet per schema version, reading every .xsd file in a
 * folder named after the version under the configured root folder. Both version -1 and the
 * parameterless overload resolve to the configured active version. Cache lookups, disk reads and
 * compilation all run under one lock, so concurrent callers wait for a load in progress whatever
 * version they ask for. A failed load is logged, returns null and is not cached, so the next call
 * retries; Clear makes every version reload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Schema;
using CYVANO.Xml.Documents;

namespace CYVANO.Xml.XmlSchema
{
    public static class XmlSchemaCache
    {
        private static XrLogger Log => XrLogger.Log;
        private static readonly object SyncRoot = new object();
        private static readonly Dictionary<int, XmlSchemaSet> Cache = new Dictionary<int, XmlSchemaSet>();

        public const int DefaultSchemaVersion = -1;

        public static XmlSchemaSet GetSchema()
        {
            return GetSchema(XmlSchemaConfiguration.Current.ActiveVersion);
        }

        public static XmlSchemaSet GetSchema(int version)
        {
            if (version == DefaultSchemaVersion)
            {
                version = XmlSchemaConfiguration.Current.ActiveVersion;
            }

            #region lock

            lock (SyncRoot)
            {
                XmlSchemaSet result;

                if (!Cache.TryGetValue(version, out result))
                {
                    // Example: root folder "xsd" and version 2 give "xsd\2"; a relative root is
                    // resolved against the process's current directory.
                    string schemasFolderPath = Path.Combine(XmlSchemaConfiguration.Current.RootFolder, version.ToString());

                    if (!Directory.Exists(schemasFolderPath))
                    {
                        Log.Error(string.Format("Directory \"{0}\" doesn't exist, unable to load schema", schemasFolderPath));
                        return null;
                    }

                    var files = Directory.GetFiles(schemasFolderPath, "*.xsd");

                    if (!files.Any())
                    {
                        Log.Error(string.Format("Directory \"{0}\" doesn't contain any *.xsd files, unable to load schema", schemasFolderPath));
                        return null;
                    }

                    try
                    {
                        result = new XmlSchemaSet();

                        foreach (var file in files)
                        {
                            using (var reader = new StreamReader(file))
                            {
                                // With no validation handler, schema syntax errors throw and reach
                                // the catch below. Compile then resolves references across all
                                // files and throws on errors, so a set is cached only after it
                                // compiles.
                                var schema = System.Xml.Schema.XmlSchema.Read(reader, null);
                                schema.SourceUri = file;
                                result.Add(schema);
                            }
                        }

                        result.Compile();
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Schema load failed");
                        return null;
                    }

                    Cache[version] = result;
                }

                return result;
            }

            #endregion
        }

        public static void Clear()
        {
            #region lock

            lock (SyncRoot)
            {
                Cache.Clear();
            }

            #endregion
        }
    }
}
