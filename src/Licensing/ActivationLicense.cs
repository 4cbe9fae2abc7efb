/*
 * Holds one machine's license as separate fields and converts them to and from a pipe-delimited
 * plain string (Decoded) and its encrypted form (Encoded). BuildLicense fills the fields from
 * ConfiguratorSettings, stamps the current time and joins them. Setting Decoded re-encrypts into
 * Encoded as a side effect, so building a license yields both forms at once. Decode runs the
 * reverse path: it decrypts Encoded and splits it back into the nine fields in the same order,
 * setting Success only when every step completes. ToSettings copies the fields back into settings
 * but leaves out the password and the activation id.
 */
using System;
using System.Linq;
using ErrorSystem;
using System.Reflection;
using Security;
using Configurator;


namespace Licensing
{
    public class ActivationLicense
    {
private string _location;
private string _fingerprint;
private string _key;
private string _email;
private string _tag;
private string _licenseType;
private string _activationDate;
private string _password;
private string _encoded;
private string _decoded;
private bool _success;
private int _idactivation;
private const string ClientId = "CLIENT_ID_PLACEHOLDER";
private const string AppId = "APP_ID_PLACEHOLDER";
private const string Module = "ActivationLicense";

        #region variables

       public string Location
       {
           get { return _location; }
           set { _location = value; }
       }
       public string Fingerprint
       {
           get { return _fingerprint; }
           set { _fingerprint = value; }
       }
       public string Key
       {
           get { return _key; }
           set { _key = value; }
       }
       public string Email
       {
           get { return _email; }
           set { _email = value; }
       }
       public string Tag
       {
           get { return _tag; }
           set { _tag = value; }
       }
       public string LicenseType
       {
           get { return _licenseType; }
           set { _licenseType = value; }
       }
       public string ActivationDate
       {
           get { return _activationDate; }
           set { _activationDate = value; }
       }
       public string Password
       {
           get { return _password; }
           set { _password = value; }
       }
       public string Encoded
       {
           get { return _encoded; }
           set { _encoded = value; }
       }
       public string Decoded
       {
           get { return _decoded; }
           // Each assignment also overwrites Encoded with the encryption of the new value; setting
           // Encoded directly does not change Decoded.
           set { _decoded = value;
           _encoded = Encryption.Encrypt(_decoded);
           }
       }
       public bool Success
       {
           get { return _success;}
           set { _success = value;}
       }
       public int IdActivation
       {
           get { return _idactivation; }
           set { _idactivation = value; }
       }

        #endregion

       /// <summary>
       /// Writes seven license fields into settings.License and returns the same object; Password
       /// and IdActivation are not copied. settings and its License must be non-null.
       /// </summary>
       public ConfiguratorSettings ToSettings(ConfiguratorSettings settings)
       {
           settings.License.Type = LicenseType;
           settings.License.Date = ActivationDate;
           settings.License.Email = Email;
           settings.License.Fingerprint = Fingerprint;
           settings.License.Key = Key;
           settings.License.Location = Location;
           settings.License.Tag = Tag;
           return settings;
       }

        /// <summary>
        /// Restores every field from Encoded. A null or empty Encoded sets Success to false and
        /// returns without writing a log entry.
        /// </summary>
        public void Decode()
        {
            XmlLogger l = new XmlLogger(ClientId, AppId,"LogFile.xml");
            try
            {
                if (String.IsNullOrEmpty(Encoded))
                {
                    Success = false;
                    return;
                }
                // Assigning Decoded goes through its setter, so Encoded is replaced by a fresh
                // encryption of the decrypted text.
                Decoded = Encryption.Decrypt(Encoded);
                Console.WriteLine("Decoded length: " + Decoded.Length);
                // The field order must match the array built in BuildLicense: location,
                // fingerprint, key, email, tag, type, date, activation id, password. Fields must
                // not contain '|', because the split has no escaping. Fewer than nine parts throws
                // IndexOutOfRangeException; the catch logs it and leaves Success at its previous
                // value.
                string[] temp = Decoded.Split('|');
                Console.WriteLine("Array Size: " + temp.Length);
                
                Location = temp[0];
                Fingerprint = temp[1];
                Key = temp[2];
                Email = temp[3];
                Tag = temp[4];
                LicenseType = temp[5];
                ActivationDate = temp[6];
                // An empty or non-numeric id becomes 0. For example, '42' gives 42 and 'x' gives
                // 0. IsActivated requires an id above 0 for paid and trial licenses.
                if (!String.IsNullOrEmpty(temp[7])) /* idactivation */
                {
                    temp[7].Trim();
                    if (!String.IsNullOrEmpty(temp[7]))
                    {
                        int idActivation;

                        if (int.TryParse(temp[7], out idActivation))
                        {
                            IdActivation = idActivation;
                        }
                        else
                        {
                            IdActivation = 0;
                        }
                    }
                }
                else
                {
                    IdActivation = 0;
                }
                // Success becomes true only after all nine fields have been read.
                Password = temp[8];
                Success = true;
            }
            catch (Exception ex)
            {
                  // Any decrypt or parse failure is logged as Critical with Id 300, along with the
                  // exception message and stack trace.
                  var le = new LogEntry (Module , "License Decode Failure" )
                {
                      Severity = SeverityLevel .Critical , EntryType = LogEntryType .Application , Id = "300", Message = ex .Message, StackTrace = ex .StackTrace, Method = MethodBase .GetCurrentMethod().Name
                };
                      l.WriteError( le );
            }
        }
      
        /// <summary>
        /// The order matters because BuildLicense reads the fields that ToActivationLicense has
        /// just set.
        /// </summary>
        public void BuildLicense(ConfiguratorSettings s)
        {
           ToActivationLicense(s);
           BuildLicense();
        }

        /// <summary>
        /// Overwrites ActivationDate with the current local time, replacing any date copied from
        /// settings. It then joins the nine fields with '|' and assigns Decoded, which also
        /// refreshes Encoded. String.Join turns null fields into empty segments, and an id of 7
        /// becomes the eighth segment '7'.
        /// </summary>
        public void BuildLicense()
        {
            ActivationDate = DateTime.Now.ToString();
            string[] temp = {Location, Fingerprint,Key,Email,Tag, LicenseType, ActivationDate, IdActivation.ToString(), Password};
Decoded = String.Join("|", temp);
Console.WriteLine("Decoded length: " + Decoded.Length);
        }
        
        /// <summary>
        /// Keeps the existing LicenseType when the settings type is empty. A missing license email
        /// is first filled from the engineer's email, and this also writes back into the settings
        /// object. Password always comes from the engineer section, never from the license section.
        /// </summary>
        private void ToActivationLicense(ConfiguratorSettings s)
        {
            Location = s.License.Location;
            IdActivation = s.IdActivation;
            Tag = s.License.Tag;
            ActivationDate = s.License.Date;
            Console.WriteLine("********** Test Contents of License Type: {0}", s.License.Type);
            if (!String.IsNullOrEmpty(s.License.Type))
            {
                LicenseType = s.License.Type;
            }
           
            
            if (String.IsNullOrEmpty(s.License.Email)) s.License.Email = s.Engineer.Email;
            
            Email = s.License.Email;
            Fingerprint = s.License.Fingerprint;
            Key = s.License.Key;
            Password = s.Engineer.Password;
            
        }
    }
}
