/*
 * Connects a COM connection point to .NET event subscription: each handler added to TraceEvent
 * gets its own sink helper advised on the connection point, and removing a handler unadvises its
 * sink. The connection point is looked up from the constructor's container on the first add. It is
 * released when the last sink goes or on Dispose/Finalize. Every change runs under a lock on this
 * instance.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
namespace ActiveTWLib
{
	internal sealed partial class _DActiveTEvents_EventProvider : _DActiveTEvents_Event, IDisposable
	{
		private void Init()
		{
			Guid eventInterfaceId;
			// These bytes go unchanged into the Guid constructor to form the interface id that
			// FindConnectionPoint looks up.
			byte[] byteArray = new byte[]
			{
				9,
				50,
				222,
				40,
				217,
				56,
				138,
				74,
				161,
				68,
				6,
				114,
				106,
				169,
				153,
				119
			};
			eventInterfaceId = new Guid(byteArray);
			this.m_ConnectionPointContainer.FindConnectionPoint(ref eventInterfaceId, out this.m_ConnectionPoint);
			this.m_aEventSinkHelpers = new ArrayList();
		}
		public void add_TraceEvent(_DActiveTEvents_TraceEventEventHandler handler)
		{
			Monitor.Enter(this);
			try
			{
				// The connection point is null before the first add and again after the last
				// handler is removed, so Init looks it up again and makes a fresh list.
				if (this.m_ConnectionPoint == null)
				{
					this.Init();
				}
				_DActiveTEvents_SinkHelper sinkHelper = new _DActiveTEvents_SinkHelper();
				// Advise returns a cookie that is kept on the sink so Unadvise can later detach
				// exactly this sink.
				this.m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
				sinkHelper.m_TraceEventDelegate = handler;
				this.m_aEventSinkHelpers.Add(sinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}
		public void remove_TraceEvent(_DActiveTEvents_TraceEventEventHandler handler)
		{
			Monitor.Enter(this);
			try
			{
				if (this.m_aEventSinkHelpers != null)
				{
					int count = this.m_aEventSinkHelpers.Count;
					// The loop stops at the first matching sink, so a handler added twice needs
					// two removals.
					for (int i = 0; i < count; i++)
					{
						_DActiveTEvents_SinkHelper sinkHelper = (_DActiveTEvents_SinkHelper)this.m_aEventSinkHelpers[i];
						if (sinkHelper.m_TraceEventDelegate != null && sinkHelper.m_TraceEventDelegate.Equals(handler))
						{
							this.m_aEventSinkHelpers.RemoveAt(i);
							this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
							// A count of 1 before removal means the list is now empty.
							if (count == 1)
							{
								Marshal.ReleaseComObject(this.m_ConnectionPoint);
								this.m_ConnectionPoint = null;
								this.m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}
		event _DActiveTEvents_TraceEventEventHandler _DActiveTEvents_Event.TraceEvent
		{
			add
			{
				this.add_TraceEvent(value);
			}
			remove
			{
				this.remove_TraceEvent(value);
			}
		}
		public _DActiveTEvents_EventProvider(object container)
		{
			this.m_ConnectionPointContainer = (IConnectionPointContainer)container;
		}
		public void Dispose()
		{
			// Runs the same cleanup as Finalize, then suppresses finalization so it does not run
			// again.
			this.Finalize();
			GC.SuppressFinalize(this);
		}
		public void Finalize()
		{
			Monitor.Enter(this);
			try
			{
				// Releases what is still held, as remove_TraceEvent does for the last handler.
				if (this.m_ConnectionPoint != null)
				{
					foreach (_DActiveTEvents_SinkHelper sinkHelper in this.m_aEventSinkHelpers)
					{
						this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
					}
					Marshal.ReleaseComObject(this.m_ConnectionPoint);
					this.m_ConnectionPoint = null;
					this.m_aEventSinkHelpers = null;
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}
		private IConnectionPointContainer m_ConnectionPointContainer;
		private ArrayList m_aEventSinkHelpers;
		private IConnectionPoint m_ConnectionPoint;
	}
}
