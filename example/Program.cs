// A short host program: calls each part of the Security library once.
using System;
using Configurator;
using Licensing;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Both the email (args[0]) and the licence key (args[1]) are needed by the calls
            // below.
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: Example.exe EMAIL LICENSE-KEY");
                return;
            }
            var collector = new Collector();
            collector.Init();
            collector.PrintToConsole();
            Console.WriteLine("Ping: " + WebService.Ping());
            // The two web calls only print their answers; the licence below is built from local
            // values whatever they return.
            ResponseSet trial = WebService.SubmitForTrial(collector.FingerPrint, args[0], args[1]);
            Console.WriteLine("Trial: {0} {1}", trial.Success, trial.Message);
            ResponseSet activation = WebService.Activate(collector.FingerPrint, collector.LocationHash, Environment.MachineName, args[1], "example");
            Console.WriteLine("Activation: {0} {1}", activation.Success, activation.Message);
            // The settings repeat what was sent for activation: the same key, fingerprint,
            // location hash and tag.
            var settings = new ConfiguratorSettings();
            settings.License.Email = args[0];
            settings.License.Key = args[1];
            settings.License.Fingerprint = collector.FingerPrint;
            settings.License.Location = collector.LocationHash;
            settings.License.Tag = "example";
            var license = new ActivationLicense();
            license.BuildLicense(settings);
            Console.WriteLine("Encoded: " + license.Encoded);
            // A second instance holding only the encoded text is decoded, as a licence read back
            // from storage would be, before IsActivated checks it against the key.
            var stored = new ActivationLicense { Encoded = license.Encoded };
            stored.Decode();
            Console.WriteLine("IsActivated: " + collector.IsActivated(stored, args[1]));
        }
    }
}
