using System;
using System.Linq;
using SOLRELIO.Util;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Converts the Device DateTime into .Net DateTime
    /// </summary>
    public class DeviceToHostDateTimeFormatter
    {
        /// <summary>
        /// Converts the Device Day into .Net Day
        /// </summary>
        /// <param name="devicedayValue">Instance of Device provided Day</param>
        public int DayFormatter( object devicedayValue )
        {
            Guard.ArgumentNotNull( devicedayValue, "devicedayValue" );

            int actualDay = 1;
            int result = -1;
            if( !int.TryParse( devicedayValue.ToString(), out result ) )
            {
                return actualDay;
            }
            // Subtract off bits 5-6
            result = result & 0x1F;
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
        /// Converts the Device Month into .Net Month
        /// </summary>
        /// <param name="deviceMonthValue">Instance of Device provided Month</param>
        public int MonthFormatter( object deviceMonthValue )
        {
            Guard.ArgumentNotNull( deviceMonthValue, "deviceMonthValue" );

            int actualMonth = 1;

            int result = -1;
            if( !int.TryParse( deviceMonthValue.ToString(), out result ) )
            {
                return actualMonth;
            }
            //Two MSB in the month is used for representing the WEEKDAY from the DPI command caller.
            //So masking that 2 MSB(6 bits) for the month to make upto 12 valid months (from 1 to 12)
            result = result & 0x3F;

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
        /// Converts the Device Year into .Net Year
        /// </summary>
        /// <param name="deviceYearValue">Instance of Device provided Year</param>
        public int YearFormatter( object deviceYearValue )
        {
            Guard.ArgumentNotNull( deviceYearValue, "deviceYearValue" );
            int actualYear = -1;

            //Getting the result value.
            if( !int.TryParse( deviceYearValue.ToString(), out actualYear ) )
            {
                return 2000;
            }

            // YY > 60 is 1900 and YY <= 60 is 2000

            // Subtract off bit 7
            actualYear = actualYear & 0x7F;

            // 0 - 60 Year 2000 - 2060, 61 - 127 Year 1961 - 2027
            if( actualYear >= 0
                && actualYear <= 60 )
            {
                actualYear += 2000;
            }
            else
            {
                actualYear += 1900;
            }

            return actualYear;
        }
    }
}
