// Stand-in for Microsoft SQL Server, not the product: a TDS 7.4 server on 127.0.0.1 that answers
// Mono's System.Data.SqlClient (PRELOGIN without encryption, LOGIN7, SQL batches, transactions)
// and keeps its data in a SQLite file through Engine. For UserAuthority's tests and example only.
//   dotnet run --project stubs/SqlServer -- PORT DATABASE-FILE [SCRIPT.sql ...]
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UserAuthority.Stubs.SqlServer
{
    public static class Program
    {
        const int PacketSize = 4096;

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: PORT DATABASE-FILE [SCRIPT.sql ...]");
                return 2;
            }
            var engine = new Engine(args[1]);
            foreach (string script in args.Skip(2))
            {
                try
                {
                    engine.Execute(File.ReadAllText(script), new List<StatementResult>());
                }
                catch (SqlError e)
                {
                    Console.Error.WriteLine(script + ": " + e.Message);
                    return 1;
                }
            }
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client, engine)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client, Engine engine)
        {
            var session = new object();
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    while (true)
                    {
                        byte status;
                        byte type;
                        byte[] message = Receive(stream, out type, out status);
                        if (message == null) break;
                        if ((status & 0x08) != 0) EndTransactionOf(engine, session); // connection reset from the pool
                        var w = new Tokens();
                        switch (type)
                        {
                            case 0x12: Prelogin(w); break;
                            case 0x10: Login(w); break;
                            case 0x01: Batch(engine, w, Encoding.Unicode.GetString(message, AllHeadersLength(message), message.Length - AllHeadersLength(message))); break;
                            case 0x0E: Transaction(engine, session, w, message); break;
                            case 0x06: w.Done(0x0020, 0, 0); break;
                            default: w.Error(4002, "Unsupported request " + type); w.Done(0x0002, 0, 0); break;
                        }
                        Send(stream, w.ToArray());
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            finally
            {
                EndTransactionOf(engine, session);
            }
        }

        static void EndTransactionOf(Engine engine, object session)
        {
            lock (engine.Gate)
            {
                if (engine.TransactionOwner == session) engine.Rollback();
            }
        }

        static int AllHeadersLength(byte[] message)
        {
            return message.Length >= 4 ? BitConverter.ToInt32(message, 0) : 0;
        }

        static byte[] Receive(Stream stream, out byte type, out byte firstStatus)
        {
            var body = new MemoryStream();
            type = 0;
            firstStatus = 0;
            bool first = true;
            while (true)
            {
                byte[] header = ReadExactly(stream, 8);
                if (header == null) return null;
                int length = (header[2] << 8) | header[3];
                byte[] data = ReadExactly(stream, length - 8);
                if (data == null) return null;
                if (first) { type = header[0]; firstStatus = header[1]; first = false; }
                body.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) return body.ToArray();
            }
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) return null;
                read += n;
            }
            return buffer;
        }

        static void Send(Stream stream, byte[] payload)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int size = Math.Min(PacketSize - 8, payload.Length - offset);
                bool last = offset + size >= payload.Length;
                var packet = new byte[size + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((size + 8) >> 8);
                packet[3] = (byte)(size + 8);
                packet[5] = 0x34;
                packet[6] = packetId++;
                Array.Copy(payload, offset, packet, 8, size);
                stream.Write(packet, 0, packet.Length);
                offset += size;
            } while (offset < payload.Length);
            stream.Flush();
        }

        static void Prelogin(Tokens w)
        {
            // options: VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS; then 0xFF and the data
            byte[][] data = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[0], new byte[] { 0x00 } };
            int offset = data.Length * 5 + 1;
            for (int i = 0; i < data.Length; i++)
            {
                w.Byte((byte)i);
                w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
                w.Byte((byte)(data[i].Length >> 8)); w.Byte((byte)data[i].Length);
                offset += data[i].Length;
            }
            w.Byte(0xFF);
            foreach (byte[] d in data) w.Bytes(d);
        }

        /// <summary>
        /// Unlike SQL Server, which checks the LOGIN7 credentials and refuses a bad login, this
        /// stub never reads the login message. Every login succeeds, with database master, a fixed
        /// collation, the fixed packet size and a fixed server name and version.
        /// </summary>
        static void Login(Tokens w)
        {
            w.EnvChange(1, Tokens.BVarChar("AWS_V5"), Tokens.BVarChar("master"));
            w.EnvChange(7, new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[] { 0 });
            w.EnvChange(4, Tokens.BVarChar(PacketSize.ToString()), Tokens.BVarChar(PacketSize.ToString()));
            byte[] name = Tokens.BVarChar("Microsoft SQL Server");
            w.Byte(0xAD);
            w.UShort((ushort)(1 + 4 + name.Length + 4));
            w.Byte(0x01);
            w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Bytes(name);
            w.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            w.Done(0, 0, 0);
        }

        static long transactionId;

        /// <summary>
        /// Only begin, commit and rollback are served. They act on the single transaction the
        /// shared engine holds, not one per connection as in SQL Server. Any other
        /// transaction-manager request, such as a save point, gets error 4002.
        /// </summary>
        static void Transaction(Engine engine, object session, Tokens w, byte[] message)
        {
            int request = BitConverter.ToUInt16(message, AllHeadersLength(message));
            lock (engine.Gate)
            {
                byte[] descriptor = BitConverter.GetBytes(Interlocked.Increment(ref transactionId));
                switch (request)
                {
                    case 5: // begin
                        engine.Begin();
                        engine.TransactionOwner = session;
                        w.EnvChange(8, new byte[] { 8 }.Concat(descriptor).ToArray(), new byte[] { 0 });
                        break;
                    case 7: // commit
                        engine.Commit();
                        w.EnvChange(9, new byte[] { 0 }, new byte[] { 8 }.Concat(descriptor).ToArray());
                        break;
                    case 8: // rollback
                        engine.Rollback();
                        w.EnvChange(10, new byte[] { 0 }, new byte[] { 8 }.Concat(descriptor).ToArray());
                        break;
                    default:
                        w.Error(4002, "Unsupported transaction request " + request);
                        w.Done(0x0002, 0, 0);
                        return;
                }
            }
            w.Done(0, 0, 0);
        }

        static void Batch(Engine engine, Tokens w, string sql)
        {
            var results = new List<StatementResult>();
            SqlError error = null;
            try
            {
                engine.Execute(sql, results);
            }
            catch (SqlError e)
            {
                error = e;
            }
            for (int i = 0; i < results.Count; i++)
            {
                StatementResult r = results[i];
                if (r.Set != null) w.Result(r.Set);
                ushort status = (ushort)((r.RowCount >= 0 ? 0x0010 : 0) | (i < results.Count - 1 || error != null ? 0x0001 : 0));
                w.Done(status, r.CurCmd, r.RowCount < 0 ? 0 : r.RowCount);
            }
            if (error != null)
            {
                w.Error(error.Number, error.Message);
                w.Done(0x0002, 0, 0);
            }
            else if (results.Count == 0)
            {
                w.Done(0, 0, 0);
            }
        }
    }

    /// <summary>Writes a TDS token stream.</summary>
    public class Tokens
    {
        readonly MemoryStream ms = new MemoryStream();

        public byte[] ToArray() { return ms.ToArray(); }
        public void Byte(byte b) { ms.WriteByte(b); }
        public void Bytes(byte[] b) { ms.Write(b, 0, b.Length); }
        public void UShort(ushort v) { Bytes(BitConverter.GetBytes(v)); }

        public static byte[] BVarChar(string s)
        {
            return new byte[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
        }

        static byte[] UsVarChar(string s)
        {
            return BitConverter.GetBytes((ushort)s.Length).Concat(Encoding.Unicode.GetBytes(s)).ToArray();
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3);
            UShort((ushort)(1 + newValue.Length + oldValue.Length));
            Byte(type);
            Bytes(newValue);
            Bytes(oldValue);
        }

        public void Done(ushort status, ushort curCmd, long rowCount)
        {
            Byte(0xFD);
            UShort(status);
            UShort(curCmd);
            Bytes(BitConverter.GetBytes(rowCount));
        }

        public void Error(int number, string message)
        {
            byte[] body = BitConverter.GetBytes(number)
                .Concat(new byte[] { 1, 16 })
                .Concat(UsVarChar(message.Length > 4000 ? message.Substring(0, 4000) : message))
                .Concat(BVarChar("sqlstandin"))
                .Concat(BVarChar(""))
                .Concat(BitConverter.GetBytes(1)).ToArray();
            Byte(0xAA);
            UShort((ushort)body.Length);
            Bytes(body);
        }

        public void Result(ResultSet set)
        {
            Byte(0x81);
            UShort((ushort)set.Names.Count);
            for (int i = 0; i < set.Names.Count; i++)
            {
                Bytes(new byte[] { 0, 0, 0, 0 }); // user type
                UShort(0x0001);                  // nullable
                switch (set.Kinds[i])
                {
                    case Kind.Int: Bytes(new byte[] { 0x26, 4 }); break;
                    case Kind.BigInt: Bytes(new byte[] { 0x26, 8 }); break;
                    case Kind.Bit: Bytes(new byte[] { 0x68, 1 }); break;
                    case Kind.Float: Bytes(new byte[] { 0x6D, 8 }); break;
                    case Kind.DateTime: Bytes(new byte[] { 0x6F, 8 }); break;
                    // Every kind other than the five above is described as nvarchar with an
                    // 8000-byte maximum and one fixed collation. SQL Server instead sends each
                    // column's declared type, length and collation.
                    default: Byte(0xE7); UShort(8000); Bytes(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
                }
                Bytes(BVarChar(set.Names[i]));
            }
            foreach (object[] row in set.Rows)
            {
                Byte(0xD1);
                for (int i = 0; i < row.Length; i++) Value(set.Kinds[i], row[i]);
            }
        }

        void Value(Kind kind, object v)
        {
            if (v == null)
            {
                if (kind == Kind.NVarChar) UShort(0xFFFF); else Byte(0);
                return;
            }
            switch (kind)
            {
                case Kind.Int: Byte(4); Bytes(BitConverter.GetBytes((int)v)); break;
                case Kind.BigInt: Byte(8); Bytes(BitConverter.GetBytes((long)v)); break;
                case Kind.Bit: Byte(1); Byte((byte)((bool)v ? 1 : 0)); break;
                case Kind.Float: Byte(8); Bytes(BitConverter.GetBytes((double)v)); break;
                case Kind.DateTime:
                    var d = (DateTime)v;
                    Byte(8);
                    Bytes(BitConverter.GetBytes((d.Date - new DateTime(1900, 1, 1)).Days));
                    Bytes(BitConverter.GetBytes((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3)));
                    break;
                default:
                    byte[] s = Encoding.Unicode.GetBytes((string)v);
                    UShort((ushort)s.Length);
                    Bytes(s);
                    break;
            }
        }
    }
}
