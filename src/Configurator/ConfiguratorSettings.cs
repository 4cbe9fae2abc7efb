/*
 * Plain holders for licence settings, the engineer's login and the activation number, which the
 * host program and tests fill in before ActivationLicense.BuildLicense.
 */
namespace Configurator
{
    public class ConfiguratorSettings
    {
        /// <summary>
        /// Both parts are created with the object, so callers can set License and Engineer fields
        /// right after new.
        /// </summary>
        public LicenseSettings License { get; set; } = new LicenseSettings();
        public EngineerSettings Engineer { get; set; } = new EngineerSettings();
        public int IdActivation { get; set; }
    }

    public class LicenseSettings
    {
        public string Type { get; set; }
        public string Date { get; set; }
        public string Email { get; set; }
        public string Fingerprint { get; set; }
        public string Key { get; set; }
        public string Location { get; set; }
        public string Tag { get; set; }
    }

    public class EngineerSettings
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
