// Stand-in for the game server, store area (buying, 20200, is ShopBuy.cs): 20106/20108 equip an owned skin / mount,
// 20205 exchange by type_exchange, 20212 use an item by type_object; every changed count goes out as 20202.
// Paid recharge orders: the channel SDK stand-in reports them (ChannelSDK.PaidNotify) as the payment platform's notify
// reaches the game's order service; the order must be one the api host created; then 20202 / 20207 / 20208.
using System.Collections.Generic;
using System.Linq;
using Net;
using Newtonsoft.Json.Linq;
using PBMessage;

namespace Servers
{
    public partial class GameServer
    {
        readonly HashSet<string> paidOrders = new HashSet<string>();

        [Area]
        void StoreArea()
        {
            On(PBMessageID.MSG_SET_USESKIN_REQUEST, (s, p) => OnEquip(s, p, s.Role.Skins, PBMessageID.MSG_SET_USESKIN_RESPONSE));
            On(PBMessageID.MSG_SET_USEHORSE_REQUEST, (s, p) => OnEquip(s, p, s.Role.Horses, PBMessageID.MSG_SET_USEHORSE_RESPONSE));
            On(PBMessageID.MSG_SHOPEXCHANGE_REQUEST, OnExchange);
            On(PBMessageID.MSG_USEITEM_REQUEST, OnUseItem);
            ChannelSDK.PaidNotify = order => { lock (Lock) OnOrderPaid(order); };
        }

        static uint Lacking(long costId)
        {
            return costId == 10000001 ? Err.NoGold : costId == 10000006 ? Err.NoDiamond : Err.NoItem;
        }

        void OnEquip(Session s, NetPacket p, List<long> owned, int response)
        {
            long id = p.DecodePB<PB_Request>().userdata;
            if (!owned.Contains(id))
            {
                s.Send(response, null, Err.NoItem);
                return;
            }
            if (owned == s.Role.Skins)
                s.Role.UseSkin = id;
            else
                s.Role.UseHorse = id;
            s.Send(response, new PB_Response { userdata = id });
        }

        void OnExchange(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_ShopExchange>();
            var row = Tables.Exchange.FirstOrDefault(x => x.ID == req.exchangeid);
            uint err = row == null ? Err.NoGoods : req.itemNum <= 0 ? Err.BadRequest
                : s.Role.Count(row.cost_id) < row.price * req.itemNum ? Lacking(row.cost_id) : 0;
            if (err == 0)
            {
                ChangeItem(s.Role, row.cost_id, -row.price * req.itemNum);
                ChangeItem(s.Role, row.objectid, row.number * req.itemNum);
            }
            s.Send(PBMessageID.MSG_SHOPEXCHANGE_RESPONSE, err == 0 ? req : null, err);
        }

        void OnUseItem(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_ItemBase>();
            var obj = Tables.Objects.FirstOrDefault(x => x.id == req.objid);
            uint err = obj == null || obj.canuse != 0 || obj.getobj == 0 ? Err.CannotUse : req.objnum <= 0 ? Err.BadRequest
                : s.Role.Count(req.objid) < req.objnum ? Err.NoItem : 0;
            if (err == 0)
            {
                ChangeItem(s.Role, req.objid, -req.objnum);
                ChangeItem(s.Role, obj.getobj, obj.getnum * req.objnum, obj.gettype);
            }
            s.Send(PBMessageID.MSG_USEITEM_RESPONSE, err == 0 ? new PB_ItemBase { objid = req.objid, objnum = req.objnum } : null, err);
        }

        /// <summary>A paid order (the JSON the game handed to the SDK): credits its pack once, if the api host created it.</summary>
        void OnOrderPaid(string json)
        {
            string serial = (string)JObject.Parse(json)["serial"];
            var order = WebHosts.Orders.FirstOrDefault(o => o.Serial == serial);
            if (order == null || !paidOrders.Add(serial))
                return;
            var r = Role(long.Parse(order.UserId));
            var pack = Tables.Recharge.FirstOrDefault(x => x.id.ToString() == order.ItemId);
            if (r == null || pack == null)
                return;
            bool first = !r.ChargeIds.Contains(pack.id);
            if (pack.type == 0)
            {
                r.WeekCardTime = System.Math.Max(Now, r.WeekCardTime) + Tables.Param(7, 7) * 86400;
                SendTo(r.Id, PBMessageID.MSG_WEEKCARD_NOTIFY, new PB_Response { userdata = r.WeekCardTime });
            }
            else
                ChangeItem(r, 10000006, pack.diamond + (first ? pack.reward : pack.limit_reward));
            if (first)
                r.ChargeIds.Add(pack.id);
            var notify = new PB_ChargeItemInfo();
            notify.chargeid.AddRange(r.ChargeIds);
            SendTo(r.Id, PBMessageID.MSG_CHARGEITEMS_NOTIFY, notify);
            StandIns.Log("[game-server] order " + serial + " paid: pack " + pack.id + " for role " + r.Id);
        }
    }
}
