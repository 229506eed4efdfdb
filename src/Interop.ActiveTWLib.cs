/*
 * Wraps a COM control so managed code can call its start, stop, data and tracer methods through
 * IDispatch and receive its trace events as a .NET event. Calls on ActiveTClass or the ActiveT
 * interface are bound by DispId and passed to the COM object, with strings marshaled as BSTR.
 * Events go the other way: the control calls TraceEvent on a sink helper, which forwards it to a
 * managed delegate.
 */
namespace ActiveTWLib {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    


[ClassInterface(ClassInterfaceType.None)]
[TypeLibType(TypeLibTypeFlags.FHidden)]
public sealed class _DActiveTEvents_SinkHelper : _DActiveTEvents
{

    public _DActiveTEvents_TraceEventEventHandler m_TraceEventDelegate;

    public int m_dwCookie;

    public void TraceEvent(short EventNo, string EventText)
    {
        // With no delegate assigned, the incoming event is dropped and nothing is raised.
        if (this.m_TraceEventDelegate != null)
        {
            this.m_TraceEventDelegate(EventNo, EventText);
        }
    }

    internal _DActiveTEvents_SinkHelper()
    {
        // A new helper starts with a zero cookie and no delegate, so it forwards nothing until
        // both are set.
        this.m_dwCookie = 0;
        this.m_TraceEventDelegate = null;
    }
}

    [ComImportAttribute()]
    [GuidAttribute("68385E69-C276-4EC1-ACE0-2EA6C831B12A")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    [ComSourceInterfacesAttribute("ActiveTWLib._DActiveTEvents\0\0")]
    public class ActiveTClass : _DActiveT, ActiveT, _DActiveTEvents_Event {
        /// <summary>
        /// Calls bind by these DispIds, not by declaration order, so each id must match the
        /// control's; here 13 and 14 come after 10.
        /// </summary>
        [DispIdAttribute(8)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern  short Start() ;
        [DispIdAttribute(9)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern  short Stop() ;
        [DispIdAttribute(10)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAsAttribute(UnmanagedType.BStr)]
        public virtual extern  string GetData( short Format) ;
        [DispIdAttribute(14)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern  short SetData(
                        short Format, 
                        [MarshalAsAttribute(UnmanagedType.BStr)] 
                        string data) ;
        [DispIdAttribute(13)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAsAttribute(UnmanagedType.BStr)]
        public virtual extern  string GetIPTracers() ;
        /// <summary>
        /// Adding or removing a handler goes through the event interface's provider, which connects
        /// a sink helper to the control.
        /// </summary>
        public virtual extern event _DActiveTEvents_TraceEventEventHandler TraceEvent;
    }
    
    [ComImportAttribute()]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FDispatchable)]
    [GuidAttribute("1FD306A9-3B40-4211-9617-1DFF4135FCAA")]
    public interface _DActiveT {
        [DispIdAttribute(8)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short Start() ;
        [DispIdAttribute(9)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short Stop() ;
        [DispIdAttribute(10)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAsAttribute(UnmanagedType.BStr)]
        string GetData( short Format) ;
        [DispIdAttribute(14)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short SetData(
            short Format, 
            [MarshalAsAttribute(UnmanagedType.BStr)] 
            string data) ;
        [DispIdAttribute(13)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAsAttribute(UnmanagedType.BStr)]
        string GetIPTracers() ;
    }
    
    [ComVisibleAttribute(false)]
    public delegate void _DActiveTEvents_TraceEventEventHandler(
                short EventNo, 
                [MarshalAsAttribute(UnmanagedType.BStr)] 
                string EventText);
    
    [GuidAttribute("28DE3209-38D9-4A8A-A144-06726AA99977")]
    [ComImportAttribute()]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FDispatchable)]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DActiveTEvents {
        /// <summary>
        /// DispId 1 is the id the control fires to deliver a trace event.
        /// </summary>
        [DispIdAttribute(1)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void TraceEvent(
            short EventNo, 
            [MarshalAsAttribute(UnmanagedType.BStr)] 
            string EventText) ;
    }
    
    [ComImportAttribute()]
    [GuidAttribute("1FD306A9-3B40-4211-9617-1DFF4135FCAA")]
    [CoClassAttribute(typeof(ActiveTClass))]
    public interface ActiveT : _DActiveT, _DActiveTEvents_Event {
    }
    
    [ComEventInterfaceAttribute(typeof(_DActiveTEvents), typeof(_DActiveTEvents_EventProvider))]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ComVisibleAttribute(false)]
    public interface _DActiveTEvents_Event {
        /// <summary>
        /// Subscribers register here; add and remove are mapped to the provider type named in
        /// ComEventInterface.
        /// </summary>
        event _DActiveTEvents_TraceEventEventHandler TraceEvent;
    }
}
