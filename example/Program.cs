using System;
using System.Runtime.InteropServices;
using ActiveTWLib;

// Drives the ActiveT control: its arguments are the texts of Format 0, 1, 2...
class Program
{
    static void Main(string[] args)
    {
        ActiveT control = new ActiveT();
        for (short format = 0; format < args.Length; format++)
            Console.WriteLine("SetData({0}) = {1}", format, control.SetData(format, args[format]));
        // Mono does not route control.TraceEvent += to the event provider, so this does the
        // runtime's part: it creates the provider named on _DActiveTEvents_Event for the control.
        Type providerType = ((ComEventInterfaceAttribute)Attribute.GetCustomAttribute(typeof(_DActiveTEvents_Event), typeof(ComEventInterfaceAttribute))).EventProvider;
        _DActiveTEvents_Event events = (_DActiveTEvents_Event)Activator.CreateInstance(providerType, new object[] { control });
        _DActiveTEvents_TraceEventEventHandler handler = (eventNo, eventText) => Console.WriteLine("TraceEvent({0}, {1})", eventNo, eventText);
        events.TraceEvent += handler;
        Console.WriteLine("Start() = {0}", control.Start());
        for (short format = 0; format < args.Length; format++)
            Console.WriteLine("GetData({0}) = {1}", format, control.GetData(format));
        Console.WriteLine("GetIPTracers() =\n{0}", control.GetIPTracers());
        Console.WriteLine("Stop() = {0}", control.Stop());
        events.TraceEvent -= handler;
        ((IDisposable)events).Dispose();
    }
}
