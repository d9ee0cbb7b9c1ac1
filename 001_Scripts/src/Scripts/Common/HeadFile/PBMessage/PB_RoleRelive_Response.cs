/*
 * Packs a role's fight info as sub-message field 1 and a repeated list of cube entries as field 2.
 * Both are decoded and encoded through the static handler arrays that PacketBase gets from
 * fieldReadMap and fieldWriteMap.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace PBMessage
{
    public class PB_RoleRelive_Response : PacketBase
    {
        /// <summary>
        /// Stays null until set or read; the writer hands it to WriteSubItem as it is.
        /// </summary>
        private PB_RoleFightInfo_2 _roleinfo;
        private List<PB_CubeInfo> _cubeinfo = new List<PB_CubeInfo>();

        public PB_RoleRelive_Response() { }

        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_RoleRelive_Response_readers;
        }

        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_RoleRelive_Response_writers;
        }

        public static PacketBase CreatePacket()
        {
            return new PB_RoleRelive_Response();
        }

        //  optional属性
        public PB_RoleFightInfo_2 roleinfo
        {
            get { return this._roleinfo; }
            set { this._roleinfo = value; }
        }

        /// repeated属性
        /// <summary>
        ///地图上的块
        /// </summary>
        public List<PB_CubeInfo> cubeinfo
        {
            get { return this._cubeinfo; }
            set { this._cubeinfo = value; }
        }

        /// <summary>
        /// Index 0 sets roleinfo through the property, and index 1 appends to the list through the
        /// field. Both end in the same backing storage, since the setter only stores the value.
        /// </summary>
        private static ReadHandle[] _PB_RoleRelive_Response_readers = new ReadHandle[] {
        (ProtoReader r, PacketBase p) => { ((PB_RoleRelive_Response)p).roleinfo = (PB_RoleFightInfo_2)(new PB_RoleFightInfo_2()).ReadSubItem(r); },
        (ProtoReader r, PacketBase p) => { ((PB_RoleRelive_Response)p)._cubeinfo.Add((PB_CubeInfo)(new PB_CubeInfo()).ReadSubItem(r)); }
        };

        private static WriteHandle[] _PB_RoleRelive_Response_writers = new WriteHandle[] {
        (ProtoWriter w, PacketBase p) =>
        {
            PacketBase.WriteSubItem(((PB_RoleRelive_Response)p)._roleinfo, 1, w);
        }
        ,
        (ProtoWriter w, PacketBase p) =>
        {
            // Writes one field-2 sub-item per cube, in list order; an empty list adds nothing.
            for (int i = 0; i < ((PB_RoleRelive_Response)p)._cubeinfo.Count; i++)
            {
                PacketBase.WriteSubItem(((PB_RoleRelive_Response)p)._cubeinfo[i], 2, w);
            }
        }
        };

    }
}
