/*
 * Carries a room id plus lists of end-of-game player and rank entries. PacketBase gets the static
 * handler arrays below through fieldReadMap and fieldWriteMap, and each handler moves one field
 * between a ProtoReader or ProtoWriter and this object's backing fields. CreatePacket returns a
 * fresh, empty instance.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace PBMessage
{
    public class PB_Battle_Status_Response : PacketBase
    {
        /// <summary>
        /// Nullable, so an unset room can be told apart internally. The public getter still reports
        /// 0 when unset, so callers can't see the difference.
        /// </summary>
        private long? _roomid;
        /// <summary>
        /// Starts as an empty list. If a caller assigns null through the setter, the writer below
        /// fails when it reads .Count.
        /// </summary>
        private List<PB_GameEnd_PlayerInfo> _players = new List<PB_GameEnd_PlayerInfo>();
        private List<PB_GameEnd_RankInfo> _ranks = new List<PB_GameEnd_RankInfo>();

        public PB_Battle_Status_Response() { }

        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_Battle_Status_Response_readers;
        }

        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_Battle_Status_Response_writers;
        }

        public static PacketBase CreatePacket()
        {
            return new PB_Battle_Status_Response();
        }

        //  optional属性
        public long roomid
        {
            get { return this._roomid != null ? this._roomid.Value : 0; }
            set { this._roomid = value; }
        }
        public List<PB_GameEnd_PlayerInfo> players
        {
            get { return this._players; }
            set { this._players = value; }
        }
        public List<PB_GameEnd_RankInfo> ranks
        {
            get { return this._ranks; }
            set { this._ranks = value; }
        }

        /// <summary>
        /// Position matches field number: index 0 reads field 1, index 1 reads field 2 and index 2
        /// reads field 3. The list readers append one element per call, so a packet with three
        /// players entries yields three Adds.
        /// </summary>
        private static ReadHandle[] _PB_Battle_Status_Response_readers = new ReadHandle[] {
        (ProtoReader r, PacketBase p) => { ((PB_Battle_Status_Response)p)._roomid = (long?)PacketBase.ReadInt64(r); },
        (ProtoReader r, PacketBase p) => { ((PB_Battle_Status_Response)p)._players.Add((PB_GameEnd_PlayerInfo)(new PB_GameEnd_PlayerInfo()).ReadSubItem(r)); },
        (ProtoReader r, PacketBase p) => { ((PB_Battle_Status_Response)p)._ranks.Add((PB_GameEnd_RankInfo)(new PB_GameEnd_RankInfo()).ReadSubItem(r)); }
        };

        private static WriteHandle[] _PB_Battle_Status_Response_writers = new WriteHandle[] {
        (ProtoWriter w, PacketBase p) =>
        {
            PacketBase.WriteInt64(1, ((PB_Battle_Status_Response)p)._roomid, w, true);
        }
        ,
        (ProtoWriter w, PacketBase p) =>
        {
            // Writes each player as its own field-2 sub-item; an empty list writes nothing for
            // field 2.
            for (int i = 0; i < ((PB_Battle_Status_Response)p)._players.Count; i++)
            {
                PacketBase.WriteSubItem(((PB_Battle_Status_Response)p)._players[i], 2, w);
            }
        }
        ,
        (ProtoWriter w, PacketBase p) =>
        {
            for (int i = 0; i < ((PB_Battle_Status_Response)p)._ranks.Count; i++)
            {
                PacketBase.WriteSubItem(((PB_Battle_Status_Response)p)._ranks[i], 3, w);
            }
        }
        };

    }
}
