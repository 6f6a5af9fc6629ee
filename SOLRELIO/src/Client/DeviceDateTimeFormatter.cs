using System;
using System.Linq;
using SOLRELIO.Util;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Class for converting the Device DateTime into PC Understandable DateTime
    /// </summary>
    public class DeviceDateTimeFormatter
    {
        /// <summary>
        /// Getting Day from Device and converting into Pc Understandalble format.
        /// </summary>
        /// <param name="devicedayValue">Day instance from device</param>
        public int DayFormatter( object devicedayValue )
        {
            Guard.ArgumentNotNull( devicedayValue, "devicedayValue" );

            int actualDay = 1;
            int result = -1;
            if( !int.TryParse( devicedayValue.ToString(), out result ) )
            {
                return actualDay;
            }

            if( result == 0 )
            {
                actualDay = 1;
            }
            else
            {
                actualDay = result;
            }

            return actualDay;
        }

        /// <summary>
        /// Getting Month from Device and converting into Pc Understandalble format.
        /// </summary>
        /// <param name="deviceMonthValue">Month instance from device</param>
        public int MonthFormatter( object deviceMonthValue )
        {
            Guard.ArgumentNotNull( deviceMonthValue, "deviceMonthValue" );
            int actualMonth = 1;

            int result = -1;
            if( !int.TryParse( deviceMonthValue.ToString(), out result ) )
            {
                return actualMonth;
            }

            if( ( result == 0 ) || ( result > 12 ) )
            {
                actualMonth = 1;
            }
            else
            {
                actualMonth = result;
            }

            return actualMonth;
        }

        /// <summary>
        /// Getting Year from Device and converting into Pc Understandalble format.
        /// </summary>
        /// <param name="deviceYearValue">Year instance from device</param>
        public int YearFormatter( object deviceYearValue )
        {
            Guard.ArgumentNotNull( deviceYearValue, "deviceYearValue" );

            int actualYear = 1900;
            int adjYears = -1;
            //Getting the result value.
            if( !int.TryParse( deviceYearValue.ToString(), out adjYears ) )
            {
                return actualYear;
            }

            actualYear += adjYears;

            return actualYear;
        }
    }
}
