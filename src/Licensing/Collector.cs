/*
 * Gathers two identifiers of the running machine: a fingerprint from OSInfo, and a location hash
 * derived from the drive that holds the entry assembly. Both are fetched lazily on the first read
 * of their properties, or eagerly through Init, and are cached in fields for later comparisons.
 * IsActivated decides by license type whether a decoded ActivationLicense is valid here. It uses
 * VerifyLocation and VerifyFingerprint, which also set the Verified flags. The two tampering tests
 * compare the cached values against both the activation copy and the settings copy, and log an
 * error when either one differs.
 */
using System;
using System.Linq;
using ErrorSystem;
using System.Reflection;
using OSInfo;
using System.IO;
using Configurator;
using System.Management;


namespace Licensing
{
    public class Collector
    {
        /// <summary>
        /// The initializer reads constants declared below; const values are fixed at compile time,
        /// so the field order does not matter.
        /// </summary>
        private readonly XmlLogger _log = new XmlLogger(ClientId, AppId, "LogFile.xml");
        #region variables
        private const string AppId = "APP_ID_PLACEHOLDER";
        private const string ClientId = "CLIENT_ID_PLACEHOLDER";
        
        private const string Module = "Collector";
        private const bool LogEnabled = true;
        
        private string _asmDrive;
        private DriveData _driveInfo;
        private string _fingerPrint;
        private string _locationHash;
        private string _rawDecoded;
        private bool _verifiedFingerprint;
        private bool _verifiedLocation;
        #endregion

        #region properties

        private string AssemblyDrive
        {
            get { return _asmDrive; }
            set { _asmDrive = value; }
        }

        public DriveData DriveInfo
        {
            get { return _driveInfo; }
            private set { _driveInfo = value; }
        }

        /// <summary>
        /// The first read triggers GetFingerprint, and the value is then served from the cached
        /// field.
        /// </summary>
        public string FingerPrint
        {
            get
            {
                if (String.IsNullOrEmpty(_fingerPrint))
                {
                    GetFingerprint();
                }
                return _fingerPrint;
            }
            private set { _fingerPrint = value; }
        }

        /// <summary>
        /// Lazily calls GetDriveInfo. If the drive lookup fails, the hash stays null and the next
        /// read tries the lookup again.
        /// </summary>
        public string LocationHash
        {
            get
            {
                if (String.IsNullOrEmpty(_locationHash))
                {
                    GetDriveInfo();         
                }
                return _locationHash;
            }
            private set { _locationHash = value; }
        }

        public string RawDecoded
        {
            get { return _rawDecoded; }
            set { _rawDecoded = value; }
        }

        /// <summary>
        /// Set only by a successful VerifyFingerprint and never reset to false.
        /// </summary>
        public bool VerifiedFingerprint
        {
            get { return _verifiedFingerprint; }
        }

        public bool VerifiedLocation
        {
            get { return _verifiedLocation; }
        }

        #endregion

        public Collector()
        {
            _log.Enabled = LogEnabled;
        }

        /// <summary>
        /// Queries OSInfo for the machine fingerprint and caches it in _fingerPrint through the
        /// private setter.
        /// </summary>
        private string GetFingerprint()
        {
            _log.Write("Start Fingerprint");
            FingerPrint = OSInfo.Fingerprint.Value();
            _log.Write("Done Fingerprint");
            return FingerPrint;
        }

        /// <summary>
        /// Fills both cached identifiers up front, so later property reads and verifications do not
        /// start the lookups themselves.
        /// </summary>
        public void Init()
        {
            GetDriveInfo();
            GetFingerprint();
        }

        /// <summary>
        /// Checks run in order. A failed decode always rejects, and 'site' accepts with no machine
        /// checks. 'paid' needs a matching location hash, a key equal to the caller's key, and a
        /// positive activation id. 'trial' needs matching location and fingerprint and a positive
        /// id. Type strings compare case-sensitively, and any other type returns false. For
        /// example, a paid license with IdActivation 0 is rejected even when location and key
        /// match.
        /// </summary>
        public bool IsActivated(ActivationLicense license, string key)
        {
            if (!license.Success)
            {
                return false;
            }

            else if (license.LicenseType == "site")
            {
                return true;
            }

            else if (license.LicenseType == "paid" && VerifyLocation(license.Location) && key.CompareTo(license.Key) == 0 && license.IdActivation > 0)
            {
                return true;
            }

            else if (license.LicenseType == "trial" && VerifyLocation(license.Location) && VerifyFingerprint(license.Fingerprint) && license.IdActivation > 0)
            {
                return true;
            }

            return false;
        }

        public void PrintToConsole()
        {
            Console.WriteLine("Assembly Drive: " + AssemblyDrive);
            Console.WriteLine("Location Hash: " + LocationHash);
            Console.WriteLine("Fingerprint: " + FingerPrint);
        }

        /// <summary>
        /// Returns true only when the current location hash equals both the activation copy and the
        /// settings copy. Otherwise it logs which of the two matched, for example 'Activation: True
        /// Settings: False'.
        /// </summary>
        public bool TestPaidTampering(string activationLocation, string settingsLocation)
        {
            bool activationMatch = LocationHash.CompareTo(activationLocation) == 0;
            bool settingsMatch = LocationHash.CompareTo(settingsLocation) == 0;

            if (activationMatch && settingsMatch)
            {
                return true;
            }

            var le = new LogEntry(Module, "Paid License Tampering.")
        {
            Severity = SeverityLevel.Error,
            EntryType = LogEntryType.Infrastructure,
            Id = "100",
            Message = String.Format("Activation: {0}  Settings: {1}", activationMatch, settingsMatch),
            Method = MethodBase.GetCurrentMethod().Name
        };
            _log.WriteError(le);

            return false;
        }

        /// <summary>
        /// Same pattern as TestPaidTampering, but compares fingerprints with an ordinal comparison.
        /// </summary>
        public bool TestTrialTampering(string activationFingerprint, string settingsFingerprint)
        {
            bool activationMatch = String.Compare(FingerPrint, activationFingerprint, StringComparison.Ordinal) == 0;
            bool settingsMatch = String.Compare(FingerPrint, settingsFingerprint, StringComparison.Ordinal) == 0;

            if (activationMatch && settingsMatch)
            {
                return true;
            }

            var le = new LogEntry(Module, "Trial License Tampering.")
            {
                Severity = SeverityLevel.Error,
                EntryType = LogEntryType.Infrastructure,
                Id = "100",
                Message = String.Format("Activation: {0}  Settings: {1}", activationMatch, settingsMatch),
                Method = MethodBase.GetCurrentMethod().Name
            };
            _log.WriteError(le);

            return false;
        }

        /// <summary>
        /// Uses culture-sensitive CompareTo against the cached fingerprint. A mismatch returns
        /// false with no log entry and leaves VerifiedFingerprint unchanged.
        /// </summary>
        public bool VerifyFingerprint(string test)
        {
            _log.Write("Start Verify Fingerprint ");
            if (FingerPrint != null && FingerPrint.CompareTo(test)==0)
            {
                _verifiedFingerprint = true;
                _log.Write("Verify Fingerprint Complete.");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the current location hash with test using an ordinal comparison, and sets
        /// VerifiedLocation on a match. Any exception is logged as Fatal and the method returns
        /// false.
        /// </summary>
        public bool VerifyLocation(string test)
        {
            _log.Write("Start Verify Location");
            try
            {
                if (String.Compare(OSInfo.OSInfo.GetOperatingSystemName(),
                                              "Windows XP", StringComparison.Ordinal) == 0)
                {
                    /* No verification can be done on this os at this time. This could be a fatal flaw. */
                    return true;
                }

                _log.Write("Get Drive Info");
                if (String.IsNullOrEmpty(LocationHash))
                {
                    GetDriveInfo();       
                }
                _log.Write("Final Compare");
                if (LocationHash != null && String.Compare(LocationHash, test, StringComparison.Ordinal) == 0)
                {
                    _verifiedLocation = true;
                    return true;
                }
            } catch (Exception ex)
                {
                    var le = new LogEntry (Module, "Error verififying location." )
                    {
                      Severity = SeverityLevel .Fatal , EntryType = LogEntryType .General , Id = "300", Message = ex .Message, StackTrace = ex .StackTrace, Method = MethodBase .GetCurrentMethod().Name
                    };
                    _log.WriteError(le);
                }
            return false;
        }

        /// <summary>
        /// Finds the root of the entry assembly's location; for an assembly under C:\App, the root
        /// 'C:\' is trimmed to 'C:'. It then asks DriveIdInfo for that drive's details. Returns
        /// null when no details come back or an exception is caught. A ManagementException gets its
        /// own log entry, separate from the general handler.
        /// </summary>
        private DriveData GetDriveInfo()
        {
            _log.Write("Start Drive Info");
        try
        {
            var codebaseValue = new Uri(System.Reflection.Assembly.GetEntryAssembly().CodeBase);
            AssemblyDrive = Path.GetPathRoot(codebaseValue.LocalPath).TrimEnd(Path.DirectorySeparatorChar);
            DriveInfo = DriveIdInfo.GetDetailsFromDrive(AssemblyDrive);
            
        
        if (DriveInfo != null)
        {
            _log.Write("Build Location Hash");
            // The hash of the drive's raw details becomes the location identity that
            // VerifyLocation and TestPaidTampering compare against.
            LocationHash = Fingerprint.GetHash(DriveInfo.Raw);
            _log.Write("Done Drive Info");
            return DriveInfo;
        }
        }
        catch (ManagementException ex)
                {
                    var le = new LogEntry(Module, "Windows Management Exception.")
                    {
                        Severity = SeverityLevel.Fatal,
                        EntryType = LogEntryType.General,
                        Id = "300",
                        Message = "This error is often caused from running on XP or similar legacy systems." + ex.Message,
                        StackTrace = ex.StackTrace,
                        Method = MethodBase.GetCurrentMethod().Name
                    };
                    _log.WriteError(le);
                }
        
        catch (Exception ex)
        {
            var le = new LogEntry (Module, "Failed to Get Drive Information." )
                {
                  Severity = SeverityLevel .Fatal , EntryType = LogEntryType .General , Id = "300", Message = ex .Message, StackTrace = ex .StackTrace, Method = MethodBase .GetCurrentMethod().Name
                };
            _log.WriteError(le);
        }
        return null;
        }

    /// <summary>
    /// Logs the assembly drive and the raw drive details at Fatal severity. DriveInfo must already
    /// be set, or reading Raw throws.
    /// </summary>
    private void ReportDriveInfo()
    {
        var le = new LogEntry (Module, "Raw Drive Information" )
                {
                    Severity = SeverityLevel.Fatal,
                    EntryType = LogEntryType.General,
                    Id = "300",
                    Message = String.Format("Assembly Drive: {0}   Raw Info: {1}",AssemblyDrive, DriveInfo.Raw),
                    Method = MethodBase .GetCurrentMethod().Name
                };
        _log.WriteError(le);
    }
    }
}
