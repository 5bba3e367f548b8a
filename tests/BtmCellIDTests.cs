using Xunit;

public class BtmCellIDTests
{
    [Fact]
    public void CellIdsCompareByValue()
    {
        Assert.True(new BtmCellID(2, 3) == new BtmCellID(2, 3));
        Assert.True(new BtmCellID(2, 3) != new BtmCellID(3, 2));
        Assert.True(new BtmCellID(1, 1).Equals((object)new BtmCellID(1, 1)));
        Assert.False(BtmCellID.zero.Equals(null));
    }
}
