/*
 * Checks XmlLogger against a file in the temp folder with a fresh GUID name, so no file from an
 * earlier run is read.
 */
using System;
using System.IO;
using ErrorSystem;
using Xunit;

namespace Security.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void LoggerAppendsMessagesAndErrorsOnlyWhileEnabled()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            var log = new XmlLogger("client", "app", file) { Enabled = false };
            log.Write("hidden");
            // While disabled, Write must not even create the file.
            Assert.False(File.Exists(file));

            log.Enabled = true;
            log.Write("first");
            log.WriteError(new LogEntry("Module", "Title") { Severity = SeverityLevel.Fatal, Id = "300", Message = "second" });
            string text = File.ReadAllText(file);
            File.Delete(file);
            Assert.Contains("first", text);
            Assert.Contains("second", text);
            // The enum is written by name, so Fatal appears as text, and "client" checks the
            // attribute that Append adds.
            Assert.Contains("Fatal", text);
            Assert.Contains("client", text);
        }
    }
}
