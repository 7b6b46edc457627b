/*
 * Resolves http and https XML references from files on the local disk and falls back to the
 * standard XmlUrlResolver when no local copy exists. Each instance builds its list of candidate
 * directories once, when it is created. For a remote URI it maps the host and path onto a relative
 * path under each directory in turn. The first file found is read whole into memory and returned
 * as a stream. Other URIs, requests for a type other than Stream, and misses all go to the base
 * resolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

namespace Sage.PL.JPK.ViewLayer.Services
{
    public class LocalResourcesXmlResolver : XmlUrlResolver
    {
        /// <summary>
        /// Filled at construction by FindLocalDirectories; the order of the directories decides
        /// which copy wins when several of them hold the same file.
        /// </summary>
        private readonly string[] localDirectories = FindLocalDirectories();
        private const string ResourcesDirectoryName = "Resources";
        private const string DocumentsDefsAssemblyName = "Sage.PL.Defs";
        private const string CommonDocumentsDirectory = @"Sage\Common.Documents";

        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            if (IsRemote(absoluteUri) && (ofObjectToReturn == null || ofObjectToReturn == typeof(Stream)))
            {
                foreach (var directory in localDirectories)
                {
                    string localPath = GetLocalPath(directory, absoluteUri);
                    if (localPath != null && File.Exists(localPath))
                    {
                        // The file is read fully into a MemoryStream, so no file handle stays open
                        // after GetEntity returns.
                        return new MemoryStream(File.ReadAllBytes(localPath));
                    }
                }
            }

            // Reached for non-http URIs, non-Stream requests and files found in no directory; for
            // an http URI the base class then fetches the resource over the network.
            return base.GetEntity(absoluteUri, role, ofObjectToReturn);
        }

        private static string GetLocalPath(string directory, Uri absoluteUri)
        {
            // For example, directory D, host h and path /x/y.xsd give the segments x and y.xsd and
            // the path D\h\x\y.xsd; a URI with only a host has no segments and returns null.
            string[] segments = absoluteUri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0)
            {
                return null;
            }

            string localPath = Path.Combine(directory, absoluteUri.Host);
            foreach (string segment in segments)
            {
                string decodedSegment = Uri.UnescapeDataString(segment);
                // Segments are unescaped first, so an escaped ".." is rejected just like a plain
                // one; any segment that could leave the directory, or is not a valid file name,
                // makes the URI unresolvable locally.
                if (decodedSegment == "." || decodedSegment == ".." || decodedSegment.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    return null;
                }

                localPath = Path.Combine(localPath, decodedSegment);
            }

            return localPath;
        }

        private static bool IsRemote(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        private static string[] FindLocalDirectories()
        {
            var directories = new List<string>();

            // Finds the definitions assembly only if it is already loaded in the AppDomain when
            // the resolver is created.
            var definitionsAssembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(assembly => string.Equals(assembly.GetName().Name, DocumentsDefsAssemblyName, StringComparison.OrdinalIgnoreCase));
            // Assemblies without a usable file location on disk (dynamic ones, ones from the GAC,
            // or ones with an empty Location) add no directory.
            if (definitionsAssembly != null && !definitionsAssembly.IsDynamic && !definitionsAssembly.GlobalAssemblyCache && !string.IsNullOrEmpty(definitionsAssembly.Location))
            {
                directories.Add(Path.Combine(Path.GetDirectoryName(definitionsAssembly.Location), ResourcesDirectoryName));
            }

            // The x86 common program files folder is tried first; the plain folder is used when
            // that path comes back empty.
            string commonProgramFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86);
            if (string.IsNullOrEmpty(commonProgramFilesPath))
            {
                commonProgramFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
            }

            if (!string.IsNullOrEmpty(commonProgramFilesPath))
            {
                directories.Add(Path.Combine(commonProgramFilesPath, CommonDocumentsDirectory, ResourcesDirectoryName));
            }

            directories.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourcesDirectoryName));
            directories.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Symfonia\Resources"));

            // Distinct keeps the first occurrence, so a duplicate path, compared
            // case-insensitively, does not change the search order.
            return directories.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }
    }
}
