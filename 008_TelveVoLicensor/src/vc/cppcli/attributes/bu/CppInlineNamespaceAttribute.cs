/*
 * Repeatable assembly-level attribute; its constructor ignores its one string argument.
 */
using System;

namespace vc.cppcli.attributes.bu
{
	[System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
	class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute(string arg) { }
	}

}
