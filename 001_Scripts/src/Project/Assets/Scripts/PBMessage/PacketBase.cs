/*
 * Base for the table-driven protobuf messages: each subclass supplies an array of read handlers
 * and an array of write handlers, and this class runs them. Read loops over field headers from a
 * ProtoReader and calls the handler at index field number minus one, skipping fields that have no
 * handler. WriteBase calls each write handler in array order. ReadSubItem and WriteSubItem wrap
 * the same logic in sub-item framing for nested messages, Write serialises a top-level message and
 * then closes the writer, and the static helpers pair each value type with its wire type.
 */
namespace PBMessage
{
	using System;
	using ProtoBuf;
    using Net;
    /// <summary>
	/// 消息基类(模板)
	/// </summary>
	public abstract class PacketBase
    {
        /// <summary>
        /// A read handler receives the reader positioned at the field's value and stores that value
        /// on the packet passed in.
        /// </summary>
        public delegate void ReadHandle(ProtoReader reader, PacketBase packet);

        public delegate void WriteHandle(ProtoWriter writer, PacketBase packet);

        /// <summary>
        /// Matches the static CreatePacket factories of the message classes.
        /// </summary>
        public delegate PacketBase CreateHandle();

		protected PacketBase()
        {
        }

        #region 类型读写方法
        protected static double ReadDouble(ProtoReader reader)
        {
            return reader.ReadDouble();
        }

        protected static float ReadSingle(ProtoReader reader)
        {
            return reader.ReadSingle();
        }

        protected static long ReadInt64(ProtoReader reader)
        {
            return reader.ReadInt64();
        }

        protected static ulong ReadUInt64(ProtoReader reader)
        {
            return reader.ReadUInt64();
        }

        protected static int ReadInt32(ProtoReader reader)
        {
            return reader.ReadInt32();
        }

        protected static bool ReadBoolean(ProtoReader reader)
        {
            return reader.ReadBoolean();
        }

        protected static string ReadString(ProtoReader reader)
        {
            return reader.ReadString();
        }

        /// <summary>
        /// AppendBytes with a null starting array returns a new array holding the field's bytes.
        /// </summary>
        protected static byte[] ReadBytes(ProtoReader reader)
        {
            return ProtoReader.AppendBytes(null, reader);
        }

        protected static uint ReadUInt32(ProtoReader reader)
        {
            return reader.ReadUInt32();
        }
        #endregion

        protected abstract ReadHandle[] fieldReadMap();

        /// <summary>
        /// Used for nested messages after the caller has read the field header. StartSubItem limits
        /// the reader to the length-delimited payload so Read stops at its end, and EndSubItem
        /// returns to the outer message. Returns this, so a caller can cast a freshly built
        /// instance inline.
        /// </summary>
        public PacketBase ReadSubItem(ProtoReader reader)
        {
            if (reader != null)
            {
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Read(reader);
                ProtoReader.EndSubItem(token, reader);
            }
            return this;
        }

        public PacketBase Read(ProtoReader reader)
        {
            if (reader != null)
            {
                ReadHandle[] readMap = fieldReadMap();
                if (readMap != null && readMap.Length > 0)
                {
                    int id = 0;
                    // ReadFieldHeader returns 0 at the end of the message or sub-item, which gives
                    // id -1 and ends the loop; field 1 maps to index 0.
                    while ((id = reader.ReadFieldHeader() - 1) >= 0)
                    {
                        ReadHandle every = null;
                        // Field numbers beyond the table or with a null entry are skipped instead
                        // of failing. For example, with 3 handlers, field 5 gives id 4, which is
                        // out of range and skipped.
                        if (id >= 0 && id < readMap.Length)
                        {
                            every = readMap[id];
                        }
                        if (every != null)
                        {
                            every(reader, this);
                        }
                        else
                        {
                            reader.SkipField();
                        }
                    }
                }
            }
            return this;
        }

        protected abstract WriteHandle[] fieldWriteMap();

        #region 类型写入方法
        protected static void WriteDouble(int fieldNumber, double? value, ProtoWriter dest, bool check)
        {
            // This parses as (check && no value) || dest == null: a null dest always skips, and
            // with check false a missing value is written as 0.
            if (check && !value.HasValue || dest == null)
                return;
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.Fixed64, dest);
            ProtoWriter.WriteDouble(value.HasValue ? value.Value : 0, dest);
        }

        /// <summary>
        /// The non-nullable overloads write unconditionally and test neither check nor dest.
        /// </summary>
        protected static void WriteDouble(int fieldNumber, double value, ProtoWriter dest, bool check)
        {
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.Fixed64, dest);
            ProtoWriter.WriteDouble(value, dest);
        }

        protected static void WriteSingle(int fieldNumber, float? value, ProtoWriter dest, bool check)
        {
            if (check && !value.HasValue || dest == null)
                return;
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.Fixed32, dest);
            ProtoWriter.WriteSingle(value.HasValue ? value.Value : 0, dest);
        }

        protected static void WriteSingle(int fieldNumber, float value, ProtoWriter dest, bool check)
        {
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.Fixed32, dest);
            ProtoWriter.WriteSingle(value, dest);
        }

        /// <summary>
        /// check defaults to true, so an unset nullable is left out unless the caller passes false.
        /// </summary>
        protected static void WriteInt64(int fieldNumber, long? value, ProtoWriter dest, bool check = true)
        {
            if (check && !value.HasValue || dest == null)
                return;
            // Integer and bool values use the Variant wire type, doubles use Fixed64 and floats
            // use Fixed32.
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.Variant, dest);
            ProtoWriter.WriteInt64(value.HasValue ? value.Value : 0, dest);
        }

        protected static void WriteInt64(int fieldNumber, long value, ProtoWriter dest, bool check)
        {
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.Variant, dest);
            ProtoWriter.WriteInt64(value, dest);
        }

        protected static void WriteUInt64(int fieldNumber, ulong? value, ProtoWriter dest, bool check)
        {
            if (check && !value.HasValue || dest == null)
                return;
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.Variant, dest);
            ProtoWriter.WriteUInt64(value.HasValue ? value.Value : 0, dest);
        }

        protected static void WriteUInt64(int fieldNumber, ulong value, ProtoWriter dest, bool check)
        {
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.Variant, dest);
            ProtoWriter.WriteUInt64(value, dest);
        }

        protected static void WriteInt32(int fieldNumber, int? value, ProtoWriter dest, bool check = true)
        {
            if (check && !value.HasValue || dest == null)
                return;
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.Variant, dest);
            ProtoWriter.WriteInt32(value.HasValue ? value.Value : 0, dest);
        }

        protected static void WriteInt32(int fieldNumber, int value, ProtoWriter dest, bool check)
        {
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.Variant, dest);
            ProtoWriter.WriteInt32(value, dest);
        }

        protected static void WriteBoolean(int fieldNumber, bool? value, ProtoWriter dest, bool check = true)
        {
            if (check && !value.HasValue || dest == null)
                return;
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.Variant, dest);
            ProtoWriter.WriteBoolean(value.HasValue ? value.Value : false, dest);
        }

        protected static void WriteBoolean(int fieldNumber, bool value, ProtoWriter dest, bool check)
        {
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.Variant, dest);
            ProtoWriter.WriteBoolean(value, dest);
        }

        protected static void WriteString(int fieldNumber, string value, ProtoWriter dest, bool check = true)
        {
            // A null string is skipped when check is true and otherwise written as an empty
            // string.
            if (check && value == null || dest == null)
                return;
            if (value == null)
                value = String.Empty;
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.String, dest);
            ProtoWriter.WriteString(value, dest);
        }

        protected static void WriteBytes(int fieldNumber, byte[] value, ProtoWriter dest, bool check)
        {
            // With check true, an empty array is skipped as well as a null one.
            if (check && (value == null || value.Length == 0) || dest == null)
                return;
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.String, dest);
            ProtoWriter.WriteBytes(value, dest);
        }

        protected static void WriteUInt32(int fieldNumber, uint? value, ProtoWriter dest, bool check)
        {
            if (check && !value.HasValue || dest == null)
                return;
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.Variant, dest);
            ProtoWriter.WriteUInt32(value.HasValue ? value.Value : 0, dest);
        }

        protected static void WriteUInt32(int fieldNumber, uint value, ProtoWriter dest, bool check)
        {
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.Variant, dest);
            ProtoWriter.WriteUInt32(value, dest);
        }
        #endregion

        public void WriteBase(ProtoWriter writer)
        {
            if (writer != null)
            {
                WriteHandle[] writeMap = fieldWriteMap();
                if (writeMap != null && writeMap.Length > 0)
                {
                    // Handlers run in array order, which fixes the order of fields in the output;
                    // null entries are passed over.
                    for (int i = 0; i < writeMap.Length; ++i)
                    {
                        WriteHandle every = writeMap[i];
                        if (every != null)
                        {
                            every(writer, this);
                        }
                    }
                }
            }
        }

        public static void WriteSubItem(PacketBase p, int fieldNumber, ProtoWriter writer)
        {
            // A null sub-message, field number 0 or null writer writes nothing, not even the field
            // header.
            if (p == null || fieldNumber == 0 || writer == null)
                return;
            // Nested messages use the length-delimited String wire type, and StartSubItem and
            // EndSubItem handle the length around the payload.
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(p, writer);
            p.WriteBase(writer);
            ProtoWriter.EndSubItem(token, writer);
        }

        public void Write(ProtoWriter writer)
        {
            if (writer != null)
            {
                WriteBase(writer);
                // The writer is closed after the top-level message, so Write suits only the
                // outermost message; nested ones go through WriteSubItem.
                writer.Close();
            }
        }

    }
}
