using System;
using System.Reflection;

namespace EnumExtensions
{
    /// <summary>
    /// Display text of an enum member, read back by ToDescription.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDescriptionAttribute : Attribute
    {
        private string description;

        public EnumDescriptionAttribute(string description)
        {
            this.description = description;
        }

        public string Description
        {
            get { return description; }
        }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// Returns the EnumDescription text of the first member holding this value, so a member
        /// that only repeats another member's value shares its text. A value with no described
        /// member, such as an undefined number, gives its plain ToString text.
        /// </summary>
        public static string ToDescription(this Enum value)
        {
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.GetValue(null).Equals(value))
                {
                    object[] attrs = field.GetCustomAttributes(typeof(EnumDescriptionAttribute), false);
                    if (attrs.Length > 0)
                    {
                        return ((EnumDescriptionAttribute)attrs[0]).Description;
                    }
                }
            }
            return value.ToString();
        }
    }
}
