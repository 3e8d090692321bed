using System;
using System.IO;
using System.Linq;
using GardeVia.Core;
using GardeVia.Core.ApplicationUpdates;
using Xunit;

namespace Tests.Core
{
    public class UpdateTests : IClassFixture<UpdateServerFixture>
    {
        [Fact]
        public void UpdateReaderFindsLatestVersionAndApplications()
        {
            Assert.Equal(new Version(2, 1, 0, 7), UpdateReader.GetLatestVersionFor("SeaDock"));
            Assert.Equal(new[] { "SeaDock", "SOLLATRA" }, UpdateReader.GetUpdateableApplications().ToArray());
#pragma warning disable 618
            Assert.Equal(2, UpdateReader.GetUpdatesForApplication("SeaDock").Update.Count);
#pragma warning restore 618
        }

        [Fact]
        public void UpdateFileRoundTrips()
        {
            var root = UpdatesRootType.LoadFromFile(Path.Combine(UpdateServerFixture.Root, "software", "Application_Updates.xml"));
            var again = UpdatesRootType.Deserialize(root.Serialize());
            Assert.Equal(new[] { "SeaDock", "SOLLATRA" }, again.Application.Select(a => a.Name));
            Assert.Equal(new Version(2, 1, 0, 7), again.Application[0].Update[0].UpdateVersion);
            Assert.Equal("Argos IDs tab", again.Application[0].Update[0].Changes.Single());
        }
    }

    public class ByteHelperTests
    {
        [Fact]
        public void HexAndBitHelpers()
        {
            var bytes = HexProvider.GetBytes("0aFF10");
            Assert.Equal(new byte[] { 0x0A, 0xFF, 0x10 }, bytes);
            Assert.Equal("0AFF10", bytes.ToHexString());
            Assert.Throws<ArgumentException>(() => HexProvider.GetBytes("0G"));
            Assert.Throws<ArgumentException>(() => HexProvider.GetBytes("ABC"));

            using (var r = new HexReader("FF7F0001FFFFFE"))
            {
                Assert.Equal(-129, r.ReadInt16());
                Assert.Equal(0x0001, r.ReadUInt16());
                Assert.Equal(-2, r.ReadInt24());
                Assert.Throws<EndOfStreamException>(() => r.ReadByte());
            }

            Assert.Equal(0x0102, BitProvider.ToUInt16(new byte[] { 0x01, 0x02 }, 0, true));
            Assert.Equal(0x0201, BitProvider.ToUInt16(new byte[] { 0x01, 0x02 }, 0, false));
            Assert.Equal(-2, BitProvider.ToInt24(new byte[] { 0xFF, 0xFF, 0xFE }, 0, true));

            var view = new byte[] { 0b1010_0000, 0 }.CreateBitView(0, 4);
            Assert.True(view[0]);
            Assert.False(view[1]);
            view[1] = true;
            Assert.Equal(new byte[] { 0b0000_1110 }, view.GetBytes(0, false));
        }

        [Fact]
        public void Checksums()
        {
            // CRC-16/X-25 of "123456789" is 0x906E; the provider returns it byte-swapped
            Assert.Equal(0x6E90, ChecksumProvider.CRC16.Compute("123456789"));
            Assert.Equal(0x0000, ChecksumProvider.CRC16.Compute(new byte[0]));
            Assert.Equal(unchecked((byte)~(0x01 + 0x02 + 0xFF)), ChecksumProvider.SimpleChecksum.Compute(new byte[] { 0x01, 0x02, 0xFF }));
            Assert.Throws<ArgumentOutOfRangeException>(() => ChecksumProvider.SimpleChecksum.Compute(new byte[1], 2));
        }

        [Fact]
        public void Timestamps()
        {
            Assert.Equal(new DateTime(2014, 1, 2), TimestampProvider.FromSeconds(TimestampProvider.ToStandardTimestamp(new DateTime(2014, 1, 2))));
            Assert.Equal(2014 + 1 / 365.0, TimestampProvider.FractionalYear("2014-01-02"), 9);
            Assert.Equal(2014.5, TimestampProvider.FractionalYear("2014.5"));
            Assert.Throws<Exception>(() => TimestampProvider.FractionalYear("2014/01/02"));
            Assert.Equal(new DateTime(2016, 3, 1), TimestampProvider.DateFromDecimalYear(2016 + 60m / 366));
            Assert.Equal(new DateTime(2017, 1, 1), TimestampProvider.DateFromDecimalYear(2016.999m));
        }

        [Fact]
        public void ComparerAndDisposal()
        {
            var byLength = new[] { "ab", "cd", "e" }.Distinct((x, y) => x.Length == y.Length, s => s.Length);
            Assert.Equal(new[] { "ab", "e" }, byLength);
            var comparer = new DelegateEqualityComparer<string>((x, y) => x.Length == y.Length, s => s.Length);
            Assert.True(comparer.Equals(null, null));
            Assert.False(comparer.Equals(null, "ab"));

            var steps = "";
            var wrapped = new MemoryStream().ToDisposableObject(() => steps += "unmanaged;");
            wrapped.Disposing += (s, e) => steps += "disposing;";
            wrapped.Disposed += (s, e) => steps += "disposed;";
            wrapped.Dispose();
            wrapped.Dispose();
            Assert.True(wrapped.IsDisposed);
            Assert.Equal("disposing;unmanaged;disposed;", steps);
        }
    }
}
