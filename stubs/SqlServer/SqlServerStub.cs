// Stand-in for the ERP's SQL Server, not a database: a TDS server on a loopback port that answers
// PRELOGIN without encryption and accepts LOGIN7 only for the SQL login it was started with. Any
// other login gets SQL Server's login-failed error (18456). After a login it runs no commands.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs.SqlServer
{
    public class SqlServerStub : IDisposable
    {
        private const byte tabularResult = 0x04;
        private const byte preLogin = 0x12;
        private const byte login7 = 0x10;

        private readonly TcpListener _listener;
        private readonly string _userName;
        private readonly string _password;

        public SqlServerStub(int port, string userName, string password)
        {
            _userName = userName;
            _password = password;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Task.Run(() => Accept());
        }

        /// <summary>
        /// SqlServer.exe PORT USER PASSWORD: serves until the process is ended.
        /// </summary>
        public static void Main(string[] args)
        {
            using (new SqlServerStub(int.Parse(args[0]), args[1], args[2]))
            {
                Console.WriteLine("SQL Server stand-in at 127.0.0.1," + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Task.Run(() =>
                {
                    using (client)
                    {
                        try
                        {
                            Serve(client.GetStream());
                        }
                        catch (IOException)
                        {
                        }
                    }
                });
            }
        }

        private void Serve(NetworkStream stream)
        {
            if (ReadMessage(stream, out var type) == null || type != preLogin)
            {
                return;
            }
            WritePacket(stream, PreLoginResponse());

            var login = ReadMessage(stream, out type);
            if (login == null || type != login7)
            {
                return;
            }
            var user = ReadLoginText(login, 40, false);
            var password = ReadLoginText(login, 44, true);
            // Both names are compared with exact ordinal equality here, while SQL Server under a
            // case-insensitive server collation matches login names in any case; passwords are
            // case-sensitive in both.
            if (user == _userName && password == _password)
            {
                WritePacket(stream, LoginAcknowledged());
                // The client closes the connection when it is done; nothing else is answered.
                while (ReadMessage(stream, out type) != null)
                {
                }
            }
            else
            {
                WritePacket(stream, LoginFailed(user));
            }
        }

        /// <summary>
        /// The packets of one message, without their 8-byte headers; null when the client closed.
        /// </summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            type = 0;
            var header = new byte[8];
            do
            {
                if (!ReadExactly(stream, header))
                {
                    return null;
                }
                type = header[0];
                var body = new byte[(header[2] << 8 | header[3]) - header.Length];
                if (!ReadExactly(stream, body))
                {
                    return null;
                }
                message.Write(body, 0, body.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool ReadExactly(Stream stream, byte[] buffer)
        {
            for (var read = 0; read < buffer.Length;)
            {
                var count = stream.Read(buffer, read, buffer.Length - read);
                if (count == 0)
                {
                    return false;
                }
                read += count;
            }
            return true;
        }

        private static void WritePacket(Stream stream, byte[] body)
        {
            var length = body.Length + 8;
            // Each reply goes out as one packet flagged end-of-message with packet id 1, while SQL
            // Server splits longer replies across packets of the negotiated size.
            var header = new byte[] { tabularResult, 0x01, (byte)(length >> 8), (byte)length, 0, 0, 1, 0 };
            stream.Write(header, 0, header.Length);
            stream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// A LOGIN7 text field: its offset and length (in characters) stand at the given position.
        /// Password bytes are stored with their nibbles swapped and XORed with 0xA5.
        /// </summary>
        private static string ReadLoginText(byte[] login, int position, bool isPassword)
        {
            int offset = BitConverter.ToUInt16(login, position), length = BitConverter.ToUInt16(login, position + 2) * 2;
            var bytes = new byte[length];
            Array.Copy(login, offset, bytes, 0, length);
            if (isPassword)
            {
                for (var i = 0; i < bytes.Length; i++)
                {
                    var b = bytes[i] ^ 0xA5;
                    bytes[i] = (byte)((b << 4 | b >> 4) & 0xFF);
                }
            }
            return Encoding.Unicode.GetString(bytes);
        }

        /// <summary>
        /// Options VERSION, ENCRYPTION (not supported), INSTOPT, THREADID and MARS (off).
        /// </summary>
        private static byte[] PreLoginResponse()
        {
            var options = new[]
            {
                new byte[] { 0x00, 15, 0, 0x07, 0xD0, 0, 0 },
                new byte[] { 0x01, 0x02 },
                new byte[] { 0x02, 0x00 },
                new byte[] { 0x03 },
                new byte[] { 0x04, 0x00 }
            };
            var table = new MemoryStream();
            var data = new MemoryStream();
            var dataStart = options.Length * 5 + 1;
            foreach (var option in options)
            {
                var offset = dataStart + (int)data.Length;
                table.Write(new[] { option[0], (byte)(offset >> 8), (byte)offset, (byte)0, (byte)(option.Length - 1) }, 0, 5);
                data.Write(option, 1, option.Length - 1);
            }
            table.WriteByte(0xFF);
            data.WriteTo(table);
            return table.ToArray();
        }

        /// <summary>
        /// ENVCHANGE for the database, language and packet size, LOGINACK for TDS 7.4, then DONE.
        /// </summary>
        private static byte[] LoginAcknowledged()
        {
            var tokens = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            // The database and language are fixed whatever the LOGIN7 message asked for, while SQL
            // Server reports the database it actually switched the login to.
            WriteEnvChange(tokens, 1, "master");
            WriteEnvChange(tokens, 2, "us_english");
            // The packet size is reported as 4096 regardless of the size the client asked for,
            // while SQL Server answers with the size it agreed to.
            WriteEnvChange(tokens, 4, "4096");

            var ack = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            ack.Write((byte)1);
            ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            WriteByteText(ack, "ERP SQL Server stand-in");
            ack.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            WriteToken(tokens, 0xAD, ack);

            WriteDone(tokens, 0x0000);
            return ((MemoryStream)tokens.BaseStream).ToArray();
        }

        private static byte[] LoginFailed(string user)
        {
            var error = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            error.Write(18456);
            error.Write((byte)1);
            error.Write((byte)14);
            var message = "Login failed for user '" + user + "'.";
            error.Write((ushort)message.Length);
            error.Write(Encoding.Unicode.GetBytes(message));
            WriteByteText(error, "stand-in");
            WriteByteText(error, "");
            error.Write(1);

            var tokens = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            WriteToken(tokens, 0xAA, error);
            WriteDone(tokens, 0x0002);
            return ((MemoryStream)tokens.BaseStream).ToArray();
        }

        private static void WriteEnvChange(BinaryWriter tokens, byte type, string value)
        {
            var change = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            change.Write(type);
            WriteByteText(change, value);
            WriteByteText(change, "");
            WriteToken(tokens, 0xE3, change);
        }

        private static void WriteToken(BinaryWriter tokens, byte token, BinaryWriter content)
        {
            var bytes = ((MemoryStream)content.BaseStream).ToArray();
            tokens.Write(token);
            tokens.Write((ushort)bytes.Length);
            tokens.Write(bytes);
        }

        private static void WriteByteText(BinaryWriter writer, string text)
        {
            writer.Write((byte)text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
        }

        private static void WriteDone(BinaryWriter tokens, ushort status)
        {
            tokens.Write((byte)0xFD);
            tokens.Write(status);
            tokens.Write((ushort)0);
            tokens.Write(0L);
        }
    }
}
