/*
 * Carries one string, name, as field 1, using the same read/write handler pattern as the name
 * packets.
 */
using ProtoBuf;

namespace PBMessage
{
    public class PB_ThumbUp_Notify : PacketBase
    {
        /// <summary>
        /// Null until set or read; the writer sends whatever it holds.
        /// </summary>
        private string _name;

        public PB_ThumbUp_Notify() { }

        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_ThumbUp_Notify_readers;
        }

        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_ThumbUp_Notify_writers;
        }

        public static PacketBase CreatePacket()
        {
            return new PB_ThumbUp_Notify();
        }


        //  required属性
        public string name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        /// <summary>
        /// The only entry, for field 1; each call assigns a fresh string over any earlier one.
        /// </summary>
        private static ReadHandle[] _PB_ThumbUp_Notify_readers = new ReadHandle[] {
        (ProtoReader r, PacketBase p) => { ((PB_ThumbUp_Notify)p)._name = PacketBase.ReadString(r); }
        };

        private static WriteHandle[] _PB_ThumbUp_Notify_writers = new WriteHandle[] {
        (ProtoWriter w, PacketBase p) =>
        {
            // The field number 1 lines up with the reader at position 0 above.
            PacketBase.WriteString(1, ((PB_ThumbUp_Notify)p)._name, w, true);
        }
        };

    }
}
