/*
 * Checks two scheme-replacing URI mappers chained together. wwhelperadapter maps to
 * wwadapter:helper/, and the host mapper maps wwadapter to an Adapters folder under the temp path.
 * The resolver must follow both steps to a local file path, a bare scheme must yield its folder,
 * and an unknown scheme must yield nothing.
 */
using System;
using System.IO;
using SyveTia.Common.Xml.Resolver;
using Xunit;

namespace SyveTia.Tests
{
    public class UriMappingTests
    {
        /// <summary>
        /// The trailing separator makes the folder Uri end with a slash, and the tests expect later
        /// segments to land below Adapters.
        /// </summary>
        private readonly string mAdapters = Path.Combine(Path.GetTempPath(), "Adapters") + Path.DirectorySeparatorChar;
        private readonly UriReplaceSchemeMapper mHelperMapper;

        public UriMappingTests()
        {
            var hostMapper = new UriReplaceSchemeMapper(null);
            hostMapper.RegisterReplacementSchemeUri("wwadapter", new Uri(mAdapters));
            mHelperMapper = new UriReplaceSchemeMapper(hostMapper);
            mHelperMapper.RegisterReplacementSchemeUri("wwhelperadapter", new Uri("wwadapter:helper/"));
        }

        [Fact]
        public void ReplacedSchemeReachesFilePathThroughBothMappers()
        {
            var resolver = new MappingUrlResolver(mHelperMapper, null);

            Uri mapped = resolver.ResolveAbsoluteUri("wwhelperadapter:markdown/map.json");

            // Trace: wwhelperadapter:markdown/map.json becomes wwadapter:helper/markdown/map.json,
            // which then becomes Adapters/helper/markdown/map.json under the temp path.
            Assert.Equal(Path.Combine(mAdapters, "helper", "markdown", "map.json"), mapped.LocalPath);
        }

        [Fact]
        public void BareSchemeMapsToItsFolder()
        {
            var possible = mHelperMapper.PossibleMappedUris("wwhelperadapter:");

            Assert.Equal(new[] { Path.Combine(mAdapters, "helper") + Path.DirectorySeparatorChar }, possible.ConvertAll(uri => uri.LocalPath));
        }

        [Fact]
        public void UnregisteredSchemeIsNotMapped()
        {
            var resolver = new MappingUrlResolver(mHelperMapper, null);

            // An unregistered scheme must give null from the resolver and an empty list of
            // candidates from the mapper.
            Assert.Null(resolver.ResolveAbsoluteUri("wwother:markdown/map.json"));
            Assert.Empty(mHelperMapper.PossibleMappedUris("wwother:"));
        }
    }
}
