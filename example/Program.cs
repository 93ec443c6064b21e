/*
 * Runs three demonstrations in turn: a file loopback through USBEngine, a UART exchange with a
 * USB-Serial device, and a line graph window. The engine copy has to finish and the engine has to
 * be disposed before the serial part starts. Application.Run blocks until the form is closed, and
 * the program ends then.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CyUsbSerialInterface;
using Engine;
using GraphLib;
using GraphLibrary;

// Usage: Example.exe SOURCE COPY [SCHEMA]
// Sends SOURCE to the device and back into COPY, talks UART to the USB-Serial device, then shows a
// graph in the colour schema SCHEMA (DARK_GREEN when none is named) until the window is closed.
internal static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        // The using block disposes the engine even when Run throws, for example when SOURCE can't
        // be opened.
        using (USBEngine engine = new USBEngine())
        {
            engine.UploadPipe = new SourceSinkPair(0x01, args[0]);
            // 0x81 has the 0x80 bit set, so this pipe reads from the device into COPY, while 0x01
            // above writes SOURCE to the device.
            engine.DownloadPipe = new SourceSinkPair(0x81, args[1]);
            engine.LinkParameters = new USBParameters(512);
            engine.factoryEvent += units => Console.WriteLine("consumed units: " + units);
            engine.Run();
            long length = new FileInfo(args[0]).Length;
            // Polls every 10 ms until COPY is at least as long as SOURCE, with no timeout.
            while (new FileInfo(args[1]).Length < length)
                Thread.Sleep(10);
            engine.Stop();
        }
        Console.WriteLine("copied {0} to {1}", args[0], args[1]);

        UseSerialDevice();

        LineGraphControl graph = new LineGraphControl { Dock = DockStyle.Fill };
        for (int i = 0; i < 3; i++)
            graph.Graph.DataSources.Add(new DataSource());
        graph.ApplyColorSchema(args.Length > 2 ? (GraphColorSchema)Enum.Parse(typeof(GraphColorSchema), args[2]) : GraphColorSchema.DARK_GREEN);
        Form form = new Form { Text = "LineGraphControl", ClientSize = new System.Drawing.Size(400, 300) };
        form.Controls.Add(graph);
        Application.Run(form);
    }

    private static unsafe void UseSerialDevice()
    {
        uint count;
        PInvoke.CyGetListofDevices(&count);
        for (byte i = 0; i < count; i++)
        {
            CY_DEVICE_INFO info;
            PInvoke.CyGetDeviceInfo(i, &info);
            Console.WriteLine("device {0}: serial number {1}", i, info.SerialNum);
        }

        IntPtr handle;
        Console.WriteLine("CyOpen: " + PInvoke.CyOpen(0, 0, &handle));
        byte[] line = Encoding.ASCII.GetBytes("Hello over UART\n");
        byte[] received = new byte[64];
        // fixed pins both arrays so the pointers stored in the buffer records stay valid during
        // the native calls.
        fixed (byte* sent = line, read = received)
        {
            CY_DATA_BUFFER buffer = new CY_DATA_BUFFER { buffer = sent, length = (uint)line.Length };
            PInvoke.CyUARTWrite(handle, &buffer, 1000);
            buffer = new CY_DATA_BUFFER { buffer = read, length = (uint)received.Length };
            PInvoke.CyUARTRead(handle, &buffer, 1000);
            // transferCount holds how many bytes the read filled, so only those bytes are decoded.
            Console.Write("UART read back: " + Encoding.ASCII.GetString(received, 0, (int)buffer.transferCount));
        }
        PInvoke.CyClose(handle);
    }
}
