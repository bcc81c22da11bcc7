using System;
using System.ComponentModel;

namespace BrataLio.BaseUI.Helpers
{
    public static class ConverterHelper
    {
        /// <summary>
        /// The platform's converter for the type: the one its TypeConverter attribute names, or
        /// the built-in one (an enum's converts its names).
        /// </summary>
        public static TypeConverter GetTypeConverter(Type type)
        {
            return TypeDescriptor.GetConverter(type);
        }
    }
}
