using Xunit;

public class MNLocalDataTests
{
    [Fact]
    public void TheRenameCountIsStillThereAfterARestart()
    {
        GameData.FreshWorld();
        MNLocalData data = MNLocalData.instance;
        data.LoadFile(data.setNicknameCountKey);
        int before = data.setNicknameCount;

        // Each nickname change the server confirms (MNNetwork).
        data.setNicknameCount++;
        data.setNicknameCount++;

        // The next run's PopupSetting loads it before comparing with the limit.
        MNLocalData nextRun = new MNLocalData();
        nextRun.LoadFile(nextRun.setNicknameCountKey);
        Assert.Equal(before + 2, nextRun.setNicknameCount);

        // Another device folder has no count yet.
        GameData.FreshWorld();
        MNLocalData fresh = new MNLocalData();
        fresh.LoadFile(fresh.setNicknameCountKey);
        Assert.Equal(0, fresh.setNicknameCount);
    }
}
