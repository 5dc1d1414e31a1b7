/*
 * Declares a repeatable assembly attribute that ignores its namespace string.
 */
using System;

namespace vc.cppcli.attributes.bq
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(String ns) { }
    }
}
