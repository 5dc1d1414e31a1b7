/*
 * Exception types for module-load failures, plus a per-AppDomain registry of cleanup handlers.
 * ModuleUninitializer keeps a static instance that subscribes to the current AppDomain's
 * DomainUnload and ProcessExit events when it is created. Code registers EventHandler delegates
 * through AddHandler, and all of them run, newest first, when either event fires. Registration and
 * the unload walk share one static lock, so another thread can't push a handler while the handlers
 * are running.
 */
using System;
using System.Security;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Runtime.ConstrainedExecution;

namespace b {
	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException {
		/// <summary>
		/// The placeholders are, in order, the type, the message, the inner exception text and the
		/// nested exception text, each empty when missing.
		/// </summary>
		const string formatString = "\n{0}: {1}\n" + "--- Start of primary exception ---" + "\n{2}" + "\n--- End of primary exception ---" + "\n\n--- Start of nested exception ---" + "\n{3}" + "\n--- End of nested exception ---\n";

		/// <summary>
		/// A second exception kept alongside InnerException; serialization stores it under the key
		/// NestedException.
		/// </summary>
		private System.Exception m_NestedException;

		public System.Exception NestedException {
			get { return this.m_NestedException; }
			set { this.m_NestedException = value; }
		}

		/// <summary>
		/// Deserialization reads the nested exception back under the same key that GetObjectData
		/// writes.
		/// </summary>
		protected ModuleLoadExceptionHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
			this.NestedException = (System.Exception) info.GetValue("NestedException", typeof(System.Exception));
		}

		public ModuleLoadExceptionHandlerException(String message, System.Exception innerException, System.Exception nestedException) : base(message, innerException) {
			this.NestedException = nestedException;
		}

		/// <summary>
		/// Example: with no inner or nested exception, both sections are printed with empty bodies,
		/// but their start and end markers still appear.
		/// </summary>
		public override String ToString() {
			string innerExceptionText = this.InnerException != null ? this.InnerException.ToString() : String.Empty;
			string nestedExceptionText = this.NestedException != null ? this.NestedException.ToString() : String.Empty;
			return String.Format(formatString, this.GetType(), this.Message ?? String.Empty, innerExceptionText ?? String.Empty, nestedExceptionText ?? String.Empty);
		}

		[SecurityCritical]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue("NestedException", this.NestedException, typeof(System.Exception));
        }
    }

	[Serializable]
	internal class ModuleLoadException : System.Exception {
		/// <summary>
		/// Message text for the case where a later failure follows the primary failure that stopped
		/// the module from loading.
		/// </summary>
		public const String Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
		}

		public ModuleLoadException(String message, System.Exception innerException) : base(message, innerException) {
		}

		public ModuleLoadException(String message) : base(message) {
		}
	}

    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : System.Exception {
        protected OpenMPWithMultipleAppdomainsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) {
        }

        public OpenMPWithMultipleAppdomainsException()
            : base() {
        }
    }

    /// <summary>
    /// Inside namespace b this name hides System.Exception, which is why the other types here write
    /// out System.Exception in full.
    /// </summary>
    [Serializable]
    internal class Exception : System.Exception {
        protected Exception(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) {
        }

        public Exception(System.String message, System.Exception innerException)
            : base(message, innerException) {
        }

        public Exception(System.String message)
            : base(message) {
        }
    }

	internal class ModuleUninitializer: System.Collections.Stack {
        /// <summary>
        /// A static lock shared by AddHandler and the unload callback.
        /// </summary>
        private static object @lock = new object();

        /// <summary>
        /// Created once per AppDomain when the type is initialized; creating it is what subscribes
        /// to the unload events.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        [SecuritySafeCritical]
		internal void AddHandler(System.EventHandler handler) {
            bool lockTaken = false;
            // Constrained regions have the runtime prepare the finally block in advance, so the
            // lock release can still run under resource pressure.
            RuntimeHelpers.PrepareConstrainedRegions();
            try {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
                // Prepares the handler in advance so that calling it during unload needs no
                // further preparation.
                RuntimeHelpers.PrepareDelegate(handler);
                this.Push(handler);
            }
            finally {
                // Exits only if Enter actually took the lock, so a failure inside Enter can't lead
                // to an unmatched Exit.
                if (lockTaken)
                    Monitor.Exit(ModuleUninitializer.@lock);
            }
		}

        [SecuritySafeCritical]
		private ModuleUninitializer() : base() {
            System.EventHandler eventHandler = new System.EventHandler(this.SingletonDomainUnload);
            // Handlers run on whichever event fires. They are never popped from the stack, so if
            // both events fire for the same domain, each handler runs twice.
            AppDomain.CurrentDomain.DomainUnload += eventHandler;
            AppDomain.CurrentDomain.ProcessExit += eventHandler;
        }

        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments) {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
                // A Stack enumerates from the most recently pushed handler to the first, so
                // cleanup runs in reverse order of registration; an exception thrown by one
                // handler stops the rest.
                foreach (System.EventHandler eventHandler in this) {
                    eventHandler(source, arguments);
                }
            }
            finally {
                if (lockTaken)
                    Monitor.Exit(ModuleUninitializer.@lock);
            }
        }
    }
}
