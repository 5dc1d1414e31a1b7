/*
 * A request that either reads the trace settings or changes one of them. The caller sets Action
 * and at most one of Level or FilePath. DoRequest asks ITraceConfiguration for the result and,
 * when that result reports a change, forwards the new value to ITracing. The factories supply both
 * services through MEF imports stacked by inheritance.
 */
#nullable enable

using System;
using System.ComponentModel.Composition;

using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	internal class SetupTracingRequest : Request, ISetupTracingRequest
	{
		private ITraceConfiguration _traceConfiguration;
		private ITracing _tracing;
		private SetupAction _action;
		private TraceLevels _level;
		private string _filePath;
		/// <summary>
		/// Together these flags allow only one kind of setting per request object. Once one is set,
		/// assigning the other throws. The flags are never reset, so setting the same property
		/// twice is allowed.
		/// </summary>
		private bool _isLevelChanged;
		private bool _isFilePathChanged;

		public SetupTracingRequest(ITraceConfiguration traceConfiguration, ITracing tracing)
		{
			_traceConfiguration = traceConfiguration;
			_tracing = tracing;
			_isLevelChanged = false;
			_isFilePathChanged = false;
		}

		/// <summary>
		/// Get reads the current trace settings; Set changes the one setting given and passes it on
		/// to the native trace output when it differs from the current one. Either way Level and
		/// FilePath end up holding the settings in force.
		/// </summary>
		protected override void DoRequest()
		{
			TraceResult result;
			if (_action == SetupAction.Get)
			{
				result = _traceConfiguration.GetTraceSettings();
			}
			else if (_isFilePathChanged)
			{
				result = _traceConfiguration.SetTraceFilePath(_filePath, false);
				// ITracing is only told about a change that the configuration reports, so a value
				// equal to the current one is not forwarded.
				if (result.Action == TraceAction.Changed)
					_tracing.SetTraceFilePath(result.FilePath);
			}
			else
			{
				result = _traceConfiguration.SetTraceLevel(_level, false);
				if (result.Action == TraceAction.Changed)
					_tracing.SetTraceLevel(result.Level);
			}
			_level = result.Level;
			_filePath = result.FilePath;
		}

		public virtual SetupAction Action
		{
			get => _action;
			set => _action = value;
		}

		public virtual TraceLevels Level
		{
			get => _level;
			set
			{
				// Example: setting Level and then FilePath throws at the FilePath assignment.
				if (_isFilePathChanged)
					throw new InvalidOperationException(I18n.GetString(149u));
				_level = value;
				_isLevelChanged = true;
			}
		}

		public virtual string FilePath
		{
			get => _filePath;
			set
			{
				if (_isLevelChanged)
					throw new InvalidOperationException(I18n.GetString(149u));
				_filePath = value;
				_isFilePathChanged = true;
			}
		}
	}

	internal class SetupTracingRequestFactoryBase
	{
		protected SetupTracingRequest CreateSetupTracingRequest(ITraceConfiguration traceConfiguration, ITracing tracing) =>
			new SetupTracingRequest(traceConfiguration, tracing);
	}

	internal class SetupTracingRequestFactoryWithTracing : SetupTracingRequestFactoryBase
	{
		[Import(typeof(ITracing))]
		private ITracing _tracing;

		/// <summary>
		/// Combines the imported ITracing with a configuration passed in by the subclass.
		/// </summary>
		protected SetupTracingRequest CreateSetupTracingRequestWithTracing(ITraceConfiguration traceConfiguration) =>
			new SetupTracingRequest(traceConfiguration, _tracing);
	}

	internal class SetupTracingRequestFactoryWithConfiguration : SetupTracingRequestFactoryWithTracing
	{
		[Import(typeof(ITraceConfiguration))]
		private ITraceConfiguration _traceConfiguration;

		protected SetupTracingRequest CreateSetupTracingRequestFromConfiguration() =>
			CreateSetupTracingRequestWithTracing(_traceConfiguration);
	}

	[Export(typeof(IFactory<ISetupTracingRequest>))]
	internal class SetupTracingRequestFactory : SetupTracingRequestFactoryWithConfiguration, IFactory<ISetupTracingRequest>
	{
		/// <summary>
		/// Each call builds a new request, so the once-only flags start cleared.
		/// </summary>
		public virtual ISetupTracingRequest CreateInstance() => CreateSetupTracingRequestFromConfiguration();
	}
}
