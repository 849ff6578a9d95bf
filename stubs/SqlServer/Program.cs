// A plain stand-in for SQL Server, for running and testing SearchSchema where no SQL Server can run; it is not
// SQL Server. It listens on 127.0.0.1 and speaks only the TDS that SearchSchema's SqlClient sends (PRELOGIN,
// LOGIN7, SQL batch, sp_executesql RPC), and hands every login and query on to PostgreSQL through Npgsql.
// catalog.sql beside it shows PostgreSQL's own catalog as the SQL Server catalog that SearchSchema reads.
// Settings (environment): SQLSERVER_PORT (1433), PGHOST (localhost), PGPORT (5432).
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

int port = int.Parse(Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433");
string pgHost = Environment.GetEnvironmentVariable("PGHOST") ?? "localhost";
int pgPort = int.Parse(Environment.GetEnvironmentVariable("PGPORT") ?? "5432");
string catalog = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalog.sql"));
byte[] collation = [0x09, 0x04, 0xD0, 0x00, 0x34];

TcpListener listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, handing on to PostgreSQL at {pgHost}:{pgPort}");
while (true)
{
	TcpClient client = await listener.AcceptTcpClientAsync();
	_ = Task.Run(() => Serve(client));
}

void Serve(TcpClient client)
{
	NpgsqlConnection? pg = null;
	try
	{
		using NetworkStream stream = client.GetStream();
		while (true)
		{
			(byte type, byte[] data) = Receive(stream);
			MemoryStream reply = new MemoryStream();
			BinaryWriter w = new BinaryWriter(reply);
			// PRELOGIN: VERSION 15.0.2000, ENCRYPTION not supported (no TLS), INSTOPT, THREADID, MARS off
			if (type == 0x12)
				w.Write([0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF, 15, 0, 7, 208, 0, 0, 2, 0, 0]);
			else if (type == 0x10)
				pg = Login(w, data);
			else if (type == 0x01) // SQL batch: ALL_HEADERS, then the text
				Query(w, pg!, Encoding.Unicode.GetString(data, BitConverter.ToInt32(data, 0), data.Length - BitConverter.ToInt32(data, 0)), []);
			else if (type == 0x03)
				Rpc(w, pg!, data);
			Send(stream, reply.ToArray());
		}
	}
	catch (IOException)
	{
	}
	finally
	{
		pg?.Dispose();
		client.Dispose();
	}
}

(byte, byte[]) Receive(Stream stream)
{
	MemoryStream message = new MemoryStream();
	byte[] header = new byte[8];
	do
	{
		stream.ReadExactly(header);
		byte[] part = new byte[(header[2] << 8 | header[3]) - 8];
		stream.ReadExactly(part);
		message.Write(part);
	} while ((header[1] & 0x01) == 0);
	return (header[0], message.ToArray());
}

// Every reply is a tabular result (type 0x04), cut into packets of 4096 bytes at most.
void Send(Stream stream, byte[] payload)
{
	int at = 0;
	do
	{
		int length = Math.Min(4088, payload.Length - at);
		byte status = (byte)(at + length == payload.Length ? 1 : 0);
		stream.Write([0x04, status, (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, 1, 0]);
		stream.Write(payload, at, length);
		at += length;
	} while (at < payload.Length);
}

NpgsqlConnection? Login(BinaryWriter w, byte[] data)
{
	string user = Field(data, 40);
	byte[] password = data.AsSpan(BitConverter.ToUInt16(data, 44), BitConverter.ToUInt16(data, 46) * 2).ToArray();
	for (int i = 0; i < password.Length; i++)
	{
		int b = password[i] ^ 0xA5;
		password[i] = (byte)(b << 4 | b >> 4);
	}
	string database = Field(data, 68);
	NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder
	{
		Host = pgHost, Port = pgPort, Username = user, Password = Encoding.Unicode.GetString(password),
		Database = database == "" ? "postgres" : database, SearchPath = "sys,public"
	};
	NpgsqlConnection pg = new NpgsqlConnection(builder.ConnectionString);
	try
	{
		pg.Open();
		lock (catalog)
		{
			if (new NpgsqlCommand("SELECT to_regclass('sys.databases') IS NULL", pg).ExecuteScalar() is true)
				new NpgsqlCommand(catalog, pg).ExecuteNonQuery();
		}
	}
	catch (Exception e)
	{
		pg.Dispose();
		Error(w, 18456, $"Login failed for user '{user}'. {e.Message}");
		return null;
	}
	EnvChange(w, 1, Chars(builder.Database));
	EnvChange(w, 7, [5, .. collation]);
	byte[] name = Encoding.Unicode.GetBytes("SQL Server stand-in");
	w.Write((byte)0xAD);
	w.Write((ushort)(10 + name.Length));
	w.Write([1, 0x74, 0, 0, 4, (byte)(name.Length / 2), .. name, 15, 0, 7, 208]);
	EnvChange(w, 4, Chars("4096"));
	Done(w, 0, 0);
	return pg;
}

string Field(byte[] data, int at)
{
	return Encoding.Unicode.GetString(data, BitConverter.ToUInt16(data, at), BitConverter.ToUInt16(data, at + 2) * 2);
}

// sp_executesql: the statement, the declarations, then the named values, each an NVARCHAR.
void Rpc(BinaryWriter w, NpgsqlConnection pg, byte[] data)
{
	int at = BitConverter.ToInt32(data, 0) + 6;
	List<(string Name, string Value)> parameters = [];
	while (at < data.Length)
	{
		string name = Encoding.Unicode.GetString(data, at + 1, data[at] * 2);
		at += 1 + data[at] * 2 + 1 + 1 + 2 + 5;
		int length = BitConverter.ToUInt16(data, at);
		parameters.Add((name, Encoding.Unicode.GetString(data, at + 2, length)));
		at += 2 + length;
	}
	Query(w, pg, parameters[0].Value, parameters.Skip(2));
}

// Runs the statement on PostgreSQL, with LIKE ignoring case as SQL Server's default collation does, the
// aliases after AS kept as they are written and INFORMATION_SCHEMA read from catalog.sql's views of the
// user's schemas, and sends every column back as nvarchar(max).
void Query(BinaryWriter w, NpgsqlConnection pg, string sql, IEnumerable<(string Name, string Value)> parameters)
{
	sql = Regex.Replace(Regex.Replace(sql, @"\bLIKE\b", "ILIKE"), @"\bAS (\w+)", "AS \"$1\"");
	sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.", "\"INFORMATION_SCHEMA\".");
	try
	{
		using NpgsqlCommand command = new NpgsqlCommand(sql, pg);
		foreach ((string name, string value) in parameters)
			command.Parameters.AddWithValue(name, value);
		using NpgsqlDataReader reader = command.ExecuteReader();
		w.Write((byte)0x81);
		w.Write((ushort)reader.FieldCount);
		for (int i = 0; i < reader.FieldCount; i++)
		{
			w.Write([0, 0, 0, 0, 1, 0, 0xE7, 0xFF, 0xFF, .. collation]);
			w.Write(Chars(reader.GetName(i)));
		}
		long rows = 0;
		for (; reader.Read(); rows++)
		{
			w.Write((byte)0xD1);
			for (int i = 0; i < reader.FieldCount; i++)
			{
				if (reader.IsDBNull(i))
				{
					w.Write(ulong.MaxValue);
					continue;
				}
				byte[] value = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture)!);
				w.Write((ulong)value.Length);
				if (value.Length > 0)
				{
					w.Write(value.Length);
					w.Write(value);
				}
				w.Write(0);
			}
		}
		Done(w, 0x10, rows);
	}
	catch (Exception e)
	{
		w.BaseStream.SetLength(0);
		Error(w, 50000, e.Message);
	}
}

byte[] Chars(string text)
{
	return [(byte)text.Length, .. Encoding.Unicode.GetBytes(text)];
}

void EnvChange(BinaryWriter w, byte kind, byte[] value)
{
	w.Write((byte)0xE3);
	w.Write((ushort)(value.Length + 2));
	w.Write(kind);
	w.Write(value);
	w.Write((byte)0);
}

void Error(BinaryWriter w, int number, string message)
{
	w.Write((byte)0xAA);
	w.Write((ushort)(14 + message.Length * 2));
	w.Write(number);
	// State 1 and class 16 for every error, the login failure too, which SQL Server reports with
	// class 14.
	w.Write([1, 16]);
	w.Write((ushort)message.Length);
	w.Write(Encoding.Unicode.GetBytes(message));
	w.Write([0, 0, 0, 0, 0, 0]);
	Done(w, 0x02, 0);
}

void Done(BinaryWriter w, ushort status, long rows)
{
	w.Write((byte)0xFD);
	w.Write(status);
	w.Write((ushort)0);
	w.Write(rows);
}
