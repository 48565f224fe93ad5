/*
 * Holds a user name, a password and an authentication enum value, and raises PropertyChanged when
 * they are set through the base properties. It converts them to and from a single cookie string of
 * auth, user and optional password, separated by carriage returns and optionally passed through
 * SimpleCrypto. Save and Load store that string in the registry through RegistryUtil. Reset
 * supplies the defaults and is empty here, so WelleTecCredentials overrides it; that override also
 * gives eAuth the concrete enum type that ParseCookie relies on.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using Fax.Cryptography;
using WelleTec.Tools.Crypto;

namespace WelleTec.Tools.Credentials
{
    [Serializable]
    public class Credentials : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected string strUsername = String.Empty;
        [ XmlIgnore() ]
        protected string strPassword = String.Empty;
        /// <summary>
        /// Typed only as Enum, so its runtime type decides which enum ParseCookie parses into.
        /// While it is null, eAuth.GetType in ParseCookie throws, the catch returns false, and Load
        /// falls back to its default.
        /// </summary>
        protected Enum eAuth;

        public Credentials()
        {
            // Calling the virtual Reset here runs a subclass override before that subclass's
            // constructor body, which is how WelleTecCredentials gets its defaults.
            Reset();
        }

        public Credentials(String strUsername,
                           String strPassword,
                           Enum auth)
        {
            this.strUsername = strUsername;
            this.strPassword = strPassword;
            this.eAuth = auth;
        }

        /// <summary>
        /// Does not chain to the default constructor, so Reset is not run. Only the field
        /// initializers and CopyTo on the source set the state, and a subclass override of CopyTo
        /// on other decides what is copied.
        /// </summary>
        public Credentials(Credentials other)
        {
            other.CopyTo(this);
        }

        public virtual void CopyTo(Credentials other)
        {
            other.strUsername = strUsername;
            other.strPassword= strPassword;
            other.eAuth = eAuth;
        }

        public virtual void Reset()
        {
        }

        #region standard method overrides

        /// <summary>
        /// All three fields, including the password, must match. A subclass instance can equal a
        /// base instance that has the same values, because the test uses as and not an exact type
        /// check.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            Credentials other = obj as Credentials;
            if (other == null) return false;

            if (strUsername != other.strUsername)
                return false;

            if (strPassword != other.strPassword)
                return false;

            if (!eAuth.Equals(other.eAuth))
                return false;

            return true;
        }

        /// <summary>
        /// XORs the hashes of the same fields that Equals compares and skips null strings, so
        /// objects that are equal give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;

            if (strUsername != null)
                hash = strUsername.GetHashCode();

            if (strPassword != null)
                hash ^= strPassword.GetHashCode();

            hash ^= eAuth.GetHashCode();

            return hash;
        }

        #endregion

        public string Username
        {
            get { return strUsername; }
            set { strUsername = value; NotifyPropertyChanged("Username"); }
        }

        public string Password
        {
            get { return strPassword; }
            set { strPassword = value; NotifyPropertyChanged("Password"); }
        }

        [XmlIgnore()]
        public Enum Auth
        {
            get { return eAuth; }
            set { eAuth = value; NotifyPropertyChanged("Auth"); }
        }

        /// <summary>
        /// If the registry value is missing, empty or fails to parse, the fields of credDefault are
        /// copied in instead.
        /// </summary>
        public void Load(string strRegPath, string strRegName, bool bDecrypt, Credentials credDefault)
        {
            string strCookie = WelleTec.Tools.Registry.RegistryUtil.GetValue(strRegPath, strRegName, null) as String;
            if (!ParseCookie(strCookie, bDecrypt))
                credDefault.CopyTo(this);
        }

        public void Load(string strRegPath, string strRegName, bool bDecrypt)
        {
            string strCookie = WelleTec.Tools.Registry.RegistryUtil.GetValue(strRegPath, strRegName, null) as String;
            if (!ParseCookie(strCookie, bDecrypt))
                Reset();
        }

        /// <summary>
        /// With bIncludePassword false, only the auth and the user name are written, so a later
        /// Load sets the password to empty.
        /// </summary>
        public void Save(string strRegPath, string strRegName, bool bIncludePassword, bool bEncrypt)
        {
            WelleTec.Tools.Registry.RegistryUtil.
                SetValue(strRegPath, 
                         strRegName, 
                         GetCookie(bIncludePassword, bEncrypt));
        }

        /// <summary>
        /// Example: auth NT, user "bob" and password "pw" give "NT\rbob\rpw". A null user name
        /// yields just "NT", and the password is then left out even if it is set.
        /// </summary>
        public string GetCookie(bool bIncludePassword, bool bEncrypt)
        {
            string strCookie = eAuth.ToString();
            if (strUsername != null)
            {
                strCookie += '\r' + strUsername;

                if (bIncludePassword && strPassword != null)
                    strCookie += '\r' + strPassword;
            }

            if (bEncrypt)
                strCookie = SimpleCrypto.Encrypt(strCookie);

            return strCookie;
        }

        public bool ParseCookie(string strCookie, bool bDecrypt)
        {
            bool bRetVal = false;

            if (strCookie != null && strCookie != String.Empty)
            {
                try
                {
                    if (bDecrypt)
                        strCookie = SimpleCrypto.Decrypt(strCookie, true);

                    // One part gives an empty user and password, and two parts give an empty
                    // password. More than three parts keep the user but set the password to empty,
                    // because only a length of exactly three is read as a password.
                    string[] expression = strCookie.Split('\r');
                    Type t = eAuth.GetType();
                    // Parses the first part as a name of eAuth's current enum type; an unknown
                    // name throws and the method returns false.
                    Enum eType = (Enum)Enum.Parse(t, expression[0]);
                    string strUser = String.Empty;
                    string strPass = String.Empty;
                    if (expression.Length >= 2)
                    {
                        strUser = expression[1];
                        if (expression.Length == 3)
                            strPass = expression[2];
                    }
                    
                    // The fields are assigned only after decryption and parsing have succeeded, so
                    // a failed parse leaves the object unchanged.
                    strUsername = strUser;
                    strPassword = strPass;
                    eAuth = eType;
                    bRetVal = true;
                }
                catch
                {
                    bRetVal = false;
                }
            }

            return bRetVal;
        }
    }

    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class WelleTecCredentials : Credentials
    {
        public WelleTecCredentials()
        {
        }

        public WelleTecCredentials(WelleTecCredentials other)
            : base(other)
        {
        }

        public WelleTecCredentials(String strUsername,
                                   String strPassword,
                                   WelleTecCredentialsAuth auth)
            : base(strUsername, strPassword, auth)
        {
        }

        public override void Reset()
        {
            base.Reset();
            strUsername = String.Empty;
            strPassword = String.Empty;
            eAuth = WelleTecCredentialsAuth.NT;
        }

        /// <summary>
        /// Hides the base Auth with a typed view. The getter casts eAuth and throws if it holds a
        /// different enum type. The setter writes the field directly without raising
        /// PropertyChanged.
        /// </summary>
        public new WelleTecCredentialsAuth Auth
        {
            get { return (WelleTecCredentialsAuth)eAuth; }
            set { eAuth = value; }
        }
    }
}
