// Stand-in for the game server, buying: 20200 → 20201 takes the price (type_store row of the item and shop type, in its
// cost item) and gives the bought thing (a music 20210, a skin 20209, a mount, or items), with 20202 for each changed item.
using Net;
using PBMessage;

namespace Servers
{
    public partial class GameServer
    {
        [Area]
        void ShopBuyArea()
        {
            On(PBMessageID.MSG_SHOPBUY_REQUEST, OnShopBuy);
        }

        void OnShopBuy(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_ShopBuy_Request>();
            var r = s.Role;
            var shop = Tables.ShopByObject(req.itemid, req.shoptype);
            long cost = shop == null ? 0 : shop.price * req.itemnum;
            uint err = shop == null || req.itemnum <= 0 ? Err.NoGoods
                : r.Musics.Contains(req.itemid) || r.Skins.Contains(req.itemid) || r.Horses.Contains(req.itemid) ? Err.Owned
                : r.Count(shop.cost_id) < cost ? (shop.cost_id == 10000006 ? Err.NoDiamond : Err.NoGold) : 0;
            if (err != 0)
            {
                s.Send(PBMessageID.MSG_SHOPBUY_RESPONSE, null, err);
                return;
            }
            ChangeItem(r, shop.cost_id, -cost);
            Give(r, req.itemid, req.itemnum);
            s.Send(PBMessageID.MSG_SHOPBUY_RESPONSE, new PB_ShopBuy_Response { shoptype = req.shoptype, itemid = req.itemid, itemnum = req.itemnum });
        }

        /// <summary>Gives a thing by its id: a music (11…) or skin (13…) with its add-notify, a mount (12…), else items (20202).</summary>
        public void Give(RoleData r, long id, long num)
        {
            long type = id / 1000000;
            if (type == 11 && !r.Musics.Contains(id))
            {
                r.Musics.Add(id);
                SendTo(r.Id, PBMessageID.MSG_MUSIC_ADD_NOTIFY, new PB_Response { userdata = id });
            }
            else if (type == 13 && !r.Skins.Contains(id))
            {
                r.Skins.Add(id);
                SendTo(r.Id, PBMessageID.MSG_SKIN_ADD_NOTIFY, new PB_Response { userdata = id });
            }
            else if (type == 12 && !r.Horses.Contains(id))
                r.Horses.Add(id);
            else if (type != 11 && type != 12 && type != 13)
                ChangeItem(r, id, num);
        }
    }
}
