/*
 * Repeatable assembly-level attribute taking one string that its constructor ignores.
 */
using System;

namespace vc.cppcli.attributes.aq
{
	[System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
	class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute(string arg) { }
	}

}
