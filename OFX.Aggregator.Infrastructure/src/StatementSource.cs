/*
 * Lets a user-defined statement source take its fetching, interpreting, post-processing,
 * serializing and OFX-converting behaviour from a template, which is looked up by id through the
 * IoC container on first use. The display name, parameters, last update time and lower cap belong
 * to the source itself. Each setter that changes one of them raises PropertyChanged with the
 * property's name. MarkUpdated records the update time and moves the lower cap to shortly before
 * it, so the next fetch starts from there. Serialization writes a revision number, so older saved
 * data can still be restored, with defaults for the fields it lacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace OFX.Aggregator.Infrastructure
{
	/// <summary>
	/// A user-specific statement source that is based on a
	/// <see cref="StatementSourceTemplate"/>. Instances are serializable.
	/// </summary>
	[Serializable]
	public sealed class StatementSource
		: ISerializable, INotifyPropertyChanged
	{
		/// <summary>
		/// Only this id is persisted for the template. The template object is NonSerialized and
		/// resolved lazily, so after deserialization it is always looked up again.
		/// </summary>
		private readonly string templateId;

		[NonSerialized]
		private IIocContainerAbstraction container;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string displayName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime? lastUpdate;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime lowerCap;

		[NonSerialized]
		private PropertyChangedEventHandler propertyChanged;

		[NonSerialized]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IDictionary<string, string> parametersDictionary;

		[NonSerialized]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private StatementSourceTemplate template;

		public StatementSource(string templateId)
		{
			this.templateId = templateId;
			displayName = Template.DisplayName;
			// A new source fetches from 30 days back. The setter raises no event here because no
			// handler can be attached yet.
			LowerCap = DateTime.Now - new TimeSpan(30, 0, 0, 0);
		}

		private IIocContainerAbstraction Container
		{ get { return container ?? (container = SingletonContainer.Resolve<IIocContainerAbstraction>()); } }

		public StatementSourceTemplate Template
		{
			get
			{
				return this.template ??
					(this.template = Container.Resolve<StatementSourceTemplate>(templateId));
			}
		}

		public IStatementRetrieval Retrieval
		{
			[DebuggerStepThrough]
			get { return Template.Retrieval; }
		}

		public IStatementInterpreter Interpreter
		{
			[DebuggerStepThrough]
			get { return Template.Interpreter; }
		}

		public IStatementProcessor Postprocessor
		{
			[DebuggerStepThrough]
			get { return Template.Postprocessor; }
		}

		public IStatementSerializer Serializer
		{
			[DebuggerStepThrough]
			get { return Template.Serializer; }
		}

		public IStatementOfxConverter OfxConverter
		{
			[DebuggerStepThrough]
			get { return Template.OfxConverter; }
		}

		public string DisplayName
		{
			[DebuggerStepThrough]
			get { return displayName; }
			set
			{
				if (value != displayName) {
					displayName = value;
					FirePropertyChanged("DisplayName");
				}
			}
		}

		public DateTime? LastUpdate
		{
			[DebuggerStepThrough]
			get { return lastUpdate; }
			private set
			{
				if (lastUpdate != value) {
					lastUpdate = value;
					FirePropertyChanged("LastUpdate");
				}
			}
		}

		public DateTime LowerCap
		{
			[DebuggerStepThrough]
			get { return lowerCap; }
			[DebuggerStepThrough]
			set
			{
				if (value != lowerCap) {
					lowerCap = value;
					FirePropertyChanged("LowerCap");
				}
			}
		}

		/// <summary>
		/// Null until SetParameters is called, unless it was restored by deserialization.
		/// </summary>
		public IDictionary<string, string> Parameters
		{ [DebuggerStepThrough] get { return parametersDictionary; } }

		public event PropertyChangedEventHandler PropertyChanged
		{
			// Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
			// do not overwrite each other's delegate changes.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { propertyChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { propertyChanged -= value; }
		}
		
		public TimeSpan TransactionListingLag { [DebuggerStepThrough] get { return Template.TransactionListingLag; } }

		public void SetParameters(IDictionary<string, string> value)
		{
			parametersDictionary = value;
			FirePropertyChanged("Parameters");
		}

		[DebuggerStepThrough]
		public void MarkUpdated()
		{
			LastUpdate = DateTime.Now;
			// The lag is subtracted from the update time just recorded. With a two-day lag, for
			// example, the cap becomes now minus two days, so the next fetch covers that window
			// again.
			LowerCap = lastUpdate.Value - TransactionListingLag;
		}

		private void FirePropertyChanged(string propertyName)
		{ if (propertyChanged != null) propertyChanged(this, new PropertyChangedEventArgs(propertyName)); }

		private StatementSource(SerializationInfo info, StreamingContext context)
		{
			// Revision 1 data has no display name, so displayName stays null. Revision 2 data has
			// no lowerCap, so it gets the 30-day default on the next line.
			var rev = info.GetInt32("revision");
			templateId = info.GetString("templateId");
			parametersDictionary = (IDictionary<string, string>)info.GetValue
				("parameters", typeof(Dictionary<string, string>));
			lastUpdate = (DateTime?)info.GetValue("lastUpdate", typeof(DateTime?));

			if (rev < 3) LowerCap = DateTime.Now - new TimeSpan(30, 0, 0, 0);
			if (rev >= 2) {
				displayName = info.GetString("displayName");
				if (rev >= 3) LowerCap = info.GetDateTime("lowerCap");
			}
		}

		[SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The deserializing constructor branches on this value, so it needs a matching branch
			// whenever a field is added here.
			const Int32 rev = 3;
			info.AddValue("revision", rev);
			info.AddValue("templateId", templateId);
			info.AddValue("displayName", displayName);
			info.AddValue("parameters", Parameters, typeof(IDictionary<string, string>));
			info.AddValue("lastUpdate", lastUpdate);
			info.AddValue("lowerCap", lowerCap);
		}
	}
}
