// Stand-in for the game server's config: it reads the same json tables the client loads from bundle "json"
// (001_Scripts/src/Assets/StreamingAssets/json/<table>.json) into the game's own Config classes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Servers
{
    public class Tables
    {
        public readonly Config.ShopItem[] Store = Load<Config.ShopItem>("type_store");
        public readonly Config.ChargeGiveItem[] Exchange = Load<Config.ChargeGiveItem>("type_exchange");
        public readonly Config.RechargeItem[] Recharge = Load<Config.RechargeItem>("dynamic_act_charge");
        public readonly Config.PlayerLevel[] Rank = Load<Config.PlayerLevel>("type_rank");
        public readonly Config.RoleItem[] Skins = Load<Config.RoleItem>("type_role");
        public readonly Config.MountsItem[] Mounts = Load<Config.MountsItem>("type_mounts");
        public readonly Config.MusicItem[] Music = Load<Config.MusicItem>("type_music");
        public readonly Config.ObjectPic[] Objects = Load<Config.ObjectPic>("type_object");
        public readonly Config.GiftItem[] Gifts = Load<Config.GiftItem>("type_gift");
        public readonly Config.Parameter[] Parameters = Load<Config.Parameter>("type_parameter");
        public readonly Config.RewradCodeItem[] Presents = Load<Config.RewradCodeItem>("type_present");

        public static T[] Load<T>(string table)
        {
            string path = Path.Combine(Paths.JsonTables, table + ".json");
            if (!File.Exists(path))
            {
                StandIns.Log("[game-server] missing table " + path);
                return new T[0];
            }
            return JsonConvert.DeserializeObject<T[]>(File.ReadAllText(path)) ?? new T[0];
        }

        /// <summary>type_parameter value1 of id, or the fallback when the row is missing.</summary>
        public long Param(long id, long fallback)
        {
            var p = Parameters.FirstOrDefault(x => x.id == id);
            return p == null ? fallback : p.value1;
        }

        /// <summary>The store row that sells objectid (of that store type when given).</summary>
        public Config.ShopItem ShopByObject(long objectid, long storetype = -1)
        {
            return Store.FirstOrDefault(x => x.objectid == objectid && (storetype < 0 || (long)x.storetype == storetype))
                ?? Store.FirstOrDefault(x => x.objectid == objectid);
        }

        public Config.PlayerLevel RankRow(long id) { return Rank.FirstOrDefault(x => x.id == id); }

        /// <summary>The lowest rank id (the level of a new role).</summary>
        public long FirstRankId { get { return Rank.Length == 0 ? 1 : Rank.Min(x => x.id); } }

        public IEnumerable<long> HeadIcons { get { return Objects.Where(x => x.type == 14).Select(x => x.id); } }
    }
}
