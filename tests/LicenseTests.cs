/*
 * Round-trips licences through ActivationLicense and checks Collector and Checker on this machine.
 * Settings fills every field the round trip should carry. Some tests delete and read LogFile.xml
 * in the working directory, so the assembly turns off parallel test runs.
 */
using System.IO;
using Configurator;
using Licensing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    public class LicenseTests
    {
        private static ActivationLicense Decoded(ConfiguratorSettings settings)
        {
            var built = new ActivationLicense();
            built.BuildLicense(settings);
            // Only Encoded is carried over, so every value Decode yields must have come from the
            // encoded text.
            var license = new ActivationLicense { Encoded = built.Encoded };
            license.Decode();
            return license;
        }

        private static ConfiguratorSettings Settings(string type, string location, string fingerprint, int idActivation)
        {
            var s = new ConfiguratorSettings { IdActivation = idActivation };
            s.License.Type = type;
            s.License.Location = location;
            s.License.Fingerprint = fingerprint;
            s.License.Key = "KEY-1";
            s.License.Tag = "tag";
            s.Engineer.Email = "engineer@example.com";
            s.Engineer.Password = "secret";
            return s;
        }

        [Fact]
        public void BuiltLicenseDecodesAndWritesBackIntoSettings()
        {
            ActivationLicense license = Decoded(Settings("paid", "loc", "fp", 7));

            Assert.True(license.Success);
            // Type comes back as LicenseType and IdActivation as a number, so 7 compares as "7".
            // The engineer's email and password travel in the licence too.
            Assert.Equal(new[] { "loc", "fp", "KEY-1", "engineer@example.com", "tag", "paid", "7", "secret" },
                new[] { license.Location, license.Fingerprint, license.Key, license.Email, license.Tag, license.LicenseType, license.IdActivation.ToString(), license.Password });
            // ToSettings copies the licence fields into the settings it is given and returns them.
            // Date is compared with ActivationDate, whose value the test doesn't fix.
            ConfiguratorSettings back = license.ToSettings(new ConfiguratorSettings());
            Assert.Equal(new[] { "loc", "fp", "KEY-1", "engineer@example.com", "tag", "paid", license.ActivationDate },
                new[] { back.License.Location, back.License.Fingerprint, back.License.Key, back.License.Email, back.License.Tag, back.License.Type, back.License.Date });
        }

        [Fact]
        public void BadOrEmptyLicenseFailsAndBadOneIsLogged()
        {
            File.Delete("LogFile.xml");
            var empty = new ActivationLicense();
            empty.Decode();
            Assert.False(empty.Success);
            // An empty licence fails without writing a log, while undecodable text logs a "License
            // Decode Failure" entry.
            Assert.False(File.Exists("LogFile.xml"));

            var bad = new ActivationLicense { Encoded = "not a licence" };
            bad.Decode();
            Assert.False(bad.Success);
            Assert.Contains("License Decode Failure", File.ReadAllText("LogFile.xml"));
        }

        [Fact]
        public void CollectorReadsThisMachineAndTellsItFromAnother()
        {
            var collector = new Collector();
            collector.Init();
            // other never calls Init, yet the test expects the same fingerprint and location hash
            // from it.
            var other = new Collector();

            Assert.NotEmpty(collector.FingerPrint);
            Assert.NotEmpty(collector.LocationHash);
            Assert.Equal(collector.FingerPrint, other.FingerPrint);
            Assert.Equal(collector.LocationHash, other.LocationHash);
            Assert.True(other.VerifyFingerprint(collector.FingerPrint));
            Assert.True(other.VerifyLocation(collector.LocationHash));
            // Hashes of other text, in the same format, must fail both checks.
            Assert.False(other.VerifyFingerprint(OSInfo.Fingerprint.GetHash("another machine")));
            Assert.False(other.VerifyLocation(OSInfo.Fingerprint.GetHash("another drive")));
        }

        [Fact]
        public void IsActivatedRefusesFailedWrongKeyAndUnactivatedTrialLicenses()
        {
            var collector = new Collector();
            var notDecoded = new ActivationLicense { LicenseType = "site" };
            ActivationLicense paid = Decoded(Settings("paid", collector.LocationHash, collector.FingerPrint, 7));
            ActivationLicense trial = Decoded(Settings("trial", collector.LocationHash, collector.FingerPrint, 0));

            // The licence that was never decoded fails even with the right key. The paid one is
            // checked with a key other than the one built in. The trial one, built with
            // IdActivation 0, is refused even with its own key.
            Assert.False(collector.IsActivated(notDecoded, "KEY-1"));
            Assert.False(collector.IsActivated(paid, "KEY-2"));
            Assert.False(collector.IsActivated(trial, "KEY-1"));
        }

        [Fact]
        public void TamperingTestsPassOnMatchAndLogMismatch()
        {
            var collector = new Collector();
            Assert.True(collector.TestPaidTampering(collector.LocationHash, collector.LocationHash));
            Assert.True(collector.TestTrialTampering(collector.FingerPrint, collector.FingerPrint));
            // The log is cleared after the matching calls, so the entries read below come from the
            // mismatches.
            File.Delete("LogFile.xml");

            // A mismatch returns false and logs its tampering message.
            Assert.False(collector.TestPaidTampering(collector.LocationHash, "moved"));
            Assert.False(collector.TestTrialTampering("copied", collector.FingerPrint));
            string log = File.ReadAllText("LogFile.xml");
            Assert.Contains("Paid License Tampering.", log);
            Assert.Contains("Trial License Tampering.", log);
        }

        [Fact]
        public void StringMatchComparesExactly()
        {
            // Case matters, so "key-1" doesn't match "KEY-1".
            Assert.True(new Checker().StringMatch("KEY-1", "KEY-1"));
            Assert.False(new Checker().StringMatch("KEY-1", "key-1"));
        }
    }
}
