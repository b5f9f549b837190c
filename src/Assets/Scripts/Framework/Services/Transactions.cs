namespace com.brataren.tentenworld.finance.transactions {
    /// <summary>
    /// Why coins are given.
    /// </summary>
    public enum Reason {
        SCORE_REWARD,
        VIDEO_REWARD
    }

    /// <summary>
    /// What coins buy.
    /// </summary>
    public enum Item {
        REPLACE_PIECE_BOOSTER
    }

    /// <summary>
    /// Base prices of the items.
    /// </summary>
    public static class Cost {
        public static int GetCost(Item item) {
            switch (item) {
                case Item.REPLACE_PIECE_BOOSTER:
                    return 100;
                default:
                    return 0;
            }
        }
    }
}
