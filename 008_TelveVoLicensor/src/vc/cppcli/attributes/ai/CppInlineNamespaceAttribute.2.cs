using System;

namespace vc.cppcli.attributes.ai
{
	/// Sets the specified encapsulated .NET namespace as C++/CLI inline namespace
	/// Note: This is just a marker attribute and causes no side effects on its own
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute: System.Attribute
	{
		/// Initializes a new instance of the CppInlineNamespaceAttribute class
		public CppInlineNamespaceAttribute(string @string) { }
	}
}
