namespace Config {
    // 段位(type_rank 的 rank 字段), 最高段位 8 只显示星数
    public enum Rank {
        MAX = 8,
    }
}
