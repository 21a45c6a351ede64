/*
 * Checks that GupFastLogger keeps logging without throwing after its file stream has been closed
 * from outside, and that text logged before the close survives in the file.
 */
using System.IO;
using System.Reflection;
using Belviren.Tools.Logging;
using Xunit;

namespace Tests.Tools
{
    public class FastLoggerTests
    {
        [Fact]
        public void WriteAfterTheRuntimeClosedTheLogFileDoesNotThrow()
        {
            string file = Path.GetTempFileName();
            var logger = new GupFastLogger();
            logger.StartLogging(file);
            logger.LogString("before", GupLogger.EGupLogType.LogAlways);
            // at process exit the runtime finalizes the file stream before the finalizers that still log
            var writer = (StreamWriter)typeof(GupFastLogger).GetField("_writer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(logger);
            // Disposing the private writer's base stream by reflection copies that state; the next
            // LogString must not throw.
            writer.BaseStream.Dispose();

            logger.LogString("after", GupLogger.EGupLogType.LogAlways);

            // Only "before" is checked, since "after" cannot reach the closed stream.
            Assert.Contains("before", File.ReadAllText(file));
            File.Delete(file);
        }
    }
}
