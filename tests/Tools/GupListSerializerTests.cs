/*
 * Round-trips a BackUpLogData list through GupListSerializer in EUnsafe mode. Then it checks that
 * the same reader refuses a binary-formatted file holding another type with
 * SerializationException.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Belviren.GPG;
using Belviren.Tools;
using Xunit;

namespace Tests.Tools
{
    public class GupListSerializerTests
    {
        [Fact]
        public void BinaryListReadsOwnEntriesAndRefusesOtherTypes()
        {
            string file = Path.GetTempFileName();
            try
            {
                var writer = new GupListSerializer<BackUpLogData>(file, ESerializeType.EUnsafe);
                writer.Objects.Add(new BackUpLogData(true, 2, 1, "md5", "dest", 42));
                // A second serializer reads the file, so the entry below must come from disk.
                Assert.True(writer.SerializeList());

                var reader = new GupListSerializer<BackUpLogData>(file, ESerializeType.EUnsafe);
                Assert.True(reader.DeserializeList());
                var read = Assert.Single(reader.Objects);
                // The timestamp is expected as the long 42L, though the constructor was given the
                // literal 42.
                Assert.Equal(new object[] { true, 2, 1, "md5", "dest", 42L },
                             new object[] { read.Success, read.Status, read.BackupType, read.MD5, read.Destination, read.TimeStamp });

                // FileMode.Create truncates the file, replacing the valid list with a serialized
                // Hashtable.
                using (FileStream fs = new FileStream(file, FileMode.Create))
                    new BinaryFormatter().Serialize(fs, new Hashtable { { "key", "value" } });
                // The reader must throw here rather than return false or an empty list.
                Assert.Throws<SerializationException>(() => reader.DeserializeList());
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
