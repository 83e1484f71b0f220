using System;
using System.Collections;
using System.Text;

namespace SAP.Reporting.SMTP
{
	/// <summary>
	/// A question of a DNS query: a domain name, the record type and class asked for.
	/// </summary>
	public class Question
	{
		public Question(string domain, DnsType type, DnsClass dnsClass)
		{
			Domain = domain.TrimEnd('.');
			Type = type;
			Class = dnsClass;
		}

		public string Domain { get; private set; }
		public DnsType Type { get; private set; }
		public DnsClass Class { get; private set; }
	}

	/// <summary>
	/// A DNS query message (RFC 1035 4.1): a header asking for recursion and its questions. The
	/// first two bytes, the id, are left for the sender to set.
	/// </summary>
	public class Request
	{
		private readonly ArrayList _questions = new ArrayList();

		public void AddQuestion(Question question)
		{
			_questions.Add(question);
		}

		public byte[] GetMessage()
		{
			ArrayList data = new ArrayList();
			data.AddRange(new byte[] { 0, 0, 0x01, 0x00 });
			AddShort(data, _questions.Count);
			AddShort(data, 0);
			AddShort(data, 0);
			AddShort(data, 0);
			foreach (Question q in _questions)
			{
				foreach (string label in q.Domain.Split('.'))
				{
					byte[] bytes = Encoding.ASCII.GetBytes(label);
					data.Add((byte)bytes.Length);
					data.AddRange(bytes);
				}
				data.Add((byte)0);
				AddShort(data, (int)q.Type);
				AddShort(data, (int)q.Class);
			}
			return (byte[])data.ToArray(typeof(byte));
		}

		private static void AddShort(ArrayList data, int value)
		{
			data.Add((byte)(value >> 8));
			data.Add((byte)value);
		}
	}

	/// <summary>
	/// A reading position in a DNS message, following compressed names where they point.
	/// </summary>
	public class Pointer
	{
		private readonly byte[] _message;
		private int _position;

		public Pointer(byte[] message, int position)
		{
			_message = message;
			_position = position;
		}

		public int Position { get { return _position; } }

		public void Skip(int count)
		{
			_position += count;
		}

		public byte ReadByte()
		{
			return _message[_position++];
		}

		public short ReadShort()
		{
			return (short)(ReadByte() << 8 | ReadByte());
		}

		public int ReadInt()
		{
			return (ushort)ReadShort() << 16 | (ushort)ReadShort();
		}

		/// <summary>
		/// A domain name of labels; a length byte with the two top bits set points elsewhere in
		/// the message for the rest of the name.
		/// </summary>
		public string ReadDomain()
		{
			StringBuilder domain = new StringBuilder();
			int length;
			while ((length = ReadByte()) != 0)
			{
				if ((length & 0xC0) == 0xC0)
				{
					Pointer rest = new Pointer(_message, (length & 0x3F) << 8 | ReadByte());
					if (domain.Length > 0) domain.Append('.');
					domain.Append(rest.ReadDomain());
					return domain.ToString();
				}
				if (domain.Length > 0) domain.Append('.');
				domain.Append(Encoding.ASCII.GetString(_message, _position, length));
				_position += length;
			}
			return domain.ToString();
		}
	}

	/// <summary>
	/// A mail exchanger of a domain and its preference; lower preferences are tried first.
	/// </summary>
	public class MXRecord : RecordBase, IComparable
	{
		internal MXRecord(Pointer pointer)
		{
			Preference = pointer.ReadShort();
			DomainName = pointer.ReadDomain();
		}

		public int Preference { get; private set; }
		public string DomainName { get; private set; }

		public int CompareTo(object obj)
		{
			return Preference.CompareTo(((MXRecord)obj).Preference);
		}

		public override string ToString()
		{
			return DomainName + " (" + Preference + ")";
		}
	}

	/// <summary>
	/// An answer of a DNS response, with its record when it is of a type read here (MX, A).
	/// </summary>
	public class Answer
	{
		internal Answer(Pointer pointer)
		{
			Domain = pointer.ReadDomain();
			Type = (DnsType)pointer.ReadShort();
			Class = (DnsClass)pointer.ReadShort();
			Ttl = pointer.ReadInt();
			int length = (ushort)pointer.ReadShort();
			int end = pointer.Position + length;
			switch (Type)
			{
				case DnsType.MX: Record = new MXRecord(pointer); break;
				case DnsType.ANAME: Record = new ANameRecord(pointer); break;
			}
			pointer.Skip(end - pointer.Position);
		}

		public string Domain { get; private set; }
		public DnsType Type { get; private set; }
		public DnsClass Class { get; private set; }
		public int Ttl { get; private set; }
		public RecordBase Record { get; private set; }
	}

	/// <summary>
	/// A DNS response message: its return code and the answers that carry a record read here.
	/// </summary>
	public class Response
	{
		public Response(byte[] message)
		{
			Pointer pointer = new Pointer(message, 2);
			int flags = (ushort)pointer.ReadShort();
			ReturnCode = flags & 0x0F;
			int questions = (ushort)pointer.ReadShort();
			int answers = (ushort)pointer.ReadShort();
			pointer.Skip(4);
			for (int i = 0; i < questions; i++)
			{
				pointer.ReadDomain();
				pointer.Skip(4);
			}
			ArrayList list = new ArrayList();
			for (int i = 0; i < answers; i++)
			{
				Answer answer = new Answer(pointer);
				if (answer.Record != null) list.Add(answer);
			}
			Answers = (Answer[])list.ToArray(typeof(Answer));
		}

		public int ReturnCode { get; private set; }
		public Answer[] Answers { get; private set; }
	}
}
