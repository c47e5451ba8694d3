// SQL Server stand-in, not SQL Server: a plain TDS listener on 127.0.0.1 for tests and tries on
// machines that have no SQL Server. It accepts any SQL login without TLS, answers every batch and
// RPC with "done, no rows" and the transaction requests with their acknowledgements, runs no SQL,
// and writes each statement and RPC parameter it receives to its journal.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class SqlServerStandIn : IDisposable
    {
        private const int PacketSize = 4096;
        private readonly TcpListener listener;
        private readonly TextWriter journal;
        private long lastTransaction;

        public SqlServerStandIn(int port, TextWriter journal)
        {
            this.listener = new TcpListener(IPAddress.Loopback, port);
            this.journal = TextWriter.Synchronized(journal);
        }

        public int Port => ((IPEndPoint)this.listener.LocalEndpoint).Port;

        /// <summary>
        /// By hand: SqlServerStandIn.exe PORT (0 takes any free port); the journal goes to the
        /// output.
        /// </summary>
        public static void Main(string[] args)
        {
            var server = new SqlServerStandIn(args.Length > 0 ? int.Parse(args[0]) : 0, Console.Out);
            server.Start();
            Console.WriteLine($"Listening on 127.0.0.1,{server.Port}");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            this.listener.Start();
            new Thread(this.Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            this.listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = this.listener.AcceptTcpClient();
                    new Thread(() => this.Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
        }

        /// <summary>
        /// One connection: every message is answered by one message, until the client leaves.
        /// </summary>
        private void Serve(TcpClient client)
        {
            long transaction = 0;
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        var answer = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                        switch (type)
                        {
                            case 0x12:
                                WritePreloginAnswer(answer);
                                break;
                            case 0x10:
                                WriteLoginAnswer(answer);
                                break;
                            case 0x01:
                                this.journal.WriteLine(Encoding.Unicode.GetString(message, HeadersLength(message), message.Length - HeadersLength(message)));
                                WriteDone(answer, 0xFD, 0);
                                break;
                            case 0x03:
                                this.JournalRpc(message);
                                WriteDone(answer, 0xFE, 0);
                                break;
                            case 0x0E:
                                this.AnswerTransaction(answer, BitConverter.ToUInt16(message, HeadersLength(message)), ref transaction);
                                break;
                            default:
                                // An attention: the cancel is acknowledged.
                                WriteDone(answer, 0xFD, 0x20);
                                break;
                        }
                        WriteMessage(stream, ((MemoryStream)answer.BaseStream).ToArray());
                    }
                }
                catch (IOException)
                {
                    // The client went away.
                }
            }
        }

        private static int HeadersLength(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            type = 0;
            var message = new MemoryStream();
            var header = new byte[8];
            do
            {
                if (!ReadFully(stream, header, 8))
                    return null;
                type = header[0];
                var payload = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(stream, payload, payload.Length))
                    return null;
                message.Write(payload, 0, payload.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
            {
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the answer as type 4 packets, the last one marked by status 1.
        /// </summary>
        private static void WriteMessage(Stream stream, byte[] payload)
        {
            byte packetId = 1;
            var offset = 0;
            do
            {
                var length = Math.Min(PacketSize - 8, payload.Length - offset);
                var last = offset + length == payload.Length;
                var packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Array.Copy(payload, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            }
            while (offset < payload.Length);
            stream.Flush();
        }

        /// <summary>
        /// The options VERSION, ENCRYPTION (2: not supported, so no TLS), INSTOPT, THREADID and
        /// MARS, each as token, offset and length, then their data.
        /// </summary>
        private static void WritePreloginAnswer(BinaryWriter answer)
        {
            answer.Write(new byte[]
            {
                0, 0, 26, 0, 6,
                1, 0, 32, 0, 1,
                2, 0, 33, 0, 1,
                3, 0, 34, 0, 0,
                4, 0, 34, 0, 1,
                0xFF,
                14, 0, 0, 0, 0, 0,
                2,
                0,
                0
            });
        }

        private static void WriteLoginAnswer(BinaryWriter answer)
        {
            const string program = "SQL Server stand-in";
            answer.Write((byte)0xAD);
            answer.Write((ushort)(1 + 4 + 1 + 2 * program.Length + 4));
            answer.Write(new byte[] { 1, 0x74, 0, 0, 4 });
            WriteText(answer, program);
            answer.Write(new byte[] { 14, 0, 0, 0 });
            // The database is always reported as master. The database named in the login is
            // ignored, whereas SQL Server switches to that database or to the login's default one
            // and reports it.
            WriteEnvChange(answer, 1, "master", "master");
            answer.Write(new byte[] { 0xE3, 8, 0, 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 });
            // The packet size is always reported as 4096, and WriteMessage always splits at it.
            // SQL Server instead grants the size the client's login asks for.
            WriteEnvChange(answer, 4, "4096", "4096");
            WriteDone(answer, 0xFD, 0);
        }

        private static void WriteEnvChange(BinaryWriter answer, byte type, string newValue, string oldValue)
        {
            answer.Write((byte)0xE3);
            answer.Write((ushort)(1 + 1 + 2 * newValue.Length + 1 + 2 * oldValue.Length));
            answer.Write(type);
            WriteText(answer, newValue);
            WriteText(answer, oldValue);
        }

        private static void WriteText(BinaryWriter answer, string text)
        {
            answer.Write((byte)text.Length);
            answer.Write(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>
        /// DONE (0xFD) or DONEPROC (0xFE) with no row count.
        /// </summary>
        private static void WriteDone(BinaryWriter answer, byte token, ushort status)
        {
            answer.Write(token);
            answer.Write(status);
            answer.Write((ushort)0);
            answer.Write(0L);
        }

        /// <summary>
        /// Begin (5) gives the connection a new transaction descriptor; commit (7) and rollback (8)
        /// end it.
        /// </summary>
        private void AnswerTransaction(BinaryWriter answer, ushort request, ref long transaction)
        {
            var names = new Dictionary<ushort, string> { { 5, "begin" }, { 7, "commit" }, { 8, "rollback" } };
            if (names.ContainsKey(request))
            {
                this.journal.WriteLine($"{names[request]} transaction");
                var began = request == 5;
                if (began)
                    transaction = Interlocked.Increment(ref this.lastTransaction);
                answer.Write((byte)0xE3);
                answer.Write((ushort)11);
                answer.Write((byte)(began ? 8 : request == 7 ? 9 : 10));
                if (!began)
                    answer.Write((byte)0);
                answer.Write((byte)8);
                answer.Write(transaction);
                if (began)
                    answer.Write((byte)0);
            }
            WriteDone(answer, 0xFD, 0);
        }

        /// <summary>
        /// An sp_executesql call: the statement, the declaration list, then one parameter per
        /// declaration, each journaled as "@name = value" (a binary value as its length).
        /// </summary>
        private void JournalRpc(byte[] message)
        {
            var reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            reader.BaseStream.Position = HeadersLength(message);
            var nameLength = reader.ReadUInt16();
            reader.ReadBytes(nameLength == 0xFFFF ? 2 : 2 * nameLength);
            reader.ReadUInt16();
            for (var index = 0; reader.BaseStream.Position < message.Length; index++)
            {
                var name = Encoding.Unicode.GetString(reader.ReadBytes(2 * reader.ReadByte()));
                reader.ReadByte();
                var value = ReadValue(reader);
                if (index == 0)
                    this.journal.WriteLine(value);
                else if (index > 1)
                    this.journal.WriteLine($"{name} = {value}");
            }
        }

        private static string ReadValue(BinaryReader reader)
        {
            var type = reader.ReadByte();
            switch (type)
            {
                case 0x26:
                    reader.ReadByte();
                    var length = reader.ReadByte();
                    var bytes = new byte[8];
                    reader.Read(bytes, 0, length);
                    return length == 0 ? "NULL" : length == 1 ? bytes[0].ToString() : length == 2 ? BitConverter.ToInt16(bytes, 0).ToString()
                        : length == 4 ? BitConverter.ToInt32(bytes, 0).ToString() : BitConverter.ToInt64(bytes, 0).ToString();
                case 0xE7:
                case 0xA5:
                    var maxLength = reader.ReadUInt16();
                    if (type == 0xE7)
                        reader.ReadBytes(5);
                    var data = maxLength == 0xFFFF ? ReadPlp(reader) : ReadShortValue(reader);
                    return data == null ? "NULL" : type == 0xA5 ? $"({data.Length} bytes)" : Encoding.Unicode.GetString(data);
                default:
                    // Only integer, Unicode text and binary parameters are read here. Any other
                    // type throws, while SQL Server accepts every parameter type.
                    throw new NotSupportedException($"Parameter type 0x{type:X2}");
            }
        }

        private static byte[] ReadShortValue(BinaryReader reader)
        {
            var length = reader.ReadUInt16();
            return length == 0xFFFF ? null : reader.ReadBytes(length);
        }

        /// <summary>
        /// A max-length value: an 8-byte total length (all bits set for NULL), then chunks, each a
        /// 4-byte length and its bytes, ended by a chunk length of 0.
        /// </summary>
        private static byte[] ReadPlp(BinaryReader reader)
        {
            if (reader.ReadUInt64() == ulong.MaxValue)
                return null;
            var data = new MemoryStream();
            for (int length; (length = reader.ReadInt32()) != 0;)
                data.Write(reader.ReadBytes(length), 0, length);
            return data.ToArray();
        }
    }
}
