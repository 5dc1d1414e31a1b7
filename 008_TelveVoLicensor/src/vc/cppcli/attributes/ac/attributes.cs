/*
 * Declares seven identically shaped assembly-level attributes, each in its own namespace and each
 * allowed more than once per assembly. Each constructor takes one string and discards it, so an
 * application of the attribute carries only its presence and the argument recorded in metadata.
 */
using System;
using System.Security;

namespace vc.cppcli.attributes.ac {
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : System.Attribute {
		/// <summary>
		/// The argument isn't kept in a field, so it can be read back only through the
		/// custom-attribute data, not from an attribute instance.
		/// </summary>
		public CppInlineNamespaceAttribute(System.String arg) {
		}
	}
}

namespace vc.cppcli.attributes.ay {
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : System.Attribute {
		public CppInlineNamespaceAttribute(System.String arg) {
		}
	}
}

namespace vc.cppcli.attributes.bh {
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : System.Attribute {
		public CppInlineNamespaceAttribute(System.String arg) {
		}
	}
}

namespace vc.cppcli.attributes.bl {
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : System.Attribute {
		public CppInlineNamespaceAttribute(System.String arg) {
		}
	}
}

namespace vc.cppcli.attributes.c {
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : System.Attribute {
		public CppInlineNamespaceAttribute(System.String arg) {
		}
	}
}

namespace vc.cppcli.attributes.ak {
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : System.Attribute {
		public CppInlineNamespaceAttribute(System.String arg) {
		}
	}
}

namespace vc.cppcli.attributes.ar {
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : System.Attribute {
		public CppInlineNamespaceAttribute(System.String arg) {
		}
	}
}
