/*
 * Raises PropertyChanged notifications and lets derived view models batch them. While any handle
 * from SuspendChangeEvents is undisposed, changed property names collect in a set instead of being
 * raised. Disposing the last open handle replays each distinct name once. Nested suspensions share
 * one counter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace VcLicenseManager.ViewModel
{
	internal class ViewModelBase : INotifyPropertyChanged
	{
		/// <summary>
		/// Raised by OnPropertyChanged when a property changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged for a property.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
		{
			if (_suspendCount > 0)
			{
				// Duplicate names collapse, so a property changed several times is reported once,
				// in no guaranteed order.
				_changedProperties.Add(propertyName);
			}
			else
			{
				if (null != PropertyChanged)
					PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#region Event Queue
		private int _suspendCount;
		private HashSet<string> _changedProperties;

		private class SuspendInstance : IDisposable
		{
			private ViewModelBase _owner;

			public SuspendInstance(ViewModelBase owner)
			{
				this._owner = owner;
				if (Interlocked.Increment(ref this._owner._suspendCount) == 1)
				{
					// The set is created only when the count goes from zero to one, so nested
					// suspensions keep adding to the same batch.
					this._owner._changedProperties = new HashSet<string>();
				}
			}

			public void Dispose()
			{
				if (this._owner != null)
				{
					if (Interlocked.Decrement(ref this._owner._suspendCount) == 0)
					{
						this._owner.ResumeEvents();
					}

					// Clearing the owner makes a repeated Dispose do nothing, so the count is
					// never decremented twice.
					this._owner = null;
				}
			}
		}

		protected IDisposable SuspendChangeEvents()
		{
			return new SuspendInstance(this);
		}

		private void ResumeEvents()
		{
			if (_changedProperties != null)
			{
				var values = _changedProperties;
				// The field is cleared before raising, so the batch is replayed only once.
				this._changedProperties = null;
				foreach (var value in values)
				{
					if (null != PropertyChanged)
						PropertyChanged(this, new PropertyChangedEventArgs(value));
				}
			}
		}
		#endregion
	}
}
