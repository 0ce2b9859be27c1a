// Stand-in for the SharpSerializer library: the binary form of a serialized graph, with each type name written once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace Polenter.Serialization
{
	/// <summary>
	/// A header, then nodes: kind byte, type (0 declared, k the k-th name met, -1 a new name
	/// that follows), id, then the content of the kind. Simple values carry a type code byte
	/// and their value.
	/// </summary>
	internal static class BinaryGraphFormat
	{
		const int header = 0x53475331;

		enum Code : byte
		{
			Boolean = 1,
			Char,
			SByte,
			Byte,
			Int16,
			UInt16,
			Int32,
			UInt32,
			Int64,
			UInt64,
			Single,
			Double,
			Decimal,
			DateTime,
			String,
			TimeSpan,
			Guid
		}

		public static void Write(GraphNode root, Stream stream)
		{
			using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
			{
				writer.Write(header);
				WriteNode(writer, root, new Dictionary<string, int>());
			}
		}

		public static GraphNode Read(Stream stream)
		{
			using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true))
			{
				if (reader.ReadInt32() != header)
				{
					throw new SerializationException("No binary graph in the stream.");
				}
				return ReadNode(reader, new List<string>());
			}
		}

		static void WriteNode(BinaryWriter writer, GraphNode node, Dictionary<string, int> typeTable)
		{
			writer.Write((byte)node.Kind);
			if (node.Kind == GraphNodeKind.Null)
			{
				return;
			}
			if (node.Kind == GraphNodeKind.Reference)
			{
				writer.Write7BitEncodedInt(node.Id);
				return;
			}

			if (node.TypeName == null)
			{
				writer.Write7BitEncodedInt(0);
			}
			else
			{
				int index;
				if (typeTable.TryGetValue(node.TypeName, out index))
				{
					writer.Write7BitEncodedInt(index + 1);
				}
				else
				{
					writer.Write7BitEncodedInt(-1);
					writer.Write(node.TypeName);
					typeTable[node.TypeName] = typeTable.Count;
				}
			}
			writer.Write7BitEncodedInt(node.Id);

			switch (node.Kind)
			{
				case GraphNodeKind.Simple:
					WriteSimple(writer, node.Value);
					break;
				case GraphNodeKind.Array:
					writer.Write7BitEncodedInt(node.Lengths.Length);
					foreach (int length in node.Lengths)
					{
						writer.Write7BitEncodedInt(length);
					}
					foreach (GraphNode child in node.Children)
					{
						WriteNode(writer, child, typeTable);
					}
					break;
				case GraphNodeKind.Object:
					writer.Write7BitEncodedInt(node.Children.Count);
					foreach (GraphNode child in node.Children)
					{
						writer.Write(child.Name);
						WriteNode(writer, child, typeTable);
					}
					break;
				default:
					writer.Write7BitEncodedInt(node.Children.Count);
					foreach (GraphNode child in node.Children)
					{
						WriteNode(writer, child, typeTable);
					}
					break;
			}
		}

		static GraphNode ReadNode(BinaryReader reader, List<string> typeTable)
		{
			GraphNode node = new GraphNode { Kind = (GraphNodeKind)reader.ReadByte() };
			if (node.Kind == GraphNodeKind.Null)
			{
				return node;
			}
			if (node.Kind == GraphNodeKind.Reference)
			{
				node.Id = reader.Read7BitEncodedInt();
				return node;
			}
			if (node.Kind > GraphNodeKind.Dictionary)
			{
				throw new SerializationException("Unknown node kind: " + (int)node.Kind);
			}

			int type = reader.Read7BitEncodedInt();
			if (type == -1)
			{
				node.TypeName = reader.ReadString();
				typeTable.Add(node.TypeName);
			}
			else if (type > 0)
			{
				node.TypeName = typeTable[type - 1];
			}
			node.Id = reader.Read7BitEncodedInt();

			switch (node.Kind)
			{
				case GraphNodeKind.Simple:
					node.Value = ReadSimple(reader);
					break;
				case GraphNodeKind.Array:
					node.Lengths = new int[reader.Read7BitEncodedInt()];
					int total = 1;
					for (int i = 0; i < node.Lengths.Length; i++)
					{
						node.Lengths[i] = reader.Read7BitEncodedInt();
						total *= node.Lengths[i];
					}
					for (int i = 0; i < total; i++)
					{
						node.Children.Add(ReadNode(reader, typeTable));
					}
					break;
				case GraphNodeKind.Object:
					int properties = reader.Read7BitEncodedInt();
					for (int i = 0; i < properties; i++)
					{
						string name = reader.ReadString();
						GraphNode child = ReadNode(reader, typeTable);
						child.Name = name;
						node.Children.Add(child);
					}
					break;
				default:
					int count = reader.Read7BitEncodedInt();
					for (int i = 0; i < count; i++)
					{
						node.Children.Add(ReadNode(reader, typeTable));
					}
					break;
			}
			return node;
		}

		static void WriteSimple(BinaryWriter writer, object value)
		{
			switch (value)
			{
				case bool v: writer.Write((byte)Code.Boolean); writer.Write(v); break;
				case char v: writer.Write((byte)Code.Char); writer.Write((ushort)v); break;
				case sbyte v: writer.Write((byte)Code.SByte); writer.Write(v); break;
				case byte v: writer.Write((byte)Code.Byte); writer.Write(v); break;
				case short v: writer.Write((byte)Code.Int16); writer.Write(v); break;
				case ushort v: writer.Write((byte)Code.UInt16); writer.Write(v); break;
				case int v: writer.Write((byte)Code.Int32); writer.Write(v); break;
				case uint v: writer.Write((byte)Code.UInt32); writer.Write(v); break;
				case long v: writer.Write((byte)Code.Int64); writer.Write(v); break;
				case ulong v: writer.Write((byte)Code.UInt64); writer.Write(v); break;
				case float v: writer.Write((byte)Code.Single); writer.Write(v); break;
				case double v: writer.Write((byte)Code.Double); writer.Write(v); break;
				case decimal v: writer.Write((byte)Code.Decimal); writer.Write(v); break;
				case DateTime v: writer.Write((byte)Code.DateTime); writer.Write(v.ToBinary()); break;
				case string v: writer.Write((byte)Code.String); writer.Write(v); break;
				case TimeSpan v: writer.Write((byte)Code.TimeSpan); writer.Write(v.Ticks); break;
				case Guid v: writer.Write((byte)Code.Guid); writer.Write(v.ToByteArray()); break;
				default: throw new SerializationException("Not a simple value: " + value.GetType());
			}
		}

		static object ReadSimple(BinaryReader reader)
		{
			Code code = (Code)reader.ReadByte();
			switch (code)
			{
				case Code.Boolean: return reader.ReadBoolean();
				case Code.Char: return (char)reader.ReadUInt16();
				case Code.SByte: return reader.ReadSByte();
				case Code.Byte: return reader.ReadByte();
				case Code.Int16: return reader.ReadInt16();
				case Code.UInt16: return reader.ReadUInt16();
				case Code.Int32: return reader.ReadInt32();
				case Code.UInt32: return reader.ReadUInt32();
				case Code.Int64: return reader.ReadInt64();
				case Code.UInt64: return reader.ReadUInt64();
				case Code.Single: return reader.ReadSingle();
				case Code.Double: return reader.ReadDouble();
				case Code.Decimal: return reader.ReadDecimal();
				case Code.DateTime: return DateTime.FromBinary(reader.ReadInt64());
				case Code.String: return reader.ReadString();
				case Code.TimeSpan: return new TimeSpan(reader.ReadInt64());
				case Code.Guid: return new Guid(reader.ReadBytes(16));
				default: throw new SerializationException("Unknown value code: " + (int)code);
			}
		}
	}
}
