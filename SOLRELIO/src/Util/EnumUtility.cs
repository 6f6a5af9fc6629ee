/*
 * Returns the text of an enum value's first DescriptionAttribute. When no field matches the
 * value's name, as with combined flags or undefined numbers, or the field has no such attribute,
 * it returns ToString.
 */
using System;
using System.Reflection;
using System.Windows;
using System.ComponentModel;

namespace SOLRELIO.Util
{
    public class EnumUtility
    {
        public static string GetEnumDescription(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null)
                return value.ToString();

            DescriptionAttribute[] attributes =(DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;

            return value.ToString();
        }
    }
}
