/*
 * Exercises the ActiveT COM control through xUnit. One test calls its data and start/stop methods
 * directly. The other tests attach TraceEvent handlers through an event provider that the Events
 * helper builds. Each event test fills data slots with SetData before calling Start, and Start
 * then raises one TraceEvent per filled slot.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ActiveTWLib;
using Xunit;

public class ActiveTTests
{
    // Mono does not route control.TraceEvent += to the event provider; create it as the runtime would.
    static _DActiveTEvents_Event Events(ActiveT control)
    {
        // Reads the provider type from the ComEventInterfaceAttribute on the event interface, then
        // constructs it with the control as its only constructor argument.
        Type type = ((ComEventInterfaceAttribute)Attribute.GetCustomAttribute(typeof(_DActiveTEvents_Event), typeof(ComEventInterfaceAttribute))).EventProvider;
        return (_DActiveTEvents_Event)Activator.CreateInstance(type, new object[] { control });
    }

    [Fact]
    public void DrivesTheControl()
    {
        ActiveT control = new ActiveT();
        Assert.Equal(0, control.SetData(0, "alpha"));
        Assert.Equal(0, control.SetData(2, "beta gamma"));
        Assert.Equal("beta gamma", control.GetData(2));
        // Slot 1 was never set, so the newline-joined result holds only slots 0 and 2.
        Assert.Equal("alpha\nbeta gamma", control.GetIPTracers());
        Assert.Equal(0, control.Start());
        Assert.Equal(0, control.Stop());
    }

    [Fact]
    public void EveryHandlerReceivesEachTraceEvent()
    {
        ActiveT control = new ActiveT();
        control.SetData(0, "alpha");
        control.SetData(1, "beta");
        List<string> first = new List<string>(), second = new List<string>();
        _DActiveTEvents_Event events = Events(control);
        events.TraceEvent += (eventNo, eventText) => first.Add(eventNo + " " + eventText);
        events.TraceEvent += (eventNo, eventText) => second.Add(eventNo + " " + eventText);
        control.Start();
        // Events arrive in slot order, with the slot index passed as eventNo.
        Assert.Equal(new[] { "0 alpha", "1 beta" }, first);
        Assert.Equal(first, second);
    }

    [Fact]
    public void RemovedHandlerReceivesNothingAndTheLastRemovalDisconnects()
    {
        ActiveT control = new ActiveT();
        control.SetData(0, "alpha");
        List<string> received = new List<string>();
        _DActiveTEvents_TraceEventEventHandler kept = (eventNo, eventText) => received.Add("kept " + eventText);
        _DActiveTEvents_TraceEventEventHandler removed = (eventNo, eventText) => received.Add("removed " + eventText);
        _DActiveTEvents_Event events = Events(control);
        // Removing a handler that was never added must be harmless, because kept is still expected
        // to fire once after this line.
        events.TraceEvent -= kept;
        events.TraceEvent += kept;
        events.TraceEvent -= removed;
        events.TraceEvent += removed;
        events.TraceEvent -= removed;
        control.Start();
        events.TraceEvent -= kept;
        control.Start();
        events.TraceEvent += kept;
        control.Start();
        Assert.Equal(new[] { "kept alpha", "kept alpha" }, received);
    }

    [Fact]
    public void DisposeDisconnectsEveryHandler()
    {
        ActiveT control = new ActiveT();
        control.SetData(0, "alpha");
        int received = 0;
        _DActiveTEvents_Event events = Events(control);
        events.TraceEvent += (eventNo, eventText) => received++;
        events.TraceEvent += (eventNo, eventText) => received++;
        ((IDisposable)events).Dispose();
        // After Dispose neither handler is reached, so received stays 0.
        control.Start();
        Assert.Equal(0, received);
    }
}
