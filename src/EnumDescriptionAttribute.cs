/*
 * Holds a description string that can be attached to fields, such as enum members.
 */
using System;

namespace Talberia
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDescriptionAttribute : Attribute
    {
        /// <summary>
        /// Only this class and subclasses can change it after construction.
        /// </summary>
        public string Description { get; protected set; }

        public EnumDescriptionAttribute(string description)
        {
            this.Description = description;
        }
    }
}
