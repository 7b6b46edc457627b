/*
 * Tests that LocalResourcesXmlResolver serves http and https URIs for a host from a copy stored
 * under Resources/<host>. The constructor writes the host's copy and, one level above it, a second
 * file that a path escaping the host folder would reach, and Dispose removes both. Dot-dot paths
 * and non-Stream requests must go to the base resolver instead.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using Sage.PL.JPK.ViewLayer.Services;
using Xunit;

namespace Tests
{
    public class LocalResourcesXmlResolverTests : IDisposable
    {
        private static readonly string ResourcesDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
        private readonly string hostDirectory = Path.Combine(ResourcesDirectory, "localhost");

        public LocalResourcesXmlResolverTests()
        {
            Directory.CreateDirectory(Path.Combine(hostDirectory, "a"));
            File.WriteAllText(Path.Combine(hostDirectory, "a", "schema.xsd"), "local copy");
            // This file sits beside the host folder rather than inside it, so only a path that
            // climbs out of the host folder could reach it.
            File.WriteAllText(Path.Combine(ResourcesDirectory, "secret.xsd"), "outside the host's copies");
        }

        public void Dispose()
        {
            // The delete is recursive, which also removes the subfolder "a" and the schema inside
            // it.
            Directory.Delete(hostDirectory, true);
            File.Delete(Path.Combine(ResourcesDirectory, "secret.xsd"));
        }

        [Theory]
        [InlineData("http://localhost:1/a/schema.xsd")]
        [InlineData("https://localhost:1/a/schema.xsd")]
        public void ServesRemoteUriFromLocalCopy(string uri)
        {
            using (var stream = (Stream)new LocalResourcesXmlResolver().GetEntity(new Uri(uri), null, typeof(Stream)))
            using (var reader = new StreamReader(stream))
            {
                Assert.Equal("local copy", reader.ReadToEnd());
            }
        }

        [Fact]
        public void HandsDotDotSegmentToBaseResolver()
        {
            var resolver = new LocalResourcesXmlResolver();
            // %2E%2E is an encoded dot-dot segment. The test expects a WebException, not the
            // contents of secret.xsd, so the request never resolves to the neighbouring file.
            Assert.Throws<WebException>(() => resolver.GetEntity(new Uri("http://localhost:1/%2E%2E/secret.xsd"), null, typeof(Stream)));
        }

        [Fact]
        public void HandsNonStreamTypeToBaseResolver()
        {
            var resolver = new LocalResourcesXmlResolver();
            // Asking for a string instead of a Stream has to fail with an XmlException rather than
            // return the local copy.
            Assert.Throws<XmlException>(() => resolver.GetEntity(new Uri("http://localhost:1/a/schema.xsd"), null, typeof(string)));
        }
    }
}
