/*
 * Compares and range-checks values according to a data type name given as a string. Comapre treats
 * Float, Real and Double as an equal-or-not test. For every other type name it converts both
 * values with ConvertTo, then compares them with a culture-aware Comparer. The static
 * IsValueWithInRange and ConvertTo<T> need no instance and convert range bounds to the value's
 * type with Convert.ChangeType. Conversion failures in the instance methods are logged at Info
 * level rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using SOLRELIO.Util;

namespace SOLRELIO.Core
{
    public class ValueComparer
    {
        protected ILogger _Log;

        /// <summary>
        /// Matched case-sensitively against the switch labels, so a name such as "double" falls
        /// through to the default string handling.
        /// </summary>
        private string _DataType = string.Empty;


        public ValueComparer(string dataType,ILogger logger)
        {
            _Log = logger;

            _DataType = dataType;
        }

        /// <summary>
        /// Parses the value's text into the type named by _DataType. Double and Float are rounded
        /// to 5 decimal places, so "3.1415926" becomes 3.14159. A failed parse is logged and yields
        /// null. Unknown type names are compared as strings, with null becoming an empty string.
        /// </summary>
        private object ConvertTo(object value)
        {
            object converted = null;
            switch (_DataType)
            {
                case "Double":
                    Double doubleResult;
                    if (Double.TryParse(value.ToString(), out doubleResult))
                        converted = Math.Round(doubleResult, 5);
                    else
                        _Log.Info(String.Format("ValueComparer:: ConvertTo :Failed to convert value from {0} to Byte type", value),SOLRELIO.Util.LogType.Application);

                    break;
                case "Float":
                    float floatResult;
                    if (float.TryParse(value.ToString(), out floatResult))
                        converted = Math.Round((double)floatResult, 5);
                    else
                        _Log.Info(String.Format("ValueComparer:: ConvertTo :Failed to convert value from {0} to Byte type", value),SOLRELIO.Util.LogType.Application);

                    break;
                case "Byte":
                    byte byteResult = 0;
                    if (Byte.TryParse(value.ToString(), out byteResult))
                        converted = byteResult;
                    else
                        _Log.Info(String.Format("ValueComparer:: ConvertTo :Failed to convert value from {0} to Byte type", value),SOLRELIO.Util.LogType.Application);
            
                    break;
                case "UInt16":
                    UInt16 uintResult;
                    if (UInt16.TryParse(value.ToString(), out uintResult))
                        converted = uintResult;
                    else
                        _Log.Info(String.Format("ValueComparer:: ConvertTo :Failed to convert value from {0} to Byte type", value),SOLRELIO.Util.LogType.Application);
            
                    break;
                case "Int":

                    int intResult;
                    if (int.TryParse(value.ToString(), out intResult))
                        converted = intResult;
                    else
                        _Log.Info(String.Format("ValueComparer:: ConvertTo :Failed to convert value from {0} to Byte type", value),SOLRELIO.Util.LogType.Application);
            
                    break;
                case "Bool":
                    bool boolResult = false;
                    // Bool accepts "1" and "0" first, then anything bool.TryParse accepts, such as
                    // "True" or "false".
                    if (value.ToString() == "1" || value.ToString() == "0")
                        converted = (value.ToString() == "1") ? true : false;
                    else if (bool.TryParse(value.ToString(), out boolResult))
                        converted = boolResult;
                    else
                        _Log.Info(String.Format("ValueComparer:: ConvertTo :Failed to convert value from {0} to Byte type", value),SOLRELIO.Util.LogType.Application);
                    break;
                default:
                    converted = (value != null) ? value.ToString() : string.Empty;
                    break;
            }
            return converted;
        }

        /// <summary>
        /// Nulls are handled first: both null gives 0, only l null gives 1, and only r null gives
        /// -1.
        /// </summary>
        public int Comapre(object l, object r)
        {
            if (r == null && l == null)
                return 0;
            else if (r != null && l == null)
                return 1;
            else if (l != null && r == null)
                return -1;

            // For Float and Real the result only tells equal (0) from not equal (1), not which
            // side is larger. A nonzero float difference is never below Single.Epsilon, so the
            // texts must parse to the same float; "1.5" and "1.50" give 0. Unparseable input gives
            // 1.
            if (_DataType == "Float" || _DataType == "Real")
            {
                float rightResult;
                float leftResult;
                if (float.TryParse(l.ToString(), out leftResult) && float.TryParse(r.ToString(), out rightResult))
                {
                    bool isEqual = Math.Abs(leftResult - rightResult) < Single.Epsilon;
                    if (!isEqual)
                        return 1;

                    return 0;
                }
                else
                {
                    _Log.Info("ValueComparer:: Compare :Failed to convert value to Byte type", SOLRELIO.Util.LogType.Application);
                    return 1;
                }
            }
            else if (_DataType == "Double")
            {
                double rightResult;
                double leftResult;
                if (double.TryParse(l.ToString(), out leftResult) && double.TryParse(r.ToString(), out rightResult))
                {
                    bool isEqual = Math.Abs(leftResult - rightResult) < Double.Epsilon;
                    if (!isEqual)
                        return 1;

                    return 0;
                }
                else
                {
                    _Log.Info("ValueComparer:: Compare :Failed to convert value to Byte type", SOLRELIO.Util.LogType.Application);
                    return 1;
                }
            }

            // Comparer orders r against l, so the result is positive when r is larger: with
            // _DataType "Int", l = 2 and r = 5 it returns a positive number. A value that failed
            // to convert is null, which Comparer orders below any non-null value.
            IComparer comparer = new Comparer(System.Globalization.CultureInfo.CurrentCulture);
            return comparer.Compare(ConvertTo(r), ConvertTo(l));
        }

        /// <summary>
        /// Bounds are inclusive and a null bound is open, so both bounds null returns true. With
        /// int value 5, lowerRange "1" and upperRange null, "1" converts to 1 and the result is
        /// true; value 0 gives false. A null value throws, and a bound that Convert.ChangeType
        /// cannot convert throws from that call.
        /// </summary>
        public static bool IsValueWithInRange<T>(T value, object lowerRange, object upperRange) where T : IConvertible, IComparable
        {
            if (value != null)
            {
                if (upperRange == null)
                {
                    if (lowerRange == null)
                        return true;
                    T lower = ConvertTo<T>(lowerRange);
                    if (value.CompareTo(lower) < 0)
                        return false;
                }
                else if (lowerRange == null)
                {
                    T upper = ConvertTo<T>(upperRange);
                    if (value.CompareTo(upper) > 0)
                        return false;
                }
                else if (lowerRange != null && upperRange != null)
                {
                    T lower = ConvertTo<T>(lowerRange);
                    T upper = ConvertTo<T>(upperRange);

                    if (value.CompareTo(lower) < 0 || value.CompareTo(upper) > 0)
                        return false;
                }
                return true;
            }
            else
            {
                throw new Exception();
            }
        }
        /// <summary>
        /// A null source converts 0 to T instead, so for int the result is 0 and for string it is
        /// "0".
        /// </summary>
        public static T ConvertTo<T>(object sourceValue) where T : IConvertible
        {
            if (sourceValue != null)
                return (T)Convert.ChangeType(sourceValue, typeof(T));
            else
                return (T)Convert.ChangeType(0, typeof(T));
        }
    }
}
