using System;
using System.Text;
using SOLRELIO.Util;
using System.Collections.Generic;
using System.Linq;

namespace SOLRELIO.Common
{
    /// <summary>
    /// NamedProperties.Net wraps a dictionary of Connection Properties with properties and Methods to 
    /// manage the properties
    /// </summary>
    [Serializable]
    public class NamedProperties : SerializableDictionary<string, string>, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Parameterized Constructor initializes the Connection Properties (internal Dictionary)
        /// with properties from the dictionary passed in the argument
        /// </summary>
        public NamedProperties(IDictionary<string, string> dictionary)
            : base(dictionary) { }

        /// <summary>
        /// Parameterless constructor initializes the Connection Properties (internal Dictionary)
        /// to a blank Dictionary
        /// </summary>
        public NamedProperties() { }

        #endregion

        #region Static Methods

        /// <summary>
        /// Splits a string in to a collection of Named Properties separator ";"
        /// </summary>
        /// <returns></returns>
        public static NamedProperties Split(string connectionString)
        {
            Guard.ArgumentNotNullOrEmptyString( connectionString, "connectionString" );

            string[] strCollection = connectionString.Split( ';' );
            NamedProperties param = new NamedProperties();
            foreach( string each in strCollection )
            {
                string[] strPair = each.Split( new[] { '=' }, 2 );
                if( ( strPair != null ) && ( strPair.Length > 1 ) )
                {
                    param[strPair[ 0 ]] = strPair[ 1 ];
                }
            }

            return param;
        }

        /// <summary>
        /// Overriden ToString of .Net, returns a string representation of the connection properties
        /// in the Key=Value;Key=Value format
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            return ToString( this );
        }

        /// <summary>
        /// Utility function returns a string representation of the IDictionary&lt;string,string&gt; using the Key=Value
        /// for all the elements of the collection
        /// </summary>
        /// <param name="namedProperties">NamedProperties</param>
        /// <returns>string</returns>
        public static string ToString( NamedProperties namedProperties )
        {
            Guard.CollectionNotNullOrEmpty( namedProperties, "namedProperties" );

            StringBuilder sb = new StringBuilder();
            foreach( KeyValuePair<string, string> each in namedProperties )
            {
                sb.Append( each.Key );
                sb.Append( "=" );
                sb.Append( each.Value );
                sb.Append( ";" );
            }

            return sb.ToString();
        }

        /// <summary>
        /// Parses the given Address string and returns the list of Integer
        /// this method parses the ranges and the comma seperated ID's
        /// sample Address eg: '1-5, 6-8, 10, 12' then the Outcome of this
        /// function should be (1, 2, 3, 4, 5, 6, 7, 8, 10,12) as an Integer List.
        /// </summary>
        public List<int> ParseToStringList( string address )
        {
            List<int> strList1 = new List<int>();
            //split each of the comma seperated values
            string[] strList = address.Split( ',' );
            if( strList != null )
            {
                //Loop thru each split string
                foreach( string s in strList )
                {
                    string c = s.Trim();
                    //create an array to check if the string contains the hyphen
                    string[] strDelim = c.Split( '-' );
                    if( strDelim != null )
                    {
                        if( strDelim.Length == 1 && !string.IsNullOrEmpty( c ) )
                        {
                            strList1.Add( Convert.ToInt32( c ) );
                        }
                        else
                        {
                            if( ( !string.IsNullOrEmpty( c ) ) )
                            {
                                //Check if it has a - delimiter
                                //gets starts with the startindex based upon the first character of the string
                                int startindex = Convert.ToInt32( strDelim[ 0 ] );
                                //get the end index by using the seconf string
                                int endindex = Convert.ToInt32( strDelim[ 1 ] );
                                //To get the next sequential ID
                                for( int i = startindex; i <= endindex; i++ )
                                {
                                    strList1.Add( i );
                                }
                            }
                        }
                    }
                }
            }
            return strList1;
        }

        public static List<int> ToList( string inputString )
        {
            Guard.ArgumentNotNullOrEmptyString( inputString, "inputString" );

            List<int> strList1 = new List<int>();
            StringBuilder sb = new StringBuilder( inputString );
            sb.Replace( "[", "" );
            sb.Replace( "]", "" );
            sb.Replace( " ", "" );

            inputString = sb.ToString();

            string[] inputList = inputString.Split( ',' );

            foreach( string input in inputList )
            {
                try
                {
                    strList1.Add( Convert.ToInt32( input.Trim() ) );
                    continue;
                }
                catch( Exception ) { }

                if( input.Contains( '-' ) )
                {
                    //create an array to check if the string contains the hyphen
                    string[] strDelim = input.Split( '-' );

                    if( strDelim.Length == 1 )
                    {
                        strList1.Add( Convert.ToInt32( strDelim[ 0 ] ) );
                    }
                    else
                    {
                        //gets starts with the startindex based upon the first character of the string
                        int startindex = Convert.ToInt32( strDelim[ 0 ] );
                        //get the end index by using the seconf string
                        int endindex = Convert.ToInt32( strDelim[ 1 ] );
                        //To get the next sequential ID
                        for( int i = startindex; i <= endindex; i++ )
                        {
                            strList1.Add( i );
                        }
                    }
                }
            }

            return strList1;
        }

        public static List<string> ToStringList( string inputString )
        {
            Guard.ArgumentNotNullOrEmptyString( inputString, "inputString" );
            List<string> strList1 = new List<string>();
            StringBuilder sb = new StringBuilder( inputString );
            sb.Replace( "[", "" );
            sb.Replace( "]", "" );
            sb.Replace( " ", "" );

            inputString = sb.ToString();

            string[] inputList = inputString.Split( ',' );

            foreach( string input in inputList )
            {
                try
                {
                    strList1.Add( input.Trim() );
                    continue;
                }
                catch( Exception ) { }
            }

            return strList1;
        }

        /// <summary>
        /// Converts the connection properties to a string that can be set to transport layer
        /// logger.
        /// </summary>
        /// <param name="connectionProperties">Connection properties dictionary to be converted</param>
        /// <returns></returns>
        public static string ToActivityLogString( NamedProperties connectionProperties )
        {
            Guard.CollectionNotNullOrEmpty( connectionProperties, "connectionProperties" );
            
            StringBuilder connectionString = new StringBuilder();
            // Setting the Port Name
            if( connectionProperties.ContainsKey( "PORT" ) )
            {
                connectionString.Append( "Port=" );
                connectionString.Append( connectionProperties[ "PORT" ] );
                connectionString.Append( ";" );
                connectionString.AppendLine();
            }

            // Setting the Device Address
            if( connectionProperties.ContainsKey( "ADDRESS" ) )
            {
                connectionString.Append( "Device Address=" );
                connectionString.Append( connectionProperties[ "ADDRESS" ].ToString() );
                connectionString.Append( ";" );
                connectionString.AppendLine();
            }

            // Setting the Baud Rate
            if( connectionProperties.ContainsKey( "BAUDRATE" ) )
            {
                connectionString.Append( "Baud Rate=" );
                connectionString.Append( connectionProperties[ "BAUDRATE" ].ToString() );
                connectionString.Append( ";" );
                connectionString.AppendLine();
            }

            // Setting the Parity
            if( connectionProperties.ContainsKey( "PARITY" ) )
            {
                connectionString.Append( "Parity=" );
                string parity = "None";
                if( connectionProperties[ "PARITY" ].ToString() == "1" )
                {
                    parity = "Odd";
                }
                if( connectionProperties[ "PARITY" ].ToString() == "2" )
                {
                    parity = "Even";
                }

                connectionString.Append( parity );
                connectionString.Append( ";" );
                connectionString.AppendLine();
            }

            // Setting the Stop Bits
            if( connectionProperties.ContainsKey( "STOP_BITS" ) )
            {
                connectionString.Append( "Stop Bits=" );
                string stopBits = "One";
                if( connectionProperties[ "STOP_BITS" ].ToString() == "1" )
                {
                    stopBits = "Two";
                }
                connectionString.Append( stopBits );
                connectionString.Append( ";" );
                connectionString.AppendLine();
            }

            // Setting the Protocol
            if( connectionProperties.ContainsKey( "CONNECTION_TYPE" ) )
            {
                connectionString.Append( "Protocol=" );
                string connType = connectionProperties[ "CONNECTION_TYPE" ].ToString();
                if( connectionProperties[ "CONNECTION_TYPE" ].ToString().ToLower().Contains( "rtu" ) )
                {
                    connType = "Modbus RTU";
                }
                if( connectionProperties[ "CONNECTION_TYPE" ].ToString().ToLower().Contains( "ascii" ) )
                {
                    connType = "Modbus ASCII";
                }

                connectionString.Append( connType );
                connectionString.Append( ";" );
                connectionString.AppendLine();
            }

            return connectionString.ToString();
        }

        #endregion

        #region Instance Methods

        public string GetFailSafeString( string key )
        {
            Guard.ArgumentNotNullOrEmptyString( key, "key" );

            if( ContainsKey( key ) )
            {
                return Convert.ToString( this[ key ] );
            }
            return string.Empty;
        }

        public int GetAsInteger( string key )
        {
            string strValue = GetFailSafeString( key );
            if( string.IsNullOrEmpty( strValue ) )
            {
                return -1;
            }

            return Convert.ToInt32( strValue );
        }

        public bool GetAsBool( string key )
        {
            string strValue = GetFailSafeString( key );
            if( string.IsNullOrEmpty( strValue ) || ( strValue == "0" ) )
            {
                return false;
            }
            bool result = false;
            bool.TryParse( strValue, out result );
            return result || ( strValue == "1" );
        }
        
        /// <summary>
        /// Returns the value of a Connection Property specified in the Key, if connection properties
        /// do not contain the specified key, then method will raise an exception
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetValueAsString( string key )
        {
            if( ContainsKey( key ) )
            {
                return this[ key ];
            }
            throw new KeyNotFoundException( "key " + key + " not found in the connection string" );

        }

        /// <summary>
        /// Returns the value of a Connection Property specified in the Key, if connection properties
        /// do not contain the specified key, then method will return the default string specified
        /// in the parameter
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultString">Default string to return if the key is not persent in the connection string</param>
        /// <returns></returns>
        public string GetValueAsString( string key, string defaultString )
        {
            if( ContainsKey( key ) )
            {
                return this[ key ];
            }
            return defaultString;
        }

        /// <summary>
        /// If property is not present in the connection string, then only,
        /// it adds the specified property to the connection string
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetValueIfNoExists( string key, string value )
        {
            if( !ContainsKey( key ) )
            {
                this[ key ] = value;
            }
        }

        public NamedProperties Clone()
        {
            return new NamedProperties( this );
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        protected virtual void Dispose( bool isDisposable )
        {
            if( isDisposable )
            {
                Clear();
            }
        }
        #endregion
    }
}
