/*
 * Marks methods with an integer tag and an optional method name. Only the constructor sets the
 * tag, while the name can be assigned afterwards, for example through named attribute arguments.
 */
using System;

namespace Trimble12d
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CallableMethodAttribute : Attribute
    {
        public CallableMethodAttribute(int tag_number)
        {
            TagNumber = tag_number;
        }

        int _tag_number;
        public int TagNumber
        {
            get { return _tag_number; }
            private set { _tag_number = value; }
        }

        string _optional_method_name;
        public string OptionalMethodName
        {
            get { return _optional_method_name; }
            set { _optional_method_name = value; }
        }
    }
}
