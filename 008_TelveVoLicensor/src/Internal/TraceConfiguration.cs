using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	/// <summary>
	/// The trace level and trace file in force. A change reports whether it differs from the
	/// setting in force (TraceAction.Changed), and is kept unless it is only asked about (whatIf).
	/// </summary>
	[Export(typeof(ITraceConfiguration))]
	internal class TraceConfiguration : ITraceConfiguration
	{
		private readonly object _lock = new object();
		private TraceLevels _level;
		private string _filePath;

		public virtual TraceResult GetTraceSettings()
		{
			lock (_lock)
			{
				return new TraceResult { Action = TraceAction.Unchanged, Level = _level, FilePath = _filePath };
			}
		}

		public virtual TraceResult SetTraceLevel(TraceLevels traceLevel, bool whatIf)
		{
			lock (_lock)
			{
				var result = new TraceResult { Action = traceLevel == _level ? TraceAction.Unchanged : TraceAction.Changed, Level = traceLevel, FilePath = _filePath };
				if (!whatIf)
				{
					_level = traceLevel;
				}
				return result;
			}
		}

		public virtual TraceResult SetTraceFilePath(string traceFilePath, bool whatIf)
		{
			lock (_lock)
			{
				var result = new TraceResult { Action = traceFilePath == _filePath ? TraceAction.Unchanged : TraceAction.Changed, Level = _level, FilePath = traceFilePath };
				if (!whatIf)
				{
					_filePath = traceFilePath;
				}
				return result;
			}
		}
	}
}
