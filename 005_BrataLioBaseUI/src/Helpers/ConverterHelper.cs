using System;
using System.ComponentModel;
using System.Reflection;

namespace BrataLio.BaseUI.Helpers
{
    public static class ConverterHelper
    {
        /// <summary>
        /// The converter that the type names through its TypeConverter attribute, or null when it
        /// names none.
        /// </summary>
        public static TypeConverter GetTypeConverter(Type type)
        {
            var attribute = type.GetCustomAttribute<TypeConverterAttribute>(true);
            if (attribute == null)
                return null;

            var converterType = Type.GetType(attribute.ConverterTypeName);
            return converterType != null ? Activator.CreateInstance(converterType) as TypeConverter : null;
        }
    }
}
