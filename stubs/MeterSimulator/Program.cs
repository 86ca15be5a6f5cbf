// Stand-in for a physical glucose meter on a serial port, used for local runs and tests.
// Reads request frames (0x26 .. 0x0D) from one end of a pty pair and answers them the way the
// meter does: SN, model name, set time and all records.
using System.Diagnostics;
using System.Text.Json;
using MeterSimulator;

if (args.Length < 2)
{
    Console.Error.WriteLine("usage: MeterSimulator <ptyPath> <meterFile> [--silent] [--bad-crc]");
    return 2;
}
var meter = JsonSerializer.Deserialize<Meter>(File.ReadAllText(args[1]),
    new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
bool silent = args.Contains("--silent");
bool badCrc = args.Contains("--bad-crc");

using var port = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 0);
Console.WriteLine("MeterSimulator ready");
Console.Out.Flush();

var frame = new List<byte>();
var buffer = new byte[256];
int read;
while ((read = port.Read(buffer, 0, buffer.Length)) > 0)
{
    for (int i = 0; i < read; i++)
    {
        byte b = buffer[i];
        if (b == Frames.Start)
        {
            frame.Clear();
        }
        else if (frame.Count == 0 || frame.Count > 1024)
        {
            frame.Clear();
            continue; // bytes outside a frame
        }
        frame.Add(b);
        if (b != Frames.End)
        {
            continue;
        }
        byte[] reply = Frames.Answer(frame.ToArray(), meter, badCrc);
        frame.Clear();
        if (reply == null)
        {
            continue;
        }
        if (silent)
        {
            Frames.Log($"silent: no answer to '{(char)reply[1]}{(char)reply[2]}'");
            continue;
        }
        Send(port, reply);
        Frames.Log($"answered '{(char)reply[1]}{(char)reply[2]}' with {reply.Length} bytes");
    }
}
return 0;

// A real meter's reply takes the 9600-baud line about 1 ms a byte (10 bits each), so the program
// sees it arrive in pieces, never a whole frame in one read; send it byte by byte at that pace.
static void Send(FileStream port, byte[] reply)
{
    var clock = Stopwatch.StartNew();
    for (int sent = 0; sent < reply.Length; sent++)
    {
        port.Write(reply, sent, 1);
        port.Flush();
        int wait = (sent + 1) * 10 * 1000 / 9600 - (int)clock.ElapsedMilliseconds;
        if (wait > 0)
        {
            Thread.Sleep(wait);
        }
    }
}
