/*
 * Goods totals absent from the parsed reply keep -1, while the fields present take the JSON's
 * values, so -1 marks an unknown total.
 */
using UnityEngine;
using Xunit;

public class PacketTests
{
    [Fact]
    public void GoodsTotalsThatTheReplyLeavesOutStayUnknown()
    {
        PacketCommonGoods goods = JsonUtility.FromJson<PacketCommonGoods>("{\"gold\":1500,\"add_gold\":100}");

        Assert.Equal(1500, goods.gold);
        Assert.Equal(100, goods.add_gold);
        Assert.Equal(-1, goods.jewel);
        Assert.Equal(-1, goods.energy);
        Assert.Equal(-1, goods.w_stone);
    }
}
