/*
 * Decodes a license code into a LicensedFeatures object. A string code is decrypted by
 * WelleTecCrypto and turned into bytes by BumpDecoder; a byte array can also be passed in
 * directly. Each private property reads one fixed byte offset or bit mask from that array.
 * GetLicensedFeatures reads all of them at once, so the array must hold at least 20 bytes or an
 * IndexOutOfRangeException is thrown. Validity is computed once in the constructor, and nothing
 * else consults it.
 */
using System;
using WelleTec.Tools.Crypto;

namespace WelleTec.Tools.Bump
{
    public class BumpBits
    {
		/// <summary>
		/// Flag bits of BData1 (bytes[12]), one feature per bit. The top bit is only reported
		/// through Reserved1Set.
		/// </summary>
		const byte BDATA1_SBS           = 0x01;
        const byte BDATA1_SATELLITE     = 0x02;
        const byte BDATA1_PRODUCTION    = 0x04;
        const byte BDATA1_IPPLUS        = 0x08;
        const byte BDATA1_TELECONNECT   = 0x10;
        const byte BDATA1_DOCSONDEMAND  = 0x20;
        const byte BDATA1_ENTERPRISE    = 0x40;
        const byte BDATA1_RESERVED      = 0x80;

        /// <summary>
        /// Flag bits of BData2 (bytes[13]). They are written in decimal but are the same single-bit
        /// positions as the hex masks.
        /// </summary>
        const byte BDATA2_PDFMODULE     = 1;
        const byte BDATA2_PRODFILTER    = 2;
        const byte BDATA2_PRODNOTIFY    = 4;
        const byte BDATA2_SECUREDOC     = 8;
        const byte BDATA2_OCRCONVERTER  = 16;
        const byte BDATA2_INTERNETLINK  = 32;
        const byte BDATA2_OCRROUTER     = 64;
        const byte BDATA2_RESERVED      = 128;

        const byte BDATA3_EXCHANGEGATE  = 0x01;
        const byte BDATA3_NOTESGATE     = 0x02;
        const byte BDATA3_PRODLITE      = 0x04;
        const byte BDATA3_WEBCLIENT     = 0x08;
        /// <summary>
        /// This is not a flag: bits 4-6 of BData3 hold the three high bits of the 11-bit channel
        /// count that MaximumChannels assembles.
        /// </summary>
        const byte BDATA3_CHANNELSHI    = 0x70;
        const byte BDATA3_RESERVED      = 0x80;

        const byte BDATA4_EDC           = 0x01;
        const byte BDATA4_SNMP          = 0x02;
        const byte BDATA4_SAP           = 0x04;
        const byte BDATA4_FINANCIAL     = 0x08;
        const byte BDATA4_PRODLITE2     = 0x10;
        const byte BDATA4_ENCRYPTION    = 0x20;
        const byte BDATA4_ALERTING      = 0x40;
        const byte BDATA4_RESERVED      = 0x80;

        /// <summary>
        /// Masks over the 32-bit BData5 word. The low bits are feature flags, and the top four bits
        /// hold the license version ordinal that BumpVersion decodes.
        /// </summary>
        const uint ULDATA5_SMS          = 0x01;
        const uint ULDATA5_DND          = 0x02;
        const uint ULDATA5_COLLECTIVE   = 0x04;
        const uint ULDATA5_BARCODE      = 0x08;
        const uint ULDATA5_SPDF         = 0x10;
        const uint ULDATA5_IMAGEENHANCE = 0x20;
        const uint ULDATA5_VERSIONORDINAL = 0xF0000000;
        /// <summary>
        /// Compared against the signed 32-bit expiration field. When the field holds exactly this
        /// value, ExpirationDate returns DateTime.MaxValue instead of a real date.
        /// </summary>
        const int  BUMP_EVAL_UNLIMITED = -2137746388;
        
        /// <summary>
        /// Decoded license bytes. Offsets 0-3 hold the expiration, 4 the low channel byte, 5-8 the
        /// RunBump date, 9 the users and demo bit, 12-15 the flag bytes and 16-19 BData5.
        /// </summary>
        private readonly byte[] bytes;
        /// <summary>
        /// Set once by each public constructor from BumpDecoder.IsValid. The property getters read
        /// the bytes whether or not this is true.
        /// </summary>
        private readonly bool isValid;

        private BumpBits() {}

        /// <summary>
        /// Runs decrypt, then decode, then validate. Any exception from the crypto or decoder call
        /// propagates out of the constructor.
        /// </summary>
        public BumpBits(string encryptedBumpCode)
        {
            string decrypted_string = WelleTecCrypto.Decrypt(encryptedBumpCode);
            bytes = BumpDecoder.Decode(decrypted_string);
            isValid = BumpDecoder.IsValid(bytes);
        }

        /// <summary>
        /// Stores the caller's array reference without copying it, so later changes to that array
        /// change every property read here.
        /// </summary>
        public BumpBits(byte[] bitArray)
        {
            this.bytes = bitArray;
            isValid = BumpDecoder.IsValid(bytes);
        }

        public bool IsValid
        {
            get { return isValid; }
        }

        /// <summary>
        /// Copies every decoded property into a new LicensedFeatures. It reads the bytes regardless
        /// of IsValid, and it throws InvalidOperationException when the version ordinal is outside
        /// 0-5. ImageEnhancement is not copied.
        /// </summary>
        public LicensedFeatures GetLicensedFeatures()
        {
            LicensedFeatures features = new LicensedFeatures();

            features.MaximumChannels = this.MaximumChannels;
            
            features.MaximumUsers = this.MaximumUsers;
           
            features.IsSmallBusinessServer = this.IsSmallBusinessServer;
            features.IsSatelliteServer = this.IsSatelliteServer;
            features.IsEnterpriseServer = this.IsEnterpriseServer;
            features.IsBusinessServer = this.IsBusinessServer;
            features.IsDemo = this.IsDemo;

            //  WelleTec Features (may be licensed on any server type)
            features.ProductionEnabled = this.ProductionEnabled;
            features.TeleConnectEnabled = this.TeleConnectEnabled;
            features.DocsOnDemandEnabled = this.DocsOnDemandEnabled;
            features.InternetLinkEnabled = this.InternetLinkEnabled;
            features.OcrConverterEnabled = this.OcrConverterEnabled;
            features.OcrRouterEnabled = this.OcrRouterEnabled;
            features.PdfModuleEnabled = this.PdfModuleEnabled;
            features.ProductionFilterEnabled = this.ProductionFilterEnabled;
            features.ProductionNotifyEnabled = this.ProductionNotifyEnabled;
            features.SecureDocsEnabled = this.SecureDocsEnabled;
            features.ExchangeGatewayEnabled = this.ExchangeGatewayEnabled;
            features.NotesGatewayEnabled = this.NotesGatewayEnabled;
            features.ProductionLiteEnabled = this.ProductionLiteEnabled;
            features.ProductionLite2Enabled = this.ProductionLite2Enabled;
            features.WebClientEnabled = this.WebClientEnabled;
            features.AlertingEnabled = this.AlertingEnabled;
            features.EdcEnabled = this.EdcEnabled;
            features.FinancialEnabled = this.FinancialEnabled;
            features.SapEnabled = this.SapEnabled;
            features.SnmpAlertingEnabled = this.SnmpAlertingEnabled;

            features.IsIpPlus = this.IsIpPlus;
            features.EncryptionEnabled = this.EncryptionEnabled;
            features.CollectiveEnabled = this.CollectiveEnabled;
            features.BarcodeEnabled = this.BarcodeEnabled;
            features.DoNotDialEnabled = this.DoNotDialEnabled;
            features.SmsEnabled = this.SmsEnabled;

            features.ExpirationDate = this.ExpirationDate;
            features.RunBumpDate = this.RunBumpDate;
            features.LicenseVersion = this.BumpVersion;

            features.SPDFEnabled = this.SPDFEnabled;
            return features;
        }

        #region Properties

        private int MaximumUsersRaw
        {
            get
            {
                // Byte 10, upper 7 bits: maximum configuration users
                // Values 0-50 are taken as is
                // Values 51-127 are maxUsers = (value - 50) * 5 + 50
                int maxUsersRaw = bytes[9] >> 1;
                // Example: bytes[9] = 0xC9 gives 201 >> 1 = 100, then (100 - 50) * 5 + 50 = 300.
                // The largest raw value, 127, maps to 435.
                if (maxUsersRaw > 50)
                {
                    maxUsersRaw = (maxUsersRaw - 50) * 5 + 50;
                }
                return maxUsersRaw;
            }
        }

        private int MaximumUsers
        {
            get
            {
                int maxUsers = this.MaximumUsersRaw;
                if (maxUsers == 0)
                {
                    // A raw value of 0 means unlimited users, so callers see Int32.MaxValue rather
                    // than zero.
                    maxUsers = Int32.MaxValue; // Unlimited
                }
                return maxUsers;
            }
        }

        private int MaximumChannels
        {
            get
            {
                // This calculates the correct number of channels accounting for the high and low bits.
                // The maximum number of channels is 0x7ff (2047)
                int max_channels = (int)(bytes[4] | (BDATA3_CHANNELSHI & BData3) << 4);
                return max_channels;
            }
        }

        private bool IsSmallBusinessServer
        {
            get { return ((this.BData1 & BDATA1_SBS) != 0); }
        }

        private bool IsSatelliteServer
        {
            get { return ((this.BData1 & BDATA1_SATELLITE) != 0); }
        }

        private bool IsEnterpriseServer
        {
            get { return ((this.BData1 & BDATA1_ENTERPRISE) != 0); }
        }

        private bool IsDemo
        {
            // Bit 0 of bytes[9] is the demo flag. It shares that byte with the user count, which
            // is why MaximumUsersRaw shifts it away.
            get { return ((this.bytes[9] & 1) != 0); }
        }
        
        /*
         *  WelleTec Features
         *  May be licensed on any server type
         */
        
        private bool IsBusinessServer
        {
            get
            {
                // Business server is the fallback type: it is true only when none of the SBS,
                // satellite or enterprise bits of BData1 is set.
                return (! IsSmallBusinessServer) && (! IsSatelliteServer) && (! IsEnterpriseServer);
            }
        }

        private bool ProductionEnabled
        {
            get { return ((this.BData1 & BDATA1_PRODUCTION) != 0); }
        }

        private bool TeleConnectEnabled
        {
            get { return ((this.BData1 & BDATA1_TELECONNECT) != 0); }
        }

        private bool DocsOnDemandEnabled
        {
            get { return ((this.BData1 & BDATA1_DOCSONDEMAND) != 0); }
        }
        
        private bool InternetLinkEnabled
        {
            get { return ((this.BData2 & BDATA2_INTERNETLINK) != 0); }
        }

        private bool OcrConverterEnabled
        {
            get { return ((this.BData2 & BDATA2_OCRCONVERTER) != 0); }
        }

        private bool OcrRouterEnabled
        {
            get { return ((this.BData2 & BDATA2_OCRROUTER) != 0); }
        }

        private bool PdfModuleEnabled
        {
            get { return ((this.BData2 & BDATA2_PDFMODULE) != 0); }
        }

        private bool ProductionFilterEnabled
        {
            get { return ((this.BData2 & BDATA2_PRODFILTER) != 0); }
        }

        private bool ProductionNotifyEnabled
        {
            get { return ((this.BData2 & BDATA2_PRODNOTIFY) != 0); }
        }
        
        private bool SecureDocsEnabled
        {
            get { return ((this.BData2 & BDATA2_SECUREDOC) != 0); }
        }

        private bool ExchangeGatewayEnabled
        {
            get { return ((this.BData3 & BDATA3_EXCHANGEGATE) != 0); }
        }

        private bool NotesGatewayEnabled
        {
            get { return ((this.BData3 & BDATA3_NOTESGATE) != 0); }
        }
                
        private bool ProductionLiteEnabled
        {
            get { return ((this.BData3 & BDATA3_PRODLITE) != 0); }
        }

        private bool ProductionLite2Enabled
        {
            get { return ((this.BData4 & BDATA4_PRODLITE2) != 0); }
        }

        private bool WebClientEnabled
        {
            get { return ((this.BData3 & BDATA3_WEBCLIENT) != 0); }
        }
        
        private bool AlertingEnabled
        {
            get { return ((this.BData4 & BDATA4_ALERTING) != 0); }
        }
        
        private bool EdcEnabled
        {
            get { return ((this.BData4 & BDATA4_EDC) != 0); }
        }

        private bool FinancialEnabled
        {
            get { return ((this.BData4 & BDATA4_FINANCIAL) != 0); }
        }

        private bool SapEnabled
        {
            get { return ((this.BData4 & BDATA4_SAP) != 0); }
        }

        private bool SnmpAlertingEnabled
        {
            get { return ((this.BData4 & BDATA4_SNMP) != 0); }
        }
        private bool IsIpPlus
        {
            get { return ((this.BData1 & BDATA1_IPPLUS) != 0); }
        }

        private bool EncryptionEnabled
        {
            get { return ((this.BData4 & BDATA4_ENCRYPTION) != 0); }
        }
                
        /*
         *  WelleTec Settings
         *  May be licensed on any server type
         */
        private bool CollectiveEnabled
        {
            // The BData5 flags are tested against the assembled 32-bit value, not a single byte.
            get { return ((this.BData5 & ULDATA5_COLLECTIVE) != 0); }
        }

        private bool BarcodeEnabled
        {
            get { return ((this.BData5 & ULDATA5_BARCODE) != 0); }
        }

        private bool SPDFEnabled
        {
            get { return ((this.BData5 & ULDATA5_SPDF) != 0); }
        }

        private bool DoNotDialEnabled
        {
            get { return ((this.BData5 & ULDATA5_DND) != 0); }
        }

        private bool SmsEnabled
        {
            get { return ((this.BData5 & ULDATA5_SMS) != 0); }
        }

        private bool ImageEnhancement
        {
            get { return ((this.BData5 & ULDATA5_IMAGEENHANCE) != 0); }
        }

        /*
         *	Bytes 1-4	Expiration date (seconds after 01/01/70), LITTLE ENDIAN.
         *	If equal to BUMP_EVAL_UNLIMITED, server is unlimited in time
         */
        private DateTime ExpirationDate
        {
            get
            {
                // Copies bytes 0-3 into a new array so BitConverter can read them from index 0.
                // BitConverter uses the host's byte order.
                byte[] byteGroup = new byte[] { bytes[0], bytes[1], bytes[2], bytes[3] };
                int expirationSeconds = BitConverter.ToInt32(byteGroup, 0);

                DateTime expirationDate;
                // The sentinel check comes before the epoch conversion, so the sentinel is never
                // turned into a real date.
                if (expirationSeconds == BUMP_EVAL_UNLIMITED)
                {
                    expirationDate = DateTime.MaxValue;     // Unlimited Evaluation
                }
                else
                {
                    DateTime dtOrigin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
                    // Epoch seconds are added to 1970-01-01 with Local kind. Negative values yield
                    // dates before 1970.
                    expirationDate = dtOrigin.AddSeconds(expirationSeconds);
                }
                return expirationDate;
            }
        }

        /*
         *	License scheme 8.7 added a RunBump date field
         */
        private DateTime RunBumpDate
        {
            get
            {
                // Bytes 5-8 form the RunBump field, read the same way as the expiration field.
                byte[] byteGroup = new byte[] { bytes[5], bytes[6], bytes[7], bytes[8] };
                int bump_long = BitConverter.ToInt32(byteGroup, 0);

                DateTime runBumpDate;
                // Zero is treated as no date at all and maps to DateTime.MinValue, not to the 1970
                // origin.
                if (bump_long == 0)
                {
                    runBumpDate = DateTime.MinValue;     // This server does not call home
                }
                else
                {
                    DateTime dtOrigin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
                    runBumpDate = dtOrigin.AddSeconds(bump_long);
                }
                return runBumpDate;
            }
        }

        private LicenseVersionType BumpVersion
        {
            get
            {
                // The top nibble gives 0-15. Example: bytes[19] = 0x30 makes BData5 0x30xxxxxx,
                // which shifts to 3, which is NineThree.
                uint versionOrdinal = (this.BData5 & ULDATA5_VERSIONORDINAL) >> 28;
                switch (versionOrdinal)
                {
                    case 0: return LicenseVersionType.EightFiveOrLess;
                    case 1: return LicenseVersionType.EightSeven;
                    case 2: return LicenseVersionType.NineZero;
                    case 3: return LicenseVersionType.NineThree;
                    case 4: return LicenseVersionType.NineFour;
                    case 5: return LicenseVersionType.TenZero;

                    // Ordinals 6-15 have no mapping and throw. That exception also escapes from
                    // GetLicensedFeatures.
                    default:
                        throw new InvalidOperationException(String.Format("Bump Version Ordinal: {0}, is invalid.", versionOrdinal));
                }
            }
        }

        protected bool Reserved1Set
        {
            get { return ((this.BData1 & BDATA1_RESERVED) != 0); }
        }

        protected bool Reserved2Set
        {
            get { return ((this.BData2 & BDATA2_RESERVED) != 0); }
        }
        
        protected bool Reserved3Set
        {
            get { return ((this.BData3 & BDATA3_RESERVED) != 0); }
        }
        
        /// <summary>
        /// True when any of bits 4-6 of BData3 is set, which means the channel count is at least
        /// 256.
        /// </summary>
        protected bool ChannelHiSet
        {
            get { return ((this.BData3 & BDATA3_CHANNELSHI) != 0); }
        }
        
        protected bool Reserved4Set
        {
            get { return ((this.BData4 & BDATA4_RESERVED) != 0); }
        }

        /// <summary>
        /// The flag bytes BData1-BData4 sit at fixed offsets 12-15 of the decoded array.
        /// </summary>
        private byte BData1
        {
            get { return bytes[12]; }
        }

        private byte BData2
        {
            get { return bytes[13]; }
        }

        private byte BData3
        {
            get { return bytes[14]; }
        }

        private byte BData4
        {
            get { return bytes[15]; }
        }

        private uint BData5
        {
            get
            {
                // Assembles bytes 16-19 little-endian, lowest byte first. The shift by 24 can
                // yield a negative int, but the uint cast keeps the same bits.
                return (uint)(bytes[16] | bytes[17] << 8 | bytes[18] << 16 | bytes[19] << 24);
            }
        }

        #endregion
    }
}
