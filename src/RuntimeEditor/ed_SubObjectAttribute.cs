/*
 * Marks a sub-object class with the component type it edits; CanEditType accepts that type and any
 * type assignable to it, such as derived types.
 */
using System;

namespace RuntimeEditor
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ed_SubObjectAttribute : Attribute
    {
        public Type type;

        public ed_SubObjectAttribute(Type type)
        {
            this.type = type;
        }

        public virtual bool CanEditType(Type rhs)
        {
            return type.IsAssignableFrom(rhs);
        }
    }
}
